/// <summary>
/// 0 None 1 輕戰車 2 中戰車 3 重戰車 4 驅逐
/// </summary>
public enum TankType
{
    /// <summary>
    /// The zero member is named Null, not None.
    /// </summary>
    Null = 0, Light = 1, Medium = 2, Heavy = 3, Destroyer = 4 
}
