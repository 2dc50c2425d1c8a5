/// <summary>
/// Endpoint handling modes AUTO, AUTOCLOSED and EXPLICIT, valued zero to two.
/// </summary>
public enum eEndPointsMode { AUTO, AUTOCLOSED, EXPLICIT }
