// Token: 0x020009F7 RID: 2551
public interface ICost
{
    // Token: 0x170005E9 RID: 1513
    // (get) Token: 0x0600417B RID: 16763
    float Cost { get; }
}
