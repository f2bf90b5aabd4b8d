using System;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using log4net;

using WealthLab.DataProviders.MarketManagerService;

namespace MileVio.ADStaticData
{
    public class ADStaticData : WealthLab.StaticDataProvider
    {
        // Attributes
        private static readonly ILog Log = LogManager.GetLogger(typeof(ADStaticData));
        private WealthLab.BarDataStore _barDataStore;
        private DSSymbols _dsSymbols;
        private int _windowsCounter;
        private int _windowsTotal;
        /// <summary>
        /// Set by CancelUpdate, reset at the start of each update, and read by the worker threads.
        /// </summary>
        private bool _updateCanceled;
        /// <summary>
        /// Lock object that serializes saves to _barDataStore from the UI thread and from the pool
        /// threads.
        /// </summary>
        private object _secureBarStore = new object();

        /// <summary>
        /// Initializes all the components needed by the ADStaticData provider.
        /// </summary>
        /// <param name="dataHost"></param>
        public override void Initialize(WealthLab.IDataHost dataHost)
        {
            base.Initialize(dataHost);

            // Initialize the data gateway.
            AlfaDirectGateway.GetInstance().SetCachePath(dataHost.BaseDataFolder);
            // The cache path is set before Init and Open.
            AlfaDirectGateway.GetInstance().Init();
            AlfaDirectGateway.GetInstance().Open();

            _barDataStore = new WealthLab.BarDataStore(dataHost, this);
        }

        /// <summary>
        /// Retrieves a list of all aviailable symbols from the provider.
        /// Used by the application from time to tiem to refresh its list of existing symbols.
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="symbols"></param>
        /// 
        public override void PopulateSymbols(WealthLab.DataSource ds, List<string> symbols)
        {
            // A DataSource without a name adds no symbols.
            if (String.IsNullOrEmpty(ds.Name))
                return;

            try
            {
                ADDataSetSettings dsSettings = (ADDataSetSettings)ADDataSetSettings.DeserializeFromText(ds.DSString);
                DelimitedList proxy = new DelimitedList(dsSettings.GetSymbols());
                symbols.AddRange(proxy.items);
            }
            catch (Exception e)
            {
                Log.Debug("The symbol list could not be retrieved. Please check your internet connection and retry. Error message:\r\n" + e.Message);
            }
        }

        /// <summary>
        /// Created a new ADStaticData:DataSource with the default settings.
        /// </summary>
        /// <returns>the new ADStaticData:DataSource object</returns>
        /// 
        public override WealthLab.DataSource CreateDataSource()
        {
            WealthLab.DataSource ds = new WealthLab.DataSource(this);
            ADDataSetSettings dsSettings = new ADDataSetSettings();

            ds.BarDataScale = _dsSymbols.DataScale;
            StringBuilder strbSymbols = new StringBuilder();

            foreach (string sym in _dsSymbols.Symbols)
            {
                // Every symbol is followed by a comma, including the last one, for example "A,B,".
                strbSymbols.Append(sym).Append(',');             
            }
            dsSettings.SetSymbols(strbSymbols.ToString());
            ds.DSString = dsSettings.SerializeToText();

            return ds;
        }

        /// <summary>
        /// Modifies the DataSource's symbol list based upon the list provided.
        /// Used when a the user changes the symbol list of an existing DataSource
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="symbols"></param>
        /// <returns>The new DataSource String (DSString)</returns>
        /// 
        public override string ModifySymbols(WealthLab.DataSource ds, List<string> symbols)
        {
            DelimitedList proxy = new DelimitedList(symbols);
            ADDataSetSettings dsSettings = (ADDataSetSettings)ADDataSetSettings.DeserializeFromText(ds.DSString);
            // Symbols are stored in upper case.
            dsSettings.SetSymbols(proxy.ToString().ToUpper());
            return dsSettings.SerializeToText();
        }

        /// <summary>
        /// Used in conjunction with the CreateDataSource method, this allos the provider to define a default 
        /// name for a new DataSource.
        /// </summary>
        /// 
        public override string SuggestedDataSourceName
        {
            get
            {
                return "ADStaticData DataSource";
            }
        }

        /// <summary>
        /// The wizard UserControl that the user steps through to create a new DataSource.
        /// </summary>
        /// <returns></returns>
        /// 
        public override UserControl WizardFirstPage()
        {
            WizardPage firstPage = new WizardPage();
            return firstPage;
        }

