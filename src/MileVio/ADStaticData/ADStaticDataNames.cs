namespace MileVio.ADStaticData
{
    /// <summary>
    /// Texts shown by the wizard page and the property names its lists display.
    /// </summary>
    internal static class ADStaticDataNames
    {
        // Bar Scale box entries, in the order GetBarDataScale reads them.
        public const string TextMinuteBarScale = "Minute";
        public const string TextDailyBarScale = "Daily";
        public const string TextWeeklyBarScale = "Weekly";
        public const string TextMonthlyBarScale = "Monthly";
        public const string TextYearlyBarScale = "Yearly";

        // DisplayMember names: the properties of IMarketName and ISymbolName.
        public const string TextFullMarketName = "FullMarketName";
        public const string TextFullSymbolName = "FullSymbolName";
        public const string TextFullSymbolMarketName = "FullSymbolMarketName";
    }
}
