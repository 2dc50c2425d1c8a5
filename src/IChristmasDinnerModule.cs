/// <summary>
/// Module contract with an Initialize step and a call that sets default data.
/// </summary>
public interface IChristmasDinnerModule
{
    void Initialize();

    void SetDefaultData();
}
