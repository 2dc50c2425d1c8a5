/// <summary>
/// Plain pair of strings: a URL and a Name.
/// </summary>
public struct InternetStreamField
{
	public string URL;

	public string Name;
}
