/*
 * Snapshots the text and formatting settings of one TextMeshProUGUI into private fields when it is
 * constructed, and can later write them onto another component or back onto the same one. The
 * snapshot is fixed when the constructor runs: later edits to the source are not picked up, and
 * the same container can be applied to any number of targets. Each field read in the constructor
 * is written back by the copy method; settings not listed here keep the target's own values.
 */
using TMPro;
using UnityEngine;

public class TextMeshProDataContainer
{
    /// <summary>
    /// The raw string is stored with its tags; whether those tags render on the target depends on
    /// the richText value copied with it.
    /// </summary>
    private string                  text;
    private bool                    isRightToLeftText;
    /// <summary>
    /// Font, shared material, gradient preset and sprite asset are Unity object references, so the
    /// target ends up using the same assets as the source, not copies of them.
    /// </summary>
    private TMP_FontAsset           font;
    /// <summary>
    /// Because this is the shared material, the target renders with the very material the source
    /// used, and edits to that material show on both.
    /// </summary>
    private Material                fontSharedMaterial;
    private FontStyles              fontStyle;
    /// <summary>
    /// fontSize is the fixed size. With enableAutoSizing on, TextMeshPro picks a size between
    /// fontSizeMin and fontSizeMax, so all four are kept together.
    /// </summary>
    private float                   fontSize;
    private bool                    enableAutoSizing;
    private float                   fontSizeMin;
    private float                   fontSizeMax;
    private float                   characterWidthAdjustment;
    private float                   lineSpacingAdjustment;
    /// <summary>
    /// Color, VertexGradient and the margin Vector4 are structs, so their values are copied, and
    /// later changes to the source don't reach the snapshot.
    /// </summary>
    private Color                   color;
    private bool                    enableVertexGradient;
    private TMP_ColorGradient       colorGradientPreset;
    private VertexGradient          colorGradient;
    private bool                    overrideColorTags;
    private float                   characterSpacing;
    private float                   wordSpacing;
    private float                   lineSpacing;
    private float                   paragraphSpacing;
    /// <summary>
    /// Alignment, wrapping, overflow and margin together decide where lines break, so they are
    /// carried over as a set to reproduce the source layout.
    /// </summary>
    private TextAlignmentOptions    alignment;
    private bool                    enableWordWrapping;
    private TextOverflowModes       overflowMode;
    private TextureMappingOptions   horizontalMapping;
    private TextureMappingOptions   verticalMapping;
    private float                   mappingUvLineOffset;
    private Vector4                 margin;
    private VertexSortingOrder      geometrySortingOrder;
    private bool                    richText;
    private bool                    raycastTarget;
    private bool                    parseCtrlCharacters;
    private bool                    useMaxVisibleDescender;
    private TMP_SpriteAsset         spriteAsset;
    private bool                    enableKerning;
    private bool                    extraPadding;

    /// <summary>
    /// The source must not be null; the first property read throws before any field is set.
    /// </summary>
    public TextMeshProDataContainer(TextMeshProUGUI textMeshPro)
    {
        text                   = textMeshPro.text;
        isRightToLeftText      = textMeshPro.isRightToLeftText;
        font                   = textMeshPro.font;
        fontSharedMaterial     = textMeshPro.fontSharedMaterial;
        fontStyle              = textMeshPro.fontStyle;
        fontSize               = textMeshPro.fontSize;
        enableAutoSizing       = textMeshPro.enableAutoSizing;
        fontSizeMin            = textMeshPro.fontSizeMin;
        fontSizeMax            = textMeshPro.fontSizeMax;
        characterWidthAdjustment = textMeshPro.characterWidthAdjustment;
        lineSpacingAdjustment  = textMeshPro.lineSpacingAdjustment;
        color                  = textMeshPro.color;
        enableVertexGradient   = textMeshPro.enableVertexGradient;
        colorGradientPreset    = textMeshPro.colorGradientPreset;
        colorGradient          = textMeshPro.colorGradient;
        overrideColorTags      = textMeshPro.overrideColorTags;
        characterSpacing       = textMeshPro.characterSpacing;
        wordSpacing            = textMeshPro.wordSpacing;
        lineSpacing            = textMeshPro.lineSpacing;
        paragraphSpacing       = textMeshPro.paragraphSpacing;
        alignment              = textMeshPro.alignment;
        enableWordWrapping     = textMeshPro.enableWordWrapping;
        overflowMode           = textMeshPro.overflowMode;
        horizontalMapping      = textMeshPro.horizontalMapping;
        verticalMapping        = textMeshPro.verticalMapping;
        margin                 = textMeshPro.margin;
        geometrySortingOrder   = textMeshPro.geometrySortingOrder;
        richText               = textMeshPro.richText;
        raycastTarget          = textMeshPro.raycastTarget;
        parseCtrlCharacters    = textMeshPro.parseCtrlCharacters;
        useMaxVisibleDescender = textMeshPro.useMaxVisibleDescender;
        spriteAsset            = textMeshPro.spriteAsset;
        enableKerning          = textMeshPro.enableKerning;
        extraPadding           = textMeshPro.extraPadding;
        mappingUvLineOffset    = textMeshPro.mappingUvLineOffset;
    }

    /// <summary>
    /// Writes each stored value through the target's public properties. A null copyTo throws at the
    /// first assignment, and nothing is changed.
    /// </summary>
    public void CopyDataToTextMeshProComponent(TextMeshProUGUI copyTo)
    {
        copyTo.text                   = text;
        copyTo.isRightToLeftText      = isRightToLeftText;
        copyTo.font                   = font;
        copyTo.fontSharedMaterial     = fontSharedMaterial;
        copyTo.fontStyle              = fontStyle;
        copyTo.fontSize               = fontSize;
        copyTo.enableAutoSizing       = enableAutoSizing;
        copyTo.fontSizeMin            = fontSizeMin;
        copyTo.fontSizeMax            = fontSizeMax;
        copyTo.characterWidthAdjustment = characterWidthAdjustment;
        copyTo.lineSpacingAdjustment  = lineSpacingAdjustment;
        copyTo.color                  = color;
        copyTo.enableVertexGradient   = enableVertexGradient;
        copyTo.colorGradientPreset    = colorGradientPreset;
        copyTo.colorGradient          = colorGradient;
        copyTo.overrideColorTags      = overrideColorTags;
        copyTo.characterSpacing       = characterSpacing;
        copyTo.wordSpacing            = wordSpacing;
        copyTo.lineSpacing            = lineSpacing;
        copyTo.paragraphSpacing       = paragraphSpacing;
        copyTo.alignment              = alignment;
        copyTo.enableWordWrapping     = enableWordWrapping;
        copyTo.overflowMode           = overflowMode;
        copyTo.horizontalMapping      = horizontalMapping;
        copyTo.verticalMapping        = verticalMapping;
        copyTo.mappingUvLineOffset    = mappingUvLineOffset;
        copyTo.margin                 = margin;
        copyTo.geometrySortingOrder   = geometrySortingOrder;
        copyTo.richText               = richText;
        copyTo.raycastTarget          = raycastTarget;
        copyTo.parseCtrlCharacters    = parseCtrlCharacters;
        copyTo.useMaxVisibleDescender = useMaxVisibleDescender;
        copyTo.spriteAsset            = spriteAsset;
        copyTo.enableKerning          = enableKerning;
        copyTo.extraPadding           = extraPadding;
    }
}
