/// <summary>
/// Wrap behaviour: ONCE at zero, the default, or LOOP at one.
/// </summary>
public enum eWrapMode { ONCE, LOOP }
