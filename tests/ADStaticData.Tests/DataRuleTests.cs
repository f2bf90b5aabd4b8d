/*
 * Tests for how the provider fetches, stores and updates bars, each through a fresh provider from
 * Host.Start with its own data folder. Host.TerminalBars writes the terminal's MICEX bar files,
 * and Stored saves a bar as if an earlier update had kept it. The tests check what the provider
 * reports: messages, progress percentages, completed bars and errors. They also check what it
 * leaves in the store. On-demand updating is switched on or off per test, and the RequestData
 * tests turn it off midway.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using WealthLab;
using Xunit;

namespace ADStaticData.Tests
{
    /// <summary>The rules that fetching, storing and updating bars rest on.</summary>
    public class DataRuleTests
    {
        /// <summary>Stores one bar for a symbol, as an earlier update would have.</summary>
        static void Stored(MileVio.ADStaticData.ADStaticData provider, string symbol, BarScale scale, int interval, DateTime date)
        {
            // The bar's open, high, low and close are 1, 2, 0.5 and 1, with volume 100. Its date
            // is what decides whether the symbol counts as up to date.
            Bars bars = new Bars(symbol, scale, interval);
            bars.Add(date, 1, 2, 0.5, 1, 100);
            // Saving through a BarDataStore on the provider's own DataHost puts the bar in the
            // same data folder the provider reads, so the provider finds it as already stored.
            new BarDataStore(provider.DataHost, provider).SaveBarsObject(bars);
        }

        /// <summary>
        /// The expected window counts show that 1- and 2-minute bars take the same window size,
        /// with eight windows over the span, while 5-minute bars need two windows and 15-minute and
        /// daily bars one.
        /// </summary>
        [Theory]
        [InlineData(BarScale.Minute, 1, "1", 8)]
        [InlineData(BarScale.Minute, 5, "5", 2)]
        [InlineData(BarScale.Minute, 15, "15", 1)]
        [InlineData(BarScale.Minute, 2, "2", 8)]
        [InlineData(BarScale.Daily, 0, "day", 1)]
        public void Update_FetchesContiguousWindowsSizedByTheScale(BarScale scale, int interval, string period, int windows)
        {
            var provider = Host.Start(false);
            string code = "WIN" + period;
            // The stored bar is 50 days old and the terminal rows lie 1, 30 and 49 days after it,
            // so the gap to fill spans most of 50 days.
            DateTime last = DateTime.Now.AddDays(-50);
            Stored(provider, "MICEX|" + code, scale, interval, last);
            Host.TerminalBars(code, period, last.AddDays(1), last.AddDays(30), last.AddDays(49));
            var reports = new Reports();

            provider.UpdateDataSource(Host.Source(provider, scale, interval, Host.DSString("MICEX|" + code)), reports);

            // Progress is reported once per window plus twice more, so 1-minute bars give 8 + 2 =
            // 10 reports.
            Assert.Equal(windows + 2, reports.Progress.Count);
            // Four bars is the stored bar plus the three terminal rows, so the message counts the
            // series after merging.
            Assert.Contains("Update complete for MICEX|" + code + "; 4 bars retrieved.", reports.Messages);
        }

        [Fact]
        public void RequestData_KeepsThePartialBarOutOfTheStoreAndReadsOnlyTheStoreWithOnDemandOff()
        {
            var provider = Host.Start(true);
            // The start of the current hour: the bar two hours later is still open, and the bar
            // two hours earlier is complete.
            DateTime hour = DateTime.Today.AddHours(DateTime.Now.Hour);
            Host.TerminalBars("PRT", "60", hour.AddHours(-2), hour.AddHours(2));
            DataSource ds = Host.Source(provider, BarScale.Minute, 60, Host.DSString("MICEX|PRT"));

            // The last argument decides whether the open bar at hour+2 is returned. With it, two
            // bars come back; without it, one.
            Assert.Equal(2, provider.RequestData(ds, "MICEX|PRT", DateTime.MinValue, DateTime.MaxValue, 0, true).Count);
            Assert.Equal(1, provider.RequestData(ds, "MICEX|PRT", DateTime.MinValue, DateTime.MaxValue, 0, false).Count);

            // The terminal file now has a new bar at hour-1, and the on-demand fetch is switched
            // off, so the next call can only read the store.
            Host.TerminalBars("PRT", "60", hour.AddHours(-2), hour.AddHours(-1));
            ((SimpleDataHost)provider.DataHost).OnDemandUpdateEnabled = false;
            Bars stored = provider.RequestData(ds, "MICEX|PRT", DateTime.MinValue, DateTime.MaxValue, 0, true);
            // Only hour-2 comes back. The open bar was never stored, and the new hour-1 bar is not
            // fetched while on-demand is off.
            Assert.Equal(new[] { hour.AddHours(-2) }, stored.Date);
        }

        [Fact]
        public void UpdateDataSource_SkipsUpToDateSymbolsAndReportsTerminalErrors()
        {
            var provider = Host.Start(false);
            // A daily bar dated today makes this symbol up to date, so only MICEX|NOPE, which has
            // no terminal data, needs an update.
            Stored(provider, "MICEX|UTD", BarScale.Daily, 0, DateTime.Today);
            var reports = new Reports();

            provider.UpdateDataSource(Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|UTD", "MICEX|NOPE")), reports);

            Assert.Contains("Symbols already up to date: 1. Symbols needing update: 1", reports.Messages);
            // The list of up-to-date symbols ends with a trailing comma and space, even for a
            // single symbol.
            Assert.Contains("Up to date symbols: MICEX|UTD, ", reports.Messages);
            Assert.Contains(reports.Messages, m => m.StartsWith("MICEX|NOPE generated a data retrieval error: Unknown instrument MICEX|NOPE"));
            // Progress still reaches 100 even though one symbol failed.
            Assert.Equal(100, reports.Progress.Last());
        }

        [Fact]
        public void CancelUpdate_StopsTheWorkersBeforeTheirNextWindow()
        {
            var provider = Host.Start(false);
            Host.TerminalBars("CAN", "day", DateTime.Today.AddDays(-1));
            var reports = new Reports();
            // Cancelling as soon as the update begins means no worker has fetched a window yet, so
            // no symbol completes.
            reports.OnMessage = m => { if (m == "Beginning update of symbols...") provider.CancelUpdate(); };

            provider.UpdateDataSource(Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|CAN")), reports);

            Assert.Contains("Update of MICEX|CAN was cancelled.", reports.Messages);
            Assert.DoesNotContain(reports.Messages, m => m.StartsWith("Update complete"));
        }

        [Fact]
        public void UpdateProvider_UpdatesAndDeletesTheSymbolsInNoDataSource()
        {
            // KEEP is listed in a data source and DROP is not. Both are stored five days back, and
            // only DROP gets a new terminal bar.
            var provider = Host.Start(false);
            BarDataStore store = new BarDataStore(provider.DataHost, provider);
            Stored(provider, "MICEX|KEEP", BarScale.Daily, 0, DateTime.Today.AddDays(-5));
            Stored(provider, "MICEX|DROP", BarScale.Daily, 0, DateTime.Today.AddDays(-5));
            Host.TerminalBars("DROP", "day", DateTime.Today.AddDays(-2));
            var dataSources = new List<DataSource> { Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|KEEP")) };
            var reports = new Reports();

            // With the third flag set, the symbol missing from every data source is still updated.
            // Two bars are its stored bar plus the one terminal row.
            provider.UpdateProvider(reports, dataSources, true, false);
            Assert.Contains("Update complete for MICEX|DROP; 2 bars retrieved.", reports.Messages);

            // With the fourth flag set, stored symbols missing from every data source are deleted,
            // and listed ones stay.
            provider.UpdateProvider(reports, dataSources, false, true);
            Assert.Contains("Symbols being removed: MICEX|DROP", reports.Messages);
            Assert.False(store.ContainsSymbol("MICEX|DROP", BarScale.Daily, 0));
            Assert.True(store.ContainsSymbol("MICEX|KEEP", BarScale.Daily, 0));
        }

        [Fact]
        public void RequestUpdates_ReportsAMalformedSymbolAsAnErrorAndCompletesTheRest()
        {
            var provider = Host.Start(false);
            Host.TerminalBars("RQ2", "day", DateTime.Today.AddDays(-1));
            var reports = new Reports();

            // "RQ2" has no market prefix. It is reported as an error under exactly that key, while
            // MICEX|RQ2 still completes.
            provider.RequestUpdates(new List<string> { "RQ2", "MICEX|RQ2" }, DateTime.MinValue, DateTime.Now, BarScale.Daily, 0, reports);

            Assert.Equal(new[] { "RQ2" }, reports.Errors.Keys);
            Assert.Equal("MICEX|RQ2", reports.Completed.Single().Symbol);
            // ProcessingCompleted is still called after an error.
            Assert.True(reports.Done);
        }

        [Fact]
        public void PopulateSymbols_GivesNoneForANamelessDataSourceAndTheBinderRefusesAnotherType()
        {
            var provider = Host.Start(false);
            var symbols = new List<string>();
            DataSource ds = Host.Source(provider, BarScale.Daily, 0, Host.DSString("A", "B"));

            // A data source with the same DSString but no Name yields no symbols.
            provider.PopulateSymbols(new DataSource(provider) { DSString = ds.DSString }, symbols);
            Assert.Empty(symbols);

            // Renaming the settings type in the serialized text makes the binder refuse it.
            // PopulateSymbols then adds nothing, and ModifySymbols throws a
            // SerializationException.
            ds.DSString = ds.DSString.Replace("ADDataSetSettings", "OtherSettings");
            provider.PopulateSymbols(ds, symbols);
            Assert.Empty(symbols);
            Assert.Throws<SerializationException>(() => provider.ModifySymbols(ds, new List<string> { "C" }));
        }
    }
}
