using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MileVio.ADStaticData;

sealed internal partial class AlfaDirectGateway
{
    //-----------------------------------------------------------------------------------------------
    #region Settings Members
    /// <summary>
    /// The settings file in the cache folder; its elements are named by the setting's type, so a
    /// string and a double may share a name.
    /// </summary>
    string _settingsFile;
    XDocument _settings = new XDocument(new XElement("Settings"));
    readonly Object _settingsLock = new object();
    #endregion Settings Members
    //---------------------------------------------------->>

    #region Singleton
    public static AlfaDirectGateway GetInstance()
    {
        return _instance;
    }
    #endregion Singleton
    //---------------------------------------------------->>

    #region Connection
    /// <summary>
    /// The folder where the gateway keeps its settings file.
    /// </summary>
    public void SetCachePath(string folder)
    {
        Directory.CreateDirectory(folder);
        _settingsFile = Path.Combine(folder, "ADStaticData.settings.xml");
    }

    /// <summary>
    /// Loads the settings saved in the cache folder.
    /// </summary>
    public void Init()
    {
        lock (_settingsLock)
            _settings = File.Exists(_settingsFile) ? XDocument.Load(_settingsFile) : new XDocument(new XElement("Settings"));
        if (provider == null)
            logger.Warn("The Alfa-Direct terminal is not installed; no data can be fetched.");
    }

    /// <summary>
    /// Connects to the terminal.
    /// </summary>
    public void Open()
    {
        lock (_providerLock)
        {
            if (provider == null)
            {
                logger.Warn("No terminal to connect to.");
                return;
            }
            provider.Connected = true;
            logger.Info("Connected to the Alfa-Direct terminal.");
        }
    }
    #endregion Connection
    //---------------------------------------------------->>

    #region Settings
    public string GetStringSetting(string name, string defaultValue)
    {
        return GetSetting(typeof(string), name) ?? defaultValue;
    }

    public double GetDoubleSetting(string name, double defaultValue)
    {
        string value = GetSetting(typeof(double), name);
        return value == null ? defaultValue : double.Parse(value, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A provider setting is a string setting.
    /// </summary>
    public string GetProviderSetting(string name, string defaultValue)
    {
        return GetStringSetting(name, defaultValue);
    }

    public void SetSetting(string name, string value)
    {
        PutSetting(typeof(string), name, value);
    }

    public void SetSetting(string name, double value)
    {
        PutSetting(typeof(double), name, value.ToString("R", CultureInfo.InvariantCulture));
    }

    string GetSetting(Type type, string name)
    {
        lock (_settingsLock)
        {
            XElement setting = Find(type, name);
            return setting == null ? null : (string)setting.Attribute("value");
        }
    }

    /// <summary>
    /// The setting of that type and name, or null; callers hold _settingsLock.
    /// </summary>
    XElement Find(Type type, string name)
    {
        return _settings.Root.Elements(type.Name).FirstOrDefault(e => (string)e.Attribute("name") == name);
    }

    void PutSetting(Type type, string name, string value)
    {
        lock (_settingsLock)
        {
            XElement setting = Find(type, name);
            if (setting == null)
                _settings.Root.Add(setting = new XElement(type.Name, new XAttribute("name", name)));
            setting.SetAttributeValue("value", value);
            _settings.Save(_settingsFile);
        }
    }
    #endregion Settings
    //---------------------------------------------------->>

    #region Terminal Data
    /// <summary>
    /// The terminal's markets where equities trade when equities is true, the others when false.
    /// </summary>
    public List<IMarketName> Markets(bool equities)
    {
        List<IMarketName> markets = new List<IMarketName>();
        foreach (string[] fields in Table(p => p.GetMarkets()))
        {
            if ((fields[2] == "1") == equities)
                markets.Add(new MarketName(fields[0], fields[1]));
        }
        return markets;
    }

    /// <summary>
    /// The instruments of a market, without ETFs or futures contracts unless they are asked for.
    /// </summary>
    public List<ISymbolName> Symbols(string marketCode, bool etf, bool contracts)
    {
        List<ISymbolName> symbols = new List<ISymbolName>();
        foreach (string[] fields in Table(p => p.GetInstruments(marketCode)))
        {
            if ((fields[2] == "etf" && !etf) || (fields[2] == "futures" && !contracts))
                continue;
            symbols.Add(new SymbolName(marketCode, fields[0], fields[1]));
        }
        return symbols;
    }

    /// <summary>
    /// The terminal's bars of a symbol between two dates. Never throws: any failure comes back as
    /// an Error result with its message and no bars.
    /// </summary>
    public WealthLab.Bars GetHistory(ISymbolName symbol, WealthLab.BarDataScale scale, DateTime start, DateTime end, bool includePartialBar, ref GetHistoryResult result)
    {
        WealthLab.Bars bars = new WealthLab.Bars(symbol == null ? String.Empty : symbol.FullSymbolMarketName, scale.Scale, scale.BarInterval);
        result.GetHistoryState = GetHistoryState.Error;
        try
        {
            if (symbol == null)
            {
                result.Message = "The symbol is not of the form Market|Symbol";
                return bars;
            }
            string text;
            lock (_providerLock)
            {
                if (provider == null)
                {
                    result.Message = "The Alfa-Direct terminal is not installed.";
                    return bars;
                }
                text = provider.GetArchiveBars(symbol.MarketCode, symbol.SymbolCode, Period(scale), start, end);
                result.Message = provider.LastResultMsg;
            }
            if (text == null)
                return bars;
            foreach (string[] f in Rows(text))
                bars.Add(DateTime.Parse(f[0], CultureInfo.InvariantCulture), Number(f[1]), Number(f[2]), Number(f[3]), Number(f[4]), Number(f[5]));
            if (!includePartialBar && bars.Count > 0 && bars.Date[bars.Count - 1] > DateTime.Now)
                bars.Delete(bars.Count - 1);
            result.GetHistoryState = GetHistoryState.Success;
        }
        catch (Exception e)
        {
            logger.Error("GetHistory failed", e);
            result.Message = e.Message;
        }
        return bars;
    }

    /// <summary>
    /// The terminal's period of a bar scale.
    /// </summary>
    static string Period(WealthLab.BarDataScale scale)
    {
        switch (scale.Scale)
        {
            case WealthLab.BarScale.Minute:
                return scale.BarInterval.ToString(CultureInfo.InvariantCulture);
            case WealthLab.BarScale.Daily:
                return "day";
            case WealthLab.BarScale.Weekly:
                return "week";
            case WealthLab.BarScale.Monthly:
                return "month";
            default:
                return "year";
        }
    }

    /// <summary>
    /// The rows of one of the terminal's tables; none when there is no terminal or the call fails.
    /// </summary>
    IEnumerable<string[]> Table(Func<ADLite.IAlfaDirect, string> call)
    {
        string text = null;
        lock (_providerLock)
        {
            if (provider != null)
            {
                text = call(provider);
                if (text == null)
                    logger.Warn(provider.LastResultMsg);
            }
        }
        return Rows(text ?? String.Empty);
    }

    /// <summary>
    /// The lines of a text the terminal gave, each split into its fields.
    /// </summary>
    static IEnumerable<string[]> Rows(string text)
    {
        return text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(line => line.Split(';'));
    }

    static double Number(string text)
    {
        return double.Parse(text, CultureInfo.InvariantCulture);
    }
    #endregion Terminal Data
    //-------------------------------------------------------------------------------------------------
}