        /// <summary>
        /// A provider can support a multi-page wizard by returning a UserControl the first time 
        /// this method is called, and return null on subsequent calls (or a Wizard step).
        /// </summary>
        /// <param name="currentPage"></param>
        /// <returns>The new wizard page UserControl</returns>
        /// 
        public override UserControl WizardNextPage(UserControl currentPage)
        {
            // Keeps the symbols and scale from the wizard page. CreateDataSource reads them, so
            // this must run first or _dsSymbols stays null.
            if (currentPage is WizardPage)
                _dsSymbols = ((WizardPage)currentPage).GetDSSymbols();

            return null;
        }

        /// <summary>
        /// The wizard page UserControl that the user steps back through to create a new ADStaticData:DataSource.
        /// </summary>
        /// <param name="currentPage"></param>
        /// <returns></returns>
        /// 
        public override UserControl WizardPreviousPage(UserControl currentPage)
        {
            return null;
        }

        /// <summary>
        /// Gets the market information used by the DataStore to populate market hours.
        /// </summary>
        /// <param name="symbol"></param>
        /// <returns></returns>
        /// 
        public override WealthLab.MarketInfo GetMarketInfo(string symbol)
        {
            string marketName = "Chicago Mercantile Exchange and Associated Exchanges";
            WealthLab.MarketInfo mi;

            try
            {
                // The gateway's market info is used for trading hours, but its time zone is always
                // replaced with the one below.
                mi = MarketManager.GetMarketInfo(symbol, marketName, "FutureTickerSymbol");

                mi.TimeZoneName = "Central European time zone";
            }
            catch
            {
                // Fallback used when the lookup throws: the market is treated as open the whole
                // day.
                mi = new WealthLab.MarketInfo();
                mi.Name = "Chicago Mercantile Exchange and Associated Exchanges";
                mi.TimeZoneName = "Central European time zone";
                mi.OpenTimeNative = new DateTime(1970, 1, 1, 0, 0, 0);
                mi.CloseTimeNative = new DateTime(1970, 1, 1, 23, 59, 59);
            }

            return mi;
        }

        /// <summary>
        /// Determins if an update is required based on the scale and date of the last update.
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="symbol"></param>
        /// <returns>True if update required.</returns>

        private bool IsUpdateRequired(WealthLab.DataSource ds, string symbol)
        {
            WealthLab.MarketHours marketHours = new WealthLab.MarketHours();
            marketHours.Market = GetMarketInfo(symbol);

            // Symbol is missing, update required.

            if (!_barDataStore.ContainsSymbol(symbol, ds.Scale, ds.BarInterval))
                return true;

            DateTime lastUpdated = _barDataStore.SymbolLastUpdated(symbol, ds.Scale, ds.BarInterval);

            if (!ds.BarDataScale.IsIntraday)
            {
                DateTime now = DateTime.Now;

                // BarDataStore.SymbolLastUpdated for a daily/weekly/monthly symbol returns midnight.
                // Need to update if last updated earlier than midnight today, and market opening time is after midnight.

                if (now.Date >= lastUpdated.Date.AddDays(1) || lastUpdated.Date < marketHours.LastTradingSessionEndedNative.Date)
                {
                    return true;
                }
            }
            else
            {
                // An update id needed if the market is open now or
                // if the market hasn't been updated since its close.

                if (marketHours.IsMarketOpenNow || lastUpdated < marketHours.LastTradingSessionEndedNative)
                    return true;
                else
                    return false;
            }

            return false;

        }

