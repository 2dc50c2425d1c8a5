/// <summary>
/// Pairs a language's English name with its own native name.
/// </summary>
[System.Serializable]
public class LanguageTranslation
{
    public string Common;
    public string Native;

    public LanguageTranslation(string common, string native)
    {
        Common = common;
        Native = native;
    }
}
