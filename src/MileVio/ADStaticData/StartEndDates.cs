using System;

namespace MileVio.ADStaticData
{
    /// <summary>
    /// One request window; GetStartEndDates chains these, and each becomes one GetHistory call.
    /// </summary>
    public sealed class StartEndDates
    {
        public DateTime startDate;
        public DateTime endDate;

        public StartEndDates()
        {
            startDate = new DateTime();
            endDate = new DateTime();
        }
    }
}
