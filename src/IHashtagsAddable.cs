/// <summary>
/// Accepts a hashtag contribution from an infinite product with a float amount.
/// </summary>
public interface IHashtagsAddable
{
    void AddHashtag(InfiniteProduct product, float amount);
}
