using System;

// Token: 0x0200069C RID: 1692
public interface IHeater
{
    // Token: 0x1400006B RID: 107
    // (add) Token: 0x0600377E RID: 14206
    // (remove) Token: 0x0600377F RID: 14207
    event Action<bool> OnHeat;

    // Token: 0x17000711 RID: 1809
    // (get) Token: 0x06003780 RID: 14208
    float Heat { get; }
}
