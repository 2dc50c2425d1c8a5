/// <summary>
/// Internal contract for objects that can fade out.
/// </summary>
internal interface IFadeoutable
{
    void FadeOut();
}
