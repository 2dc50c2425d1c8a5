using System;

// Token: 0x02000A2C RID: 2604
public interface IContextActionExecutable
{
    // Token: 0x1700065B RID: 1627
    // (get) Token: 0x060045C6 RID: 17862
    bool CanExecuteAction { get; }

    // Token: 0x060045C7 RID: 17863
    void InvokeContextAction(string actionName, Action completed);
}
