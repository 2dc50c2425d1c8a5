/// <summary>
/// Orientation follows a node or the tangent, with NODE at zero as the default.
/// </summary>
public enum eOrientationMode { NODE, TANGENT }
