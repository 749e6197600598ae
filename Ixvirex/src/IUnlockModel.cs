/// <summary>
/// Two int enums: Chart follows Level = 1 as 2, and Trial is 1.
/// </summary>
public enum emUnlockType : int { Level = 1, Chart }
public enum emLoginType : int { Normal = 0, Trial, Facebook, Twitter }
