using System;
using System.Xml.Linq;
using log4net;
using ADLite;
using MileVio.ADStaticData;

sealed internal partial class AlfaDirectGateway
{
    //-----------------------------------------------------------------------------------------------
    #region Static Members
    // Singleton stuff
    static readonly AlfaDirectGateway _instance = new AlfaDirectGateway();
    static readonly ILog logger = log4net.LogManager.GetLogger(typeof(AlfaDirectGateway));
    /// <summary>
    /// Guards access to provider; the instance is shared by every caller through the singleton.
    /// </summary>
    Object _providerLock = new object();
    IAlfaDirect provider = null;
    XDocument _intradayDocument;
    string _stateText;
    #endregion Static Members
    //---------------------------------------------------->>
    // Explicit static constructor to tell C# compiler
    // not to mark type as beforefieldinit
    #region Singleton
    static AlfaDirectGateway()
    {
    }
    #endregion Singleton
    //---------------------------------------------------->>
    #region c-tor
    private AlfaDirectGateway()
    {
        // Creating the terminal's COM object can throw when the terminal is not installed or not
        // registered, so the failure is swallowed and provider is left null; callers must check
        // for null before use.
        try
        {
            provider = new AlfaDirectClass();
        }
        catch
        {
            provider = null;
        }
    }
    #endregion c-tor
    //---------------------------------------------------->>

    //-------------------------------------------------------------------------------------------------
    #region Support Classes
    /// <summary>
    /// MarketName Class
    /// </summary>
    private sealed class MarketName : IMarketName
    {
        //{ Internal storage
        string _marketCode, _marketName;
        //}

        //{ Constructor
        public MarketName(string marketCode, string marketName)
        {
            // Values are stored as given, including null; the formatted properties then print an
            // empty part for null.
            _marketCode = marketCode;
            _marketName = marketName;
        }
        //}
        //{ Properties
        public String MarketCode
        {
            get { return _marketCode; }
        }
        /// <summary>
        /// Full market name as a string:
        /// "FullMarketName (MarketCode)".
        /// </summary>
        public String FullMarketName
        {
            // Example: name "Moscow Exchange" with code "MICEX" gives "Moscow Exchange (MICEX)".
            get { return String.Format("{0} ({1})", _marketName, _marketCode); }
        }
        //}
    }

    /// <summary>
    /// SymbolName Class
    /// </summary>
    private sealed class SymbolName : ISymbolName, IEquatable<ISymbolName>
    {
        //{ Internal storage
        string _marketCode, _symbolCode, _symbolName;
        //}
        //{ Constructor
        public SymbolName() { }
        public SymbolName(string marketCode, string symbolCode, string symbolName)
        {
            _marketCode = marketCode;
            _symbolCode = symbolCode;
            _symbolName = symbolName;
        }
        // only MarketCode and SymbpolCode used for both fields comparison
        public bool Equals(ISymbolName that)
        { return (MarketCode == that.MarketCode && SymbolCode == that.SymbolCode); }

        //}
        //{ Properties
        /// <summary>
        /// Full Symbol name (including MarketCode) as a string:
        /// "MarketCode|SymbolCode".
        /// </summary>
        public String FullSymbolMarketName
        {
            // Example: market "MICEX" and symbol "GAZP" give "MICEX|GAZP".
            get { return String.Format("{0}|{1}", _marketCode, _symbolCode); }
        }
        /// <summary>
        /// Full Symbol name as a string:
        /// "SymbolCode (FullSymbolName)".
        /// </summary>
        public String FullSymbolName
        {
            get { return String.Format("{0} ({1})", _symbolCode, _symbolName); }
        }

        public string MarketCode
        {
            get { return _marketCode; }
        }

        public string SymbolCode
        {
            get { return _symbolCode; }
        }

        //}
    }
    #endregion Support Classes
    //-------------------------------------------------------------------------------------------------
}
