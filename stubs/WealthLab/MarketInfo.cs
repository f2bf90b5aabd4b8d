// Stand-in for the Wealth-Lab host program (not rebuilt): markets, their hours and the host's
// market manager, with the markets that the host registers.
using System;
using System.Collections.Generic;

namespace WealthLab
{
    public class MarketInfo
    {
        public string Name { get; set; }
        public string TimeZoneName { get; set; }
        public DateTime OpenTimeNative { get; set; }
        public DateTime CloseTimeNative { get; set; }
    }

    /// <summary>A market's session, from its open and close times and the clock.</summary>
    public class MarketHours
    {
        public MarketInfo Market { get; set; }

        public bool IsMarketOpenNow
        {
            get
            {
                TimeSpan time = DateTime.Now.TimeOfDay;
                return time >= Market.OpenTimeNative.TimeOfDay && time < Market.CloseTimeNative.TimeOfDay;
            }
        }

        /// <summary>Today's close once it has passed, else yesterday's.</summary>
        public DateTime LastTradingSessionEndedNative
        {
            get
            {
                DateTime close = DateTime.Today + Market.CloseTimeNative.TimeOfDay;
                return DateTime.Now >= close ? close : close.AddDays(-1);
            }
        }
    }
}

namespace WealthLab.DataProviders.MarketManagerService
{
    /// <summary>A market-hours provider that the host finds in a plug-in.</summary>
    public abstract class MarketManagerInfo
    {
        public abstract string ProviderName();
    }

    public static class MarketManager
    {
        private static readonly Dictionary<string, MarketInfo> Markets = new Dictionary<string, MarketInfo>();

        /// <summary>The host's part: a market it knows.</summary>
        public static void RegisterMarket(MarketInfo market)
        {
            lock (Markets)
                Markets[market.Name] = market;
        }

        /// <summary>The market the host knows by that name; throws for one it does not know.</summary>
        public static MarketInfo GetMarketInfo(string symbol, string marketName, string symbolType)
        {
            lock (Markets)
            {
                MarketInfo market;
                if (!Markets.TryGetValue(marketName, out market))
                    throw new KeyNotFoundException("Unknown market: " + marketName);
                return new MarketInfo { Name = market.Name, TimeZoneName = market.TimeZoneName, OpenTimeNative = market.OpenTimeNative, CloseTimeNative = market.CloseTimeNative };
            }
        }
    }
}