        /// <summary>
        /// Called by WL05 GUI whenever its internal DataSources: objects requires data (Bars).
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="symbol"></param>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="maxBars"></param>
        /// <param name="includePartialBar"></param>
        /// <returns></returns>
        /// 
        public override WealthLab.Bars RequestData(WealthLab.DataSource ds, string symbol, DateTime startDate, DateTime endDate, int maxBars, bool includePartialBar)
        {
            bool dataInStore = _barDataStore.ContainsSymbol(symbol, ds.Scale, ds.BarInterval);
            DateTime lastUpdateDate;
            WealthLab.Bars barsReturned = new WealthLab.Bars(symbol, ds.Scale, ds.BarInterval);

            // With on-demand update on, stored bars are topped up from the gateway, starting at
            // the last update or at the configured start date. With it off, only the store is
            // read, within the given date range and bar limit.
            if (dataInStore && IsOnDemandUpdateEnabled())
            {
                _barDataStore.LoadBarsObject(barsReturned);
                lastUpdateDate = _barDataStore.SymbolLastUpdated(symbol, ds.Scale, ds.BarInterval);
            }
            else if (!dataInStore && IsOnDemandUpdateEnabled())
            {
                lastUpdateDate = DateTime.Parse(AlfaDirectGateway.GetInstance().GetProviderSetting("StartDate", new DateTime(1970, 1, 1).ToString()));
            }
            else
            {
                _barDataStore.LoadBarsObject(barsReturned, startDate, endDate, maxBars);
                return barsReturned;
            }

            DateTime now = DateTime.Now;
            List<StartEndDates> startEndDatesList = GetStartEndDates(lastUpdateDate, now, ds.BarDataScale);
            SymbolKey staticDataSymbol = GetStaticDataSymbol(symbol);

            foreach (StartEndDates startEndDates in startEndDatesList)
            {
                GetHistoryResult getHistoryResult = new GetHistoryResult();
                WealthLab.Bars newBars = AlfaDirectGateway.GetInstance().GetHistory(staticDataSymbol, ds.BarDataScale, startEndDates.startDate, startEndDates.endDate, includePartialBar, ref getHistoryResult);
                if (getHistoryResult.GetHistoryState == GetHistoryState.Success)
                {
                    int outOfOrderBarIndex = 0;
                    barsReturned.AppendWithCorrections(newBars, out outOfOrderBarIndex);
                }
                else
                {
                    // A failed window stops fetching further windows. The bars gathered so far are
                    // still saved and returned.
                    MessageBox.Show(getHistoryResult.Message, "ADStaticData :: RequestData", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    break;
                }
            }

            // Partial bars are not stored to the database.
            WealthLab.Bars partialBarFromInterval = new WealthLab.Bars(symbol, ds.Scale, ds.BarInterval);

            // A last bar dated after now is a bar that is still forming. It is taken out before
            // saving so the store never holds it, and it is added back below only when the caller
            // asked for partial bars.
            if (barsReturned.Count > 0 && now < barsReturned.Date[barsReturned.Count - 1])
            {
                partialBarFromInterval.Add(barsReturned.Date[barsReturned.Count - 1],
                                            barsReturned.Open[barsReturned.Count - 1],
                                            barsReturned.High[barsReturned.Count - 1],
                                            barsReturned.Low[barsReturned.Count - 1],
                                            barsReturned.Close[barsReturned.Count - 1],
                                            barsReturned.Volume[barsReturned.Count - 1]);
                barsReturned.Delete(barsReturned.Count - 1);
            }

            // Saves are serialized against the worker threads of UpdateDataSource, which write to
            // the same store.
            lock (_secureBarStore)
            {
                _barDataStore.SaveBarsObject(barsReturned);
            }

            if (includePartialBar && partialBarFromInterval.Count != 0)
                barsReturned.Append(partialBarFromInterval);

            return barsReturned;

        }

        /// <summary>
        /// Called by the host to update a DataSource in the foreground.
        /// </summary>
        /// <param name="ds"></param>
        /// <param name="dataUpdateMsg"></param>
        /// 
        public override void UpdateDataSource(WealthLab.DataSource ds, WealthLab.IDataUpdateMessage dataUpdateMsg)
        {
            _updateCanceled = false;
            dataUpdateMsg.ReportUpdateProgress(0);

            List<string> symbolsUpToDate = new List<string>();
            List<string> symbolsNeedingUpdate = new List<string>();

            foreach (string symbol in ds.Symbols)
            {
                if (!IsUpdateRequired(ds, symbol))
                    symbolsUpToDate.Add(symbol);
                else
                    symbolsNeedingUpdate.Add(symbol);
            }

            dataUpdateMsg.DisplayUpdateMessage("Symbols already up to date: " +
                symbolsUpToDate.Count.ToString() +
                ". Symbols needing update: " + symbolsNeedingUpdate.Count.ToString());

            _windowsCounter = 0;

            // The total is the number of date windows across all symbols needing update, so the
            // progress bar moves once for each GetHistory call.
            _windowsTotal = GetUpdateWorkload(symbolsNeedingUpdate, ds);

            if (symbolsUpToDate.Count > 0)
            {
                string strUpToDateSymbols = null;

                foreach (string symbol in symbolsUpToDate)
                {
                    strUpToDateSymbols = strUpToDateSymbols + symbol + ", ";
                }

                dataUpdateMsg.DisplayUpdateMessage("Up to date symbols: " + strUpToDateSymbols);
            }

            if (symbolsNeedingUpdate.Count > 0)
            {
                dataUpdateMsg.DisplayUpdateMessage("Beginning update of symbols...");

                // One event per queued symbol. The loop below blocks the caller until every worker
                // has signalled, so UpdateDataSource returns only when all symbols are done.
                ManualResetEvent[] doneEvents = new ManualResetEvent[symbolsNeedingUpdate.Count];
                int i = 0;

                foreach (string symbol in symbolsNeedingUpdate)
                {
                    doneEvents[i] = new ManualResetEvent(false);

                    DataUpdateState updateState = new DataUpdateState();
                    updateState.SetState(doneEvents[i]);
                    updateState.SetState(symbol);
                    updateState.SetState(ds.BarDataScale);
                    updateState.SetState(dataUpdateMsg);

                    ThreadPool.QueueUserWorkItem(new WaitCallback(UpdateThreaded), updateState);
                    i++;
                }
                foreach (ManualResetEvent doneEvent in doneEvents)
                    doneEvent.WaitOne();
                foreach (ManualResetEvent doneEvent in doneEvents)
                    doneEvent.Close();

            }
            dataUpdateMsg.ReportUpdateProgress(100);
        }


        /// <summary>
        /// Called by the host to update all existing bar data scales of the provider in the foreground.
        /// </summary>
        /// <param name="dataUpdateMsg"></param>
        /// <param name="dataSources"></param>
        /// <param name="updateNonDSSymbols"></param>
        /// <param name="deleteNonDSSymbols"></param>
        /// 
        public override void UpdateProvider(WealthLab.IDataUpdateMessage dataUpdateMsg, List<WealthLab.DataSource> dataSources, bool updateNonDSSymbols, bool deleteNonDSSymbols)
        {

            _updateCanceled = false;

            try
            {
                foreach (WealthLab.BarDataScale barScale in _barDataStore.GetExistingBarScales())
                {
                    dataUpdateMsg.DisplayUpdateMessage("Updating scale: " + barScale.ToString());
                    dataUpdateMsg.DisplayUpdateMessage(string.Empty);

                    // Cancellation is checked only once per scale here. Inside a scale, the
                    // workers check the flag before each window.
                    if (_updateCanceled)
                    {
                        return;
                    }

                    List<string> symbolsInDataSources = new List<string>();
                    foreach (WealthLab.DataSource dataSource in dataSources)
                    {
                        //Only update the DataSources that match the DataSource Scale.
                        if (dataSource.Scale == barScale.Scale && dataSource.BarInterval == barScale.BarInterval)
                        {
                            foreach (string symbol in dataSource.Symbols)
                            {
                                if (!symbolsInDataSources.Contains(symbol))
                                    symbolsInDataSources.Add(symbol);
                            }
                        }
                    }

                    List<string> symbolsToUpdate = new List<string>();
                    symbolsToUpdate.AddRange(symbolsInDataSources);

                    IList<string> allExistingSymbols = _barDataStore.GetExistingSymbols(barScale.Scale, barScale.BarInterval);

                    if (updateNonDSSymbols)
                    {
                        foreach (string symbol in allExistingSymbols)
                        {
                            if (!symbolsToUpdate.Contains(symbol))
                                symbolsToUpdate.Add(symbol);
                        }
                    }

                    WealthLab.DataSource ds = new WealthLab.DataSource(this);
                    ds.Name = "ADStaticData: Update Provider";
                    ds.BarDataScale = new WealthLab.BarDataScale(barScale.Scale, barScale.BarInterval);

                    StringBuilder str = new StringBuilder();

                    symbolsToUpdate.ForEach(delegate(string symb)
                    {
                        str.Append(symb).Append(',');
                    });

                    ADDataSetSettings dsSettings = new ADDataSetSettings();

                    dsSettings.SetSymbols(str.ToString());
                    ds.DSString = dsSettings.SerializeToText();
                    // Each bar scale is updated through a temporary DataSource that holds the
                    // collected symbols, using the same code path as a normal DataSource update.
                    UpdateDataSource(ds, dataUpdateMsg);

                    if (deleteNonDSSymbols)
                    {
                        int numSymbolsToDelete = 0;
                        string symbolsToDelete = string.Empty;

                        // A symbol stored for this scale but in none of the matching DataSources
                        // is deleted, even if it was just updated because updateNonDSSymbols is
                        // set.
                        foreach (string symbol in allExistingSymbols)
                        {
                            if (!symbolsInDataSources.Contains(symbol))
                            {
                                numSymbolsToDelete++;
                                _barDataStore.RemoveFile(symbol, barScale.Scale, barScale.BarInterval);

                                if (symbolsToDelete != string.Empty)
                                    symbolsToDelete += ", ";

                                symbolsToDelete += symbol;
                            }
                        }

                        if (numSymbolsToDelete > 0)
                        {
                            dataUpdateMsg.DisplayUpdateMessage(string.Empty);
                            dataUpdateMsg.DisplayUpdateMessage("Symbols being removed: " + symbolsToDelete);
                            dataUpdateMsg.DisplayUpdateMessage("Total symbols removed: " + numSymbolsToDelete);
                        }
                    }
                    dataUpdateMsg.DisplayUpdateMessage(string.Empty);
                }
            }
            catch (Exception e)
            {
                dataUpdateMsg.DisplayUpdateMessage("Error during update: " + e.Message);
            }
        }

        public override void RequestUpdates(List<string> symbols, DateTime startDate, DateTime endDate, WealthLab.BarScale scale, int barInterval, WealthLab.IUpdateRequestCompleted requestCompleted)
        {
            WealthLab.BarDataScale bds = new WealthLab.BarDataScale(scale, barInterval);

            foreach (string symbol in symbols)
            {
                try
                {
                    // The BarDataStore requres that the WealthLab.Bars object has its DataScale property set.
                    DateTime lastUpdated = _barDataStore.SymbolLastUpdated(symbol, scale, barInterval);
                    DateTime now = DateTime.Now;

                    WealthLab.Bars barsReturned = new WealthLab.Bars(symbol, scale, barInterval);

                    List<StartEndDates> startEndDatesList = GetStartEndDates(lastUpdated, now, bds);
                    SymbolKey staticDataSymbol = GetStaticDataSymbol(symbol);

                    foreach (StartEndDates startEndDates in startEndDatesList)
                    {
                        GetHistoryResult getHistoryResult = new GetHistoryResult();
                        WealthLab.Bars newBars = AlfaDirectGateway.GetInstance().GetHistory(staticDataSymbol, bds, startEndDates.startDate, startEndDates.endDate, false, ref getHistoryResult);
                        if (getHistoryResult.GetHistoryState == GetHistoryState.Success)
                        {
                            int outOfOrderBarIndex = 0;
                            barsReturned.AppendWithCorrections(newBars, out outOfOrderBarIndex);
                        }
                        else
                        {
                            // A failed window fails only this symbol. It is reported through
                            // UpdateError and the loop goes on to the next symbol.
                            throw new Exception(getHistoryResult.Message);
                        }
                    }
                    requestCompleted.UpdateCompleted(barsReturned);
                }
                catch (Exception e2)
                {
                    requestCompleted.UpdateError(symbol, e2);
                }

            }
            requestCompleted.ProcessingCompleted();
        }

        /// <summary>
        /// This private method is queued by the ThreadPool to update the symbols needing an update.
        /// </summary>
        /// <param name="state"></param>
        void UpdateThreaded(Object state)
        {
            DataUpdateState updateState = (DataUpdateState)state;

            try
            {
                string symbol = updateState.GetSymbol();

                bool barsInDataStore = _barDataStore.ContainsSymbol(symbol, updateState.GetScale().Scale, updateState.GetScale().BarInterval);

                // The BarDataStore requres that the WealthLab.Bars object has its DataScale property set.

                WealthLab.Bars barsReturned = new WealthLab.Bars(updateState.GetSymbol(), updateState.GetScale().Scale, updateState.GetScale().BarInterval);

                DateTime lastUpdated;

                if (barsInDataStore)
                {
                    _barDataStore.LoadBarsObject(barsReturned);
                    lastUpdated = _barDataStore.SymbolLastUpdated(updateState.GetSymbol(), updateState.GetScale().Scale, updateState.GetScale().BarInterval);
                }
                else
                {
                    lastUpdated = DateTime.Parse(AlfaDirectGateway.GetInstance().GetProviderSetting("StartDate", new DateTime(1970, 1, 1).ToString()));
                }

                DateTime now = DateTime.Now;

                List<StartEndDates> startEndDatesList = GetStartEndDates(lastUpdated, now, updateState.GetScale());
                SymbolKey staticDataSymbol = GetStaticDataSymbol(updateState.GetSymbol());

                bool ok = true;

                updateState.GetUpdateMessage().DisplayUpdateMessage(string.Format("Starting update of {0}; Existing bars: {1}", symbol, barsReturned.Count));

                foreach (StartEndDates startEndDates in startEndDatesList)
                {

                    if (_updateCanceled)
                    {
                        updateState.GetUpdateMessage().DisplayUpdateMessage(string.Format("Update of {0} was cancelled.", symbol));
                        break;
                    }
                    GetHistoryResult getHistoryResult = new GetHistoryResult();
                    WealthLab.Bars newBars = AlfaDirectGateway.GetInstance().GetHistory(staticDataSymbol, updateState.GetScale(), startEndDates.startDate, startEndDates.endDate, false, ref getHistoryResult);
                    switch (getHistoryResult.GetHistoryState)
                    {
                        case GetHistoryState.Success:

                            int outOfOrderBarIndex = 0;
                            barsReturned.AppendWithCorrections(newBars, out outOfOrderBarIndex);

                            // Pool threads share this counter, so it is raised atomically.
                            Interlocked.Increment(ref _windowsCounter);
                            // Integer division, so progress moves in whole percent: 7 of 20 windows
                            // gives 35. The total from GetUpdateWorkload counts date windows too.
                            updateState.GetUpdateMessage().ReportUpdateProgress(_windowsCounter * 100 / _windowsTotal);
                            ok = true;
                            break;
                        case GetHistoryState.TimeOut:
                            updateState.GetUpdateMessage().DisplayUpdateMessage(string.Empty);
                            updateState.GetUpdateMessage().DisplayUpdateMessage(string.Format("{0} update timed out.  Try update again in a few minutes.  {1}", symbol, getHistoryResult.Message));
                            updateState.GetUpdateMessage().DisplayUpdateMessage(string.Empty);
                            ok = false;
                            break;
                        case GetHistoryState.Error:
                            updateState.GetUpdateMessage().DisplayUpdateMessage(string.Empty);
                            updateState.GetUpdateMessage().DisplayUpdateMessage(string.Format("{0} generated a data retrieval error: {1}.", symbol, getHistoryResult.Message));
                            updateState.GetUpdateMessage().DisplayUpdateMessage(string.Empty);
                            ok = false;
                            break;
                    }
                    if (!ok)
                        break;
                }

                // Bars fetched before a timeout, error or cancel are still saved. Later runs then
                // start from the updated last-updated date.
                lock (_secureBarStore)
                {
                    _barDataStore.SaveBarsObject(barsReturned);
                }
                if (ok && !_updateCanceled)
                {
                    updateState.GetUpdateMessage().DisplayUpdateMessage(string.Format("Update complete for {0}; {1} bars retrieved.", symbol, barsReturned.Count));
                }
            }
            catch (Exception e)
            {
                // A worker that throws reports it as a retrieval error, as the terminal's errors
                // are reported, so the process and the other symbols go on.
                updateState.GetUpdateMessage().DisplayUpdateMessage(string.Format("{0} generated a data retrieval error: {1}.", updateState.GetSymbol(), e.Message));
            }
            finally
            {
                // This runs whether the update succeeded, failed, was cancelled or threw, so the
                // wait in UpdateDataSource always ends.
                updateState.GetDoneEvent().Set();    // tell host that thread is complete.
            }
        }

        /// <summary>
        /// The public method used to cancel an update.
        /// </summary>
        public override void CancelUpdate()
        {
            _updateCanceled = true;
        }

        /// <summary>
        /// A count of the number of updates required used in determining a percentage for progress reporting.
        /// </summary>
        private int GetUpdateWorkload(List<string> symbols, WealthLab.DataSource ds)
        {
            int windowCount = 0;
            foreach (string symbol in symbols)
            {
                DateTime lastUpdated;
                DateTime now = DateTime.Now;

                if (_barDataStore.ContainsSymbol(symbol, ds.Scale, ds.BarInterval))
                    lastUpdated = _barDataStore.SymbolLastUpdated(symbol, ds.Scale, ds.BarInterval);
                else
                    lastUpdated = DateTime.Parse(AlfaDirectGateway.GetInstance().GetProviderSetting("StartDate", new DateTime(1970, 1, 1).ToString()));

                List<StartEndDates> startEndDatesList = GetStartEndDates(lastUpdated, now, ds.BarDataScale);

                windowCount += startEndDatesList.Count;
            }
            return windowCount;
        }

        /// <summary>
        /// Tries to split a long symbol name into market code and symbol code.  If malformed, returns null.
        /// </summary>
        private SymbolKey GetStaticDataSymbol(string fullSymbolMarket)
        {
            SymbolKey sds;
            try
            {
                // Splits at the first '|': "M|S" gives market "M", symbol "S"; "A|B|C" gives
                // market "A", symbol "B|C". Without a '|', IndexOf returns -1, Substring throws
                // and the method returns null.
                string marketCode = fullSymbolMarket.Substring(0, fullSymbolMarket.IndexOf("|", 0));
                string symbolCode = fullSymbolMarket.Substring(fullSymbolMarket.IndexOf("|") + 1, fullSymbolMarket.Length - fullSymbolMarket.IndexOf("|") - 1);
                sds = new SymbolKey(marketCode, symbolCode, String.Empty);
            }
            catch
            {
                sds = null;
            }
            return sds;
        }

        /// <summary>
        /// Calculates the appropriate start and end dates for each request to the cache based on the cache limitations.
        /// </summary>
        private List<StartEndDates> GetStartEndDates(DateTime lastUpdated, DateTime now, WealthLab.BarDataScale bds)
        {
            List<StartEndDates> startEndDatesList = new List<StartEndDates>();

            bool firstPass = true;
            int addedValuesIndex = 0;
            // Each intraday window is the one before it shifted by a fixed step, so the windows
            // stay contiguous from lastUpdated. For example, 1-minute bars from the 1st with now
            // on the 20th give 1st–8th, 8th–15th and 15th–22nd.
            do
            {
                StartEndDates startEndDates = new StartEndDates();
                switch (bds.Scale)
                {
                    case WealthLab.BarScale.Intraday:
                        switch (bds.BarInterval)
                        {
                            // An interval not listed below gets the 1-minute windows, the
                            // shortest, so it too has at least one window.
                            case 1:
                            default:
                                if (firstPass)
                                {
                                    startEndDates.startDate = lastUpdated;
                                    startEndDates.endDate = lastUpdated.AddDays(7);
                                    startEndDatesList.Add(startEndDates);
                                    firstPass = false;
                                }
                                else
                                {
                                    addedValuesIndex++;
                                    // Always builds from the entry just before it
                                    // (addedValuesIndex - 1), not from the first window, so the
                                    // step adds up one window at a time.
                                    startEndDates.startDate = startEndDatesList[addedValuesIndex - 1].startDate.AddDays(7);
                                    startEndDates.endDate = startEndDatesList[addedValuesIndex - 1].endDate.AddDays(7);
                                    startEndDatesList.Add(startEndDates);
                                }
                                break;
                            case 5:
                                if (firstPass)
                                {
                                    startEndDates.startDate = lastUpdated;
                                    startEndDates.endDate = lastUpdated.AddMonths(1);
                                    startEndDatesList.Add(startEndDates);
                                    firstPass = false;
                                }
                                else
                                {
                                    addedValuesIndex++;
                                    startEndDates.startDate = startEndDatesList[addedValuesIndex - 1].startDate.AddMonths(1);
                                    startEndDates.endDate = startEndDatesList[addedValuesIndex - 1].endDate.AddMonths(1);
                                    startEndDatesList.Add(startEndDates);
                                }
                                break;
                            case 10:
                                if (firstPass)
                                {
                                    startEndDates.startDate = lastUpdated;
                                    startEndDates.endDate = lastUpdated.AddMonths(1);
                                    startEndDatesList.Add(startEndDates);
                                    firstPass = false;
                                }
                                else
                                {
                                    addedValuesIndex++;
                                    startEndDates.startDate = startEndDatesList[addedValuesIndex - 1].startDate.AddMonths(1);
                                    startEndDates.endDate = startEndDatesList[addedValuesIndex - 1].endDate.AddMonths(1);
                                    startEndDatesList.Add(startEndDates);
                                }
                                break;
                            case 15:
                                if (firstPass)
                                {
                                    startEndDates.startDate = lastUpdated;
                                    startEndDates.endDate = lastUpdated.AddMonths(3);
                                    startEndDatesList.Add(startEndDates);
                                    firstPass = false;
                                }
                                else
                                {
                                    addedValuesIndex++;
                                    startEndDates.startDate = startEndDatesList[addedValuesIndex - 1].startDate.AddMonths(3);
                                    startEndDates.endDate = startEndDatesList[addedValuesIndex - 1].endDate.AddMonths(3);
                                    startEndDatesList.Add(startEndDates);
                                }
                                break;
                            case 30:
                                if (firstPass)
                                {
                                    startEndDates.startDate = lastUpdated;
                                    startEndDates.endDate = lastUpdated.AddMonths(6);
                                    startEndDatesList.Add(startEndDates);
                                    firstPass = false;
                                }
                                else
                                {
                                    addedValuesIndex++;
                                    startEndDates.startDate = startEndDatesList[addedValuesIndex - 1].startDate.AddMonths(6);
                                    startEndDates.endDate = startEndDatesList[addedValuesIndex - 1].endDate.AddMonths(6);
                                    startEndDatesList.Add(startEndDates);
                                }
                                break;
                            case 60:
                                if (firstPass)
                                {
                                    startEndDates.startDate = lastUpdated;
                                    startEndDates.endDate = lastUpdated.AddMonths(12);
                                    startEndDatesList.Add(startEndDates);
                                    firstPass = false;
                                }
                                else
                                {
                                    addedValuesIndex++;
                                    startEndDates.startDate = startEndDatesList[addedValuesIndex - 1].startDate.AddMonths(12);
                                    startEndDates.endDate = startEndDatesList[addedValuesIndex - 1].endDate.AddMonths(12);
                                    startEndDatesList.Add(startEndDates);
                                }
                                break;
                        }
                        break;
                    case WealthLab.BarScale.Daily:
                    case WealthLab.BarScale.Weekly:
                    case WealthLab.BarScale.Monthly:
                    case WealthLab.BarScale.Annual:
                    // A scale not listed gets the same single window.
                    default:
                        // Non-intraday scales always get one window. Its startDate stays at
                        // DateTime.MinValue, so the full history is requested up to tomorrow.
                        startEndDates.endDate = now.AddDays(1);
                        startEndDatesList.Add(startEndDates);
                        break;
                }
            }
            while (now > startEndDatesList[addedValuesIndex].endDate);
            return startEndDatesList;
        }

        /// <summary>
        /// Needed to start WL5 with an intraday update.
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public override bool SupportsDynamicUpdate(WealthLab.BarScale scale)
        {
            return true;
        }

        /// <summary>
        /// Used for caller to determing if an editor needs to be instantiated to edit a symbol data file.
        /// </summary>
        public override bool CanEditSymbolDataFile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Used for caller to determing if a symbol can be deleted from the BarDataStore.
        /// </summary>
        public override bool CanDeleteSymbolDataFile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used by the caller to determine if the provider supports the addition of new symbols.
        /// </summary>
        public override bool CanModifySymbols
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used by the caller to determine if the provider supports On Demand Update functionality.
        /// </summary>
        public override bool CanRequestUpdates
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used by the caller to to display the Update button.
        /// </summary>
        public override bool SupportsDataSourceUpdate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used by the caller to to display the Update button.
        /// </summary>
        public override bool SupportsProviderUpdate
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Used by the caller to hide the provider from the list of providers.
        /// </summary>
        public override bool InternalUseOnly
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Used to determine if on-demand updates are enabled in the host.
        /// </summary>
        /// <returns>The DataHost.OnDemandUpdateEnabled property</returns>
        /// 
        private bool IsOnDemandUpdateEnabled()
        {
            return DataHost.OnDemandUpdateEnabled;
        }

        /// <summary>
        /// Provides a means to extend the properties stored for each DataSource by the host application.
        /// </summary>
        /// 
        public override IList<WealthLab.DataBehaviorUserControl> ExtendedBehaviors
        {
            get
            {
                List<WealthLab.DataBehaviorUserControl> behaviors = new List<WealthLab.DataBehaviorUserControl>();
                ADDataProviderSettings psetting = new ADDataProviderSettings();

                behaviors.Add(psetting);

                return behaviors;
            }
        }

        /// <summary>
        /// Gets the description of the provider, displayed in the Data Manager window.
        /// </summary>
        /// 
        public override string Description
        {
            get
            {
                return "Provides market data from ActiveData's ADC (local) and SData (in the cloud) providers for WealthLab. ADC needs to be ON for this Data Provider to work - set its options in the Provider Extended Settings control. In that control, assigning valid OS_AD and OS_DK environmental variables is ESSENTIAL!";
            }
        }

        /// <summary>
        /// Gets the friendly name of the provider.
        /// </summary>
        /// 
        public override string FriendlyName
        {
            get
            {
                return "ADStaticData";
            }
        }

        /// <summary>
        /// Gets the provider's Glyph (An icon to display on TreeView and combobox controls)
        /// </summary>
        /// 
        public override Bitmap Glyph
        {
            get
            {
                return ResourceStrings.GetGlyph();
            }
        }

        /// <summary>
        /// Gets the website for reference to provider.
        /// </summary>
        /// 
        public override string URL
        {
            get
            {
                return "http://www.activedata.com/";
            }
        }

        /// <summary>
        /// Identifies a symbol by its market code and symbol code.
        /// </summary>
        private sealed class SymbolKey : IEquatable<ISymbolName>, ISymbolName
        {
            private string _marketCode;
            private string _symbolCode;
            private string _symbolName;

            public SymbolKey(string marketCode, string symbolCode, string symbolName)
            {
                _marketCode = marketCode;
                _symbolCode = symbolCode;
                _symbolName = symbolName;
            }

            public string MarketCode
            {
                get
                {
                    return _marketCode;
                }
            }

            public string SymbolCode
            {
                get
                {
                    return _symbolCode;
                }
            }

            public string FullSymbolName
            {
                get
                {
                    // For example, symbol code "S" with an empty name gives "S ".
                    return string.Format("{0} {1}", _symbolCode, _symbolName);
                }
            }

            public string FullSymbolMarketName
            {
                get
                {
                    return string.Format("{0}|{1}", _marketCode, _symbolCode);
                }
            }

            /// <summary>
            /// Equality compares only market code and symbol code; the symbol name is ignored.
            /// </summary>
            public bool Equals(ISymbolName other)
            {
                if (MarketCode == other.MarketCode && SymbolCode == other.SymbolCode)
                    return true;

                return false;
            }
        }
    }
}
