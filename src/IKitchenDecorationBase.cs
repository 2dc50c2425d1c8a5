using UnityEngine;

// Token: 0x02000404 RID: 1028
public interface IKitchenDecorationBase
{
    // Token: 0x17000425 RID: 1061
    // (get) Token: 0x060023E7 RID: 9191
    // (set) Token: 0x060023E8 RID: 9192
    int ID { get; set; }

    // Token: 0x17000426 RID: 1062
    // (get) Token: 0x060023E9 RID: 9193
    // (set) Token: 0x060023EA RID: 9194
    string LocKey { get; set; }

    // Token: 0x17000427 RID: 1063
    // (get) Token: 0x060023EB RID: 9195
    // (set) Token: 0x060023EC RID: 9196
    int Price { get; set; }

    // Token: 0x17000428 RID: 1064
    // (get) Token: 0x060023ED RID: 9197
    int RealPrice { get; }

    // Token: 0x17000429 RID: 1065
    // (get) Token: 0x060023EE RID: 9198
    string TextureName { get; }
}
