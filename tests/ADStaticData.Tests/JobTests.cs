/*
 * Tests each job the host gives the provider, calling it as the host does. The jobs covered are
 * startup and saved settings, the symbol wizard, reading and rewriting a data source's symbols,
 * fetching and updating bars, market info and the settings panel. Each test starts a provider on a
 * data folder from Host. The terminal folder that Host builds supplies the markets, instruments
 * and bar files. The gateway is a single shared instance, so settings saved through it are seen by
 * a later Start on the same data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MileVio.ADStaticData;
using WealthLab;
using WealthLab.DataProviders.MarketManagerService;
using Xunit;

namespace ADStaticData.Tests
{
    /// <summary>One test a job, through the provider as the host calls it.</summary>
    public class JobTests
    {
        [Fact]
        public void Start_ConnectsToTheTerminalAndLoadsTheSavedSettings()
        {
            // The same folder is used for both starts, so the second start must load the setting
            // saved after the first.
            string folder = Host.NewFolder();
            Host.Start(false, folder);
            AlfaDirectGateway.GetInstance().SetSetting("StartDate", "2020-01-02");

            Host.Start(false, folder);

            Assert.Equal("2020-01-02", AlfaDirectGateway.GetInstance().GetProviderSetting("StartDate", "none"));
            // Only MICEX is returned when the argument is true; its line in markets.txt ends in 1,
            // and the FORTS line ends in 0.
            Assert.Equal(new[] { "MICEX" }, AlfaDirectGateway.GetInstance().Markets(true).Select(m => m.MarketCode));
        }

        [Fact]
        public void Wizard_YieldsADataSourceOfThePickedSymbolsAndScale()
        {
            var provider = Host.Start(false);
            var page = (WizardPage)provider.WizardFirstPage();
            using (Wizard.Show(page))
            {
                ListBox search = Wizard.Control<ListBox>(page, "SearchSymbolsList");
                search.ClearSelected();
                // The search list is sorted as FXRL, GAZP, SBER, so index 1 picks GAZP.
                search.SetSelected(1, true);
                Wizard.Control<Button>(page, "AddSelectedSymbolsButton").PerformClick();
                // Index 1 of the scale box is Daily; index 0 is minute bars and index 4 is yearly.
                Wizard.Control<ComboBox>(page, "BarScaleComboBox").SelectedIndex = 1;

                // A null next page means the wizard has a single page, after which
                // CreateDataSource can build the data source.
                Assert.Null(provider.WizardNextPage(page));
                DataSource ds = provider.CreateDataSource();
                ds.Name = provider.SuggestedDataSourceName;

                Assert.Equal(BarScale.Daily, ds.Scale);
                Assert.Equal(new[] { "MICEX|GAZP" }, ds.Symbols);
            }
        }

        [Fact]
        public void PopulateSymbols_ReadsTheSymbolsBackFromTheDSString()
        {
            var provider = Host.Start(false);
            var symbols = new List<string>();

            provider.PopulateSymbols(Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|GAZP", "MICEX|SBER")), symbols);

            // Symbols come back in the order they were written into the DSString.
            Assert.Equal(new[] { "MICEX|GAZP", "MICEX|SBER" }, symbols);
        }

        [Fact]
        public void ModifySymbols_ReturnsTheNewSymbolsSortedInUpperCase()
        {
            var provider = Host.Start(false);
            DataSource ds = Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|GAZP"));

            // The new list replaces the old one, so GAZP is gone. Lower-case input is upper-cased,
            // and the result is sorted, which puts FORTS before MICEX.
            ds.DSString = provider.ModifySymbols(ds, new List<string> { "micex|sber", "FORTS|RIZ6" });

            Assert.Equal(new[] { "FORTS|RIZ6", "MICEX|SBER" }, ds.Symbols);
        }

        [Fact]
        public void RequestData_FetchesTheHistoryAndStoresIt()
        {
            // On-demand updating is on, so RequestData fetches the two terminal bars and also
            // stores them.
            var provider = Host.Start(true);
            Host.TerminalBars("REQ", "day", DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1));
            DataSource ds = Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|REQ"));

            Bars bars = provider.RequestData(ds, "MICEX|REQ", DateTime.MinValue, DateTime.MaxValue, 0, false);

            Assert.Equal(new[] { DateTime.Today.AddDays(-2), DateTime.Today.AddDays(-1) }, bars.Date);
            ((SimpleDataHost)provider.DataHost).OnDemandUpdateEnabled = false;
            // With on-demand updating off, the two bars can only come from the store, which shows
            // the first request saved them.
            Assert.Equal(2, provider.RequestData(ds, "MICEX|REQ", DateTime.MinValue, DateTime.MaxValue, 0, false).Count);
        }

        [Fact]
        public void UpdateDataSource_UpdatesItsSymbolsWithMessagesAndProgress()
        {
            var provider = Host.Start(false);
            Host.TerminalBars("UPD", "day", DateTime.Today.AddDays(-3), DateTime.Today.AddDays(-1));
            var reports = new Reports();

            provider.UpdateDataSource(Host.Source(provider, BarScale.Daily, 0, Host.DSString("MICEX|UPD")), reports);

            Assert.Contains("Update complete for MICEX|UPD; 2 bars retrieved.", reports.Messages);
            Assert.Equal(100, reports.Progress.Last());
        }

        [Fact]
        public void UpdateProvider_UpdatesEveryStoredScale()
        {
            var provider = Host.Start(false);
            Host.TerminalBars("PRV", "week", DateTime.Today.AddDays(-14));
            DataSource ds = Host.Source(provider, BarScale.Weekly, 0, Host.DSString("MICEX|PRV"));
            // The first update stores one weekly bar, so the store now holds the weekly scale for
            // MICEX|PRV.
            provider.UpdateDataSource(ds, new Reports());
            Host.TerminalBars("PRV", "week", DateTime.Today.AddDays(-14), DateTime.Today.AddDays(-7));
            var reports = new Reports();

            // Both flags are false, yet the weekly scale is still updated because the store holds
            // it. Two bars are the stored bar and the new terminal row at -7 days.
            provider.UpdateProvider(reports, new List<DataSource> { ds }, false, false);

            Assert.Contains("Updating scale: Weekly", reports.Messages);
            Assert.Contains("Update complete for MICEX|PRV; 2 bars retrieved.", reports.Messages);
        }

        [Fact]
        public void RequestUpdates_ReportsEachSymbol()
        {
            var provider = Host.Start(false);
            Host.TerminalBars("RQU", "day", DateTime.Today.AddDays(-1));
            var reports = new Reports();

            provider.RequestUpdates(new List<string> { "MICEX|RQU" }, DateTime.MinValue, DateTime.Now, BarScale.Daily, 0, reports);

            Assert.Equal("MICEX|RQU", reports.Completed.Single().Symbol);
            // The one completed Bars holds the single terminal bar.
            Assert.Equal(1, reports.Completed[0].Count);
            Assert.True(reports.Done);
        }

        [Fact]
        public void GetMarketInfo_GivesTheHostsMarketOrTheWholeDayFallback()
        {
            var provider = Host.Start(false);

            // Before any market is registered under this name, the fallback spans the whole day
            // and closes at 23:59:59.
            MarketInfo fallback = provider.GetMarketInfo("MICEX|GAZP");
            // The registered market reuses the fallback's name, so the next lookup finds it.
            MarketManager.RegisterMarket(new MarketInfo { Name = fallback.Name, TimeZoneName = "Central Standard Time", OpenTimeNative = new DateTime(1970, 1, 1, 8, 30, 0), CloseTimeNative = new DateTime(1970, 1, 1, 15, 15, 0) });
            MarketInfo known = provider.GetMarketInfo("MICEX|GAZP");

            Assert.Equal(new TimeSpan(23, 59, 59), fallback.CloseTimeNative.TimeOfDay);
            Assert.Equal(new TimeSpan(15, 15, 0), known.CloseTimeNative.TimeOfDay);
            // The lookup takes the registered close time, yet the test expects the time zone name
            // to stay "Central European time zone", not the registered one.
            Assert.Equal("Central European time zone", known.TimeZoneName);
        }

        [Fact]
        public void SettingsPanel_SavesTheHistorySettings()
        {
            string folder = Host.NewFolder();
            var provider = Host.Start(false, folder);
            // Single() requires the provider to expose exactly one extended behavior, the settings
            // panel.
            var panel = (ADDataProviderSettings)provider.ExtendedBehaviors.Single();
            Wizard.Control<DateTimePicker>(panel, "startDatePicker").Value = new DateTime(2001, 2, 3);
            Wizard.Control<TextBox>(panel, "firstValueTextBox").Text = "7";
            Wizard.Control<TextBox>(panel, "secondValueTextBox").Text = "8";

            Wizard.Click(panel, "saveHistoryButton_Click");
            // Restarting on the same folder reloads what the save wrote.
            Host.Start(false, folder);

            var reopened = (ADDataProviderSettings)provider.ExtendedBehaviors.Single();
            Assert.Equal(new DateTime(2001, 2, 3), Wizard.Control<DateTimePicker>(reopened, "startDatePicker").Value.Date);
            // The gateway hands back 8, the value typed into the second box.
            Assert.Equal(8d, AlfaDirectGateway.GetInstance().GetDoubleSetting("", 0d));

            // A box that holds no number, such as a lone minus sign, saves nothing.
            Wizard.Control<DateTimePicker>(reopened, "startDatePicker").Value = new DateTime(2005, 6, 7);
            Wizard.Control<TextBox>(reopened, "firstValueTextBox").Text = "-";
            Wizard.Click(reopened, "saveHistoryButton_Click");
            // The start date also stays at 2001-02-03, not the 2005-06-07 set before saving, so
            // one bad box blocks the whole save.
            Assert.Equal(new DateTime(2001, 2, 3), DateTime.Parse(AlfaDirectGateway.GetInstance().GetStringSetting("", "")).Date);
            Assert.Equal(8d, AlfaDirectGateway.GetInstance().GetDoubleSetting("", 0d));
        }
    }
}
