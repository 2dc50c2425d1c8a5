/*
 * Two option sets: rendering quality level, and tonemapping turned off or set to one of three
 * curves.
 */
namespace AmplifyColor
{
	public enum Quality
	{
		Mobile,
		Standard
	}

	public enum Tonemapping
	{
		Disabled,
		Photographic,
		FilmicHable,
		FilmicACES
	}
}
