/// <summary>
/// Font faces: Sans styles take 1 to 9, 10 is skipped, Serif styles take 11 to 19, then Auto 20 and
/// UNASSIGNED 21.
/// </summary>
public enum FontType
{
	None,
	Sans,
	SansBold,
	SansItalic,
	SansBoldItalic,
	SansSemiBold,
	SansSemiBoldItalic,
	SansSuperBold,
	SansSuperBoldItalic,
	SansMedium,
	Serif = 11,
	SerifBold,
	SerifItalic,
	SerifBoldItalic,
	SerifSemiBold,
	SerifSemiBoldItalic,
	SerifSuperBold,
	SerifSuperBoldItalic,
	SerifMedium,
	Auto,
	UNASSIGNED
}
