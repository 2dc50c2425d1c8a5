// Token: 0x02000112 RID: 274
public interface ICollisionSoundable
{
    // Token: 0x170001FA RID: 506
    // (get) Token: 0x06000654 RID: 1620
    string GetCollisionSoundName { get; }
}
