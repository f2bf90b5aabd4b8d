// Stand-in for the Alfa-Direct terminal's COM library ADLite (the terminal can't be had here).
// It serves, from plain text files in the folder that the ADLITE_DATA environment variable names:
//   markets.txt                     code;name;equities (1 or 0)
//   MARKET/instruments.txt          code;name;kind (equity, etf or futures)
//   MARKET/SYMBOL_PERIOD.txt        yyyy-MM-dd HH:mm:ss;open;high;low;close;volume
// PERIOD is 1, 5, 10, 15, 30 or 60 (minutes), day, week, month or year.
// A call that fails returns null and leaves its reason in LastResultMsg, as the terminal does.
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ADLite
{
    public interface IAlfaDirect
    {
        /// <summary>Connects to, or disconnects from, the terminal.</summary>
        bool Connected { get; set; }

        /// <summary>Why the last call failed; empty after a call that succeeded.</summary>
        string LastResultMsg { get; }

        /// <summary>The markets, one "code;name;equities" line each.</summary>
        string GetMarkets();

        /// <summary>The instruments of a market, one "code;name;kind" line each.</summary>
        string GetInstruments(string marketCode);

        /// <summary>The bars of an instrument at a period from one date to another, one line each.</summary>
        string GetArchiveBars(string marketCode, string symbolCode, string period, DateTime dateFrom, DateTime dateTo);
    }

    public class AlfaDirectClass : IAlfaDirect
    {
        private readonly string _folder;

        public AlfaDirectClass()
        {
            _folder = Environment.GetEnvironmentVariable("ADLITE_DATA");
            if (String.IsNullOrEmpty(_folder))
                throw new COMException("Class not registered: ADLITE_DATA names no terminal folder");
        }

        public bool Connected { get; set; }

        public string LastResultMsg { get; private set; }

        public string GetMarkets()
        {
            return Read(Path.Combine(_folder, "markets.txt"), "No market list");
        }

        public string GetInstruments(string marketCode)
        {
            return Read(Path.Combine(_folder, marketCode ?? "", "instruments.txt"), "Unknown market " + marketCode);
        }

        public string GetArchiveBars(string marketCode, string symbolCode, string period, DateTime dateFrom, DateTime dateTo)
        {
            string bars = Read(Path.Combine(_folder, marketCode ?? "", symbolCode + "_" + period + ".txt"),
                "Unknown instrument " + marketCode + "|" + symbolCode + " at period " + period);
            if (bars == null)
                return null;
            StringBuilder inside = new StringBuilder();
            foreach (string line in bars.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DateTime date = DateTime.Parse(line.Split(';')[0], CultureInfo.InvariantCulture);
                if (date >= dateFrom && date <= dateTo)
                    inside.AppendLine(line);
            }
            return inside.ToString();
        }

        private string Read(string file, string error)
        {
            LastResultMsg = String.Empty;
            if (!Connected)
                LastResultMsg = "Not connected to the terminal";
            else if (!File.Exists(file))
                LastResultMsg = error;
            else
                return File.ReadAllText(file);
            return null;
        }
    }
}
