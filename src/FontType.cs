namespace Evvonex.Localization
{
    /// <summary>
    /// Define available fonts for example  for a TextBox or
    /// other controls derivates deriving from UserControlExtended.
    /// </summary>
    public enum FontType
    {
        /// <summary>
        /// Zero is the default for an unset field, so UNDEFINED means no font kind has been chosen.
        /// </summary>
        UNDEFINED = 0,

        TitleFont,
        TitleFontBold,

        NormalFont,
        NormalFontBold,

        SmallFont,
        SmallFontBold,

        TinyFont,

        MenuFont,

        ToolBarFont,

        StatusBarFont,

        ToolTipFont,

        VerticalFont,

        GraphTitleFont,

        ScaleMarkLabelFont,
        ScaleMarkLabelFontReporting,

        TuningDataGridHeaderFont,
        TuningDataGridCellFont,
        TuningDataGridCompressionRatioFont,
        MarketVersionFont,


        PrinterBaseFont,
        PrinterBoldFont
    }
}
