using System;

// Token: 0x02000264 RID: 612
public interface IHeapItem<T> : IComparable<T>
{
    // Token: 0x170003A7 RID: 935
    // (get) Token: 0x06000E4E RID: 3662
    // (set) Token: 0x06000E4F RID: 3663
    int Index { get; set; }
}
