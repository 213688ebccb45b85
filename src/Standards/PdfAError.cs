namespace Mivoza.Pdf.Standards
{
    /// <summary>
    /// Represents PDF/A specification requirements errors.
    /// </summary>
    public enum PdfAError
    {
        /// <summary>
        /// Invalid PDF/A document.
        /// </summary>
        InvalidPdfADocument = 0,

        /// <summary>
        /// Document attachments are not allowed.
        /// </summary>
        DocumentAttachmentsAreNotAllowed = 1,

        /// <summary>
        /// Optional content is not allowed.
        /// </summary>
        OptionalContentIsNotAllowed = 2,

        /// <summary>
        /// Document additional actions are not allowed.
        /// </summary>
        DocumentAdditionalActionsAreNotAllowed = 3,

        /// <summary>
        /// Document OpenAction of the given type is not allowed.
        /// </summary>
        DocumentOpenActionTypeIsNotAllowed = 4,

        /// <summary>
        /// Document metadata is missing.
        /// </summary>
        DocumentMetadataIsMissing = 5,

        /// <summary>
        /// Document interactive form NeedAppearances key is not allowed.
        /// </summary>
        DocumentAcroFormNeedAppearancesKeyIsNotAllowed = 6,

        /// <summary>
        /// Field widget action is not allowed.
        /// </summary>
        FieldWidgetActionIsNotAllowed = 7,

        /// <summary>
        /// Field widget additional actions are not allowed.
        /// </summary>
        FieldWidgetAdditionalActionsAreNotAllowed = 8,

        /// <summary>
        /// Field widget appearance is missing.
        /// </summary>
        FieldWidgetAppearanceIsMissing = 9,

        /// <summary>
        /// Field additional actions are not allowed.
        /// </summary>
        FieldAdditionalActionsAreNotAllowed = 10,

        /// <summary>
        /// Annotation type is not allowed.
        /// </summary>
        AnnotationTypeIsNotAllowed = 11,

        /// <summary>
        /// Annotation additional actions are not allowed.
        /// </summary>
        AnnotationAdditionalActionsAreNotAllowed = 12,

        /// <summary>
        /// Annotation constant opacity value is not allowed.
        /// </summary>
        AnnotationOpacityIsNotAllowed = 13,

        /// <summary>
        /// Annotation F key is missing.
        /// </summary>
        AnnotationFKeyIsMissing = 14,

        /// <summary>
        /// Annotation is not visible.
        /// </summary>
        AnnotationIsNotVisible = 15,

        /// <summary>
        /// Annotation is hidden.
        /// </summary>
        AnnotationIsHidden = 16,

        /// <summary>
        /// Annotation is not printable.
        /// </summary>
        AnnotationIsNotPrintable = 17,

        /// <summary>
        /// Text annotation can be zoomed.
        /// </summary>
        TextAnnotationCanBeZoomed = 18,

        /// <summary>
        /// Text annotation can be rotated.
        /// </summary>
        TextAnnotationCanBeRotated = 19,

        /// <summary>
        /// Annotation color is not RGB.
        /// </summary>
        AnnotationColorIsNotRgb = 20,

        /// <summary>
        /// Annotation interior color is not RGB.
        /// </summary>
        AnnotationInteriorColorIsNotRgb = 21,

        /// <summary>
        /// Annotation normal appearance is missing.
        /// </summary>
        AnnotationNormalAppearanceIsMissing = 22,

        /// <summary>
        /// Annotation appearances are not allowed.
        /// </summary>
        AnnotationAppearancesAreNotAllowed = 23,

        /// <summary>
        /// Annotation appearance is invalid.
        /// </summary>
        AnnotationAppearanceIsInvalid = 24,

        /// <summary>
        /// Annotation action of the given type is not allowed.
        /// </summary>
        AnnotationActionTypeIsNotAllowed = 25,

        /// <summary>
        /// XObject Soft Mask is not allowed.
        /// </summary>
        XObjectSoftMaskIsNotAllowed = 26,

        /// <summary>
        /// XObject Transparency Groups are not allowed.
        /// </summary>
        XObjectTransparencyGroupIsNotAllowed = 27,

        /// <summary>
        /// Graphics states Soft Mask is not allowed.
        /// </summary>
        ExtendedGraphicStateSoftMaskIsNotAllowed = 28,

        /// <summary>
        /// Graphics states BM key is not allowed.
        /// </summary>
        ExtendedGraphicStateBlendModeIsNotAllowed = 29,

        /// <summary>
        /// Graphics states CA key is not allowed.
        /// </summary>
        ExtendedGraphicStateAlphaChannelIsNotAllowed = 30,

        /// <summary>
        /// Graphics states TR key is not allowed.
        /// </summary>
        ExtendedGraphicStateTRKeyIsNotAllowed = 31,

        /// <summary>
        /// Graphics states TR2 key is not allowed.
        /// </summary>
        ExtendedGraphicStateTR2KeyIsNotAllowed = 32,

        /// <summary>
        /// Graphics states rendering intent reperesentation is not consistent with current OutputIntent.
        /// </summary>
        ExtendedGraphicStateRenderingIntentIsNotAllowed = 33,

        /// <summary>
        /// Images Alternates key is not allowed.
        /// </summary>
        ImageAlternatesKeyIsNotAllowed = 34,

        /// <summary>
        /// Images OPI key is not allowed.
        /// </summary>
        ImageOPIKeyIsNotAllowed = 35,

        /// <summary>
        /// Images Interpolate key is not allowed.
        /// </summary>
        ImageInterpolateKeyIsNotAllowed = 36,

        /// <summary>
        /// Images rendering intent reperesentation is not consistent with current OutputIntent.
        /// </summary>
        ImageRenderingIntentIsNotAllowed = 37,

        /// <summary>
        /// XObjects OPI key is not allowed.
        /// </summary>
        XObjectOPIKeyIsNotAllowed = 38,

        /// <summary>
        /// XObjects Subtype2 key is not allowed.
        /// </summary>
        XObjectSubtype2KeyIsNotAllowed = 39,

        /// <summary>
        /// XObjects PS key is not allowed.
        /// </summary>
        XObjectPSKeyIsNotAllowed = 40,

        /// <summary>
        /// XObjects Ref key is not allowed.
        /// </summary>
        XObjectRefKeyIsNotAllowed = 41,

        /// <summary>
        /// PostScript form XObject is not allowed
        /// </summary>
        PostScriptFormXObjectIsNotAllowed = 42,

        /// <summary>
        /// Standard Pdf font is not allowed.
        /// </summary>
        StandardPdfFontIsNotAllowed = 43,

        /// <summary>
        /// Font type 1 is not embedded.
        /// </summary>
        Type1FontIsNotEmbedded = 44,

        /// <summary>
        /// Font TrueType is not embedded.
        /// </summary>
        TrueTypeFontIsNotEmbedded = 45,

        /// <summary>
        /// Font type 0 is not embedded.
        /// </summary>
        Type0FontIsNotEmbedded = 46,

        /// <summary>
        /// Content mixes RGB and CMYK colors.
        /// </summary>
        RgbCmykMixIsNotAllowed = 47,

        /// <summary>
        /// RGB color space does not match RGB OutputIntent.
        /// </summary>
        RgbOutputProfileDoesNotMatchDocumentContent = 48,

        /// <summary>
        /// CMYK color space does not match CMYK OutputIntent.
        /// </summary>
        CmykOutputProfileDoesNotMatchDocumentContent = 49
    }
}
