/// <summary>
/// Builds an English ordinal: last two digits 11–13 take "th", otherwise the final digit picks
/// "st", "nd", "rd" or "th"; 112 gives "112th", 22 gives "22nd".
/// </summary>
public static class IntegerExtensions
{
    public static string DisplayWithSuffix(this int num)
    {
        int lastTwoDigits = num % 100;
        if (lastTwoDigits >= 11 && lastTwoDigits <= 13)
        {
            return num.ToString() + "th";
        }
        if (num.ToString().EndsWith("1"))
        {
            return num.ToString() + "st";
        }
        if (num.ToString().EndsWith("2"))
        {
            return num.ToString() + "nd";
        }
        if (num.ToString().EndsWith("3"))
        {
            return num.ToString() + "rd";
        }
        return num.ToString() + "th";
    }
}
