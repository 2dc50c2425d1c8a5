/// <summary>
/// Single CanBeginLaunch flag telling whether a checkout-stand launch can begin.
/// </summary>
public interface ICheckoutStandCursorProvider
{
    bool CanBeginLaunch { get; }
}
