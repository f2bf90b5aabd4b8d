// Stand-in for the Wealth-Lab host program (not rebuilt): the provider base class and the host's
// interfaces, with only the members the plug-in uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace WealthLab
{
    /// <summary>What the host tells its providers.</summary>
    public interface IDataHost
    {
        string BaseDataFolder { get; }
        bool OnDemandUpdateEnabled { get; }
    }

    /// <summary>A plain host: a data folder and the on-demand update switch.</summary>
    public class SimpleDataHost : IDataHost
    {
        public SimpleDataHost(string baseDataFolder) { BaseDataFolder = baseDataFolder; }
        public string BaseDataFolder { get; set; }
        public bool OnDemandUpdateEnabled { get; set; }
    }

    /// <summary>Receives the messages and progress of an update.</summary>
    public interface IDataUpdateMessage
    {
        void ReportUpdateProgress(int percentage);
        void DisplayUpdateMessage(string message);
    }

    /// <summary>Receives the results of RequestUpdates.</summary>
    public interface IUpdateRequestCompleted
    {
        void UpdateCompleted(Bars bars);
        void UpdateError(string symbol, Exception ex);
        void ProcessingCompleted();
    }

    /// <summary>A settings control that a provider adds to the host's windows.</summary>
    public class DataBehaviorUserControl : UserControl
    {
    }

    /// <summary>The base class of a static data provider.</summary>
    public abstract class StaticDataProvider
    {
        public IDataHost DataHost { get; private set; }

        public virtual void Initialize(IDataHost dataHost) { DataHost = dataHost; }

        public abstract void PopulateSymbols(DataSource ds, List<string> symbols);
        public abstract DataSource CreateDataSource();
        public abstract string ModifySymbols(DataSource ds, List<string> symbols);
        public abstract string SuggestedDataSourceName { get; }
        public abstract UserControl WizardFirstPage();
        public abstract UserControl WizardNextPage(UserControl currentPage);
        public abstract UserControl WizardPreviousPage(UserControl currentPage);
        public abstract MarketInfo GetMarketInfo(string symbol);
        public abstract Bars RequestData(DataSource ds, string symbol, DateTime startDate, DateTime endDate, int maxBars, bool includePartialBar);
        public abstract void UpdateDataSource(DataSource ds, IDataUpdateMessage dataUpdateMsg);
        public abstract void UpdateProvider(IDataUpdateMessage dataUpdateMsg, List<DataSource> dataSources, bool updateNonDSSymbols, bool deleteNonDSSymbols);
        public abstract void RequestUpdates(List<string> symbols, DateTime startDate, DateTime endDate, BarScale scale, int barInterval, IUpdateRequestCompleted requestCompleted);
        public abstract void CancelUpdate();
        public abstract bool SupportsDynamicUpdate(BarScale scale);
        public abstract bool CanEditSymbolDataFile { get; }
        public abstract bool CanDeleteSymbolDataFile { get; }
        public abstract bool CanModifySymbols { get; }
        public abstract bool CanRequestUpdates { get; }
        public abstract bool SupportsDataSourceUpdate { get; }
        public abstract bool SupportsProviderUpdate { get; }
        public abstract bool InternalUseOnly { get; }
        public abstract IList<DataBehaviorUserControl> ExtendedBehaviors { get; }
        public abstract string Description { get; }
        public abstract string FriendlyName { get; }
        public abstract Bitmap Glyph { get; }
        public abstract string URL { get; }
    }

    /// <summary>A named set of symbols at one scale, kept by the host for a provider.</summary>
    public class DataSource
    {
        private readonly StaticDataProvider _provider;

        public DataSource(StaticDataProvider provider) { _provider = provider; }

        public string Name { get; set; }
        public string DSString { get; set; }
        public BarDataScale BarDataScale { get; set; }
        public BarScale Scale { get { return BarDataScale.Scale; } }
        public int BarInterval { get { return BarDataScale.BarInterval; } }

        /// <summary>The host asks the provider for the symbols of its DSString.</summary>
        public List<string> Symbols
        {
            get
            {
                List<string> symbols = new List<string>();
                _provider.PopulateSymbols(this, symbols);
                return symbols;
            }
        }
    }
}
