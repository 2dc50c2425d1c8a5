// Token: 0x0200012E RID: 302
public interface IHashtagsAddable
{
    // Token: 0x06000779 RID: 1913
    void AddHashtag(InfiniteProduct product, float amount);
}
