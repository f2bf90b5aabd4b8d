using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using WealthLab;
using Xunit;

// The gateway is a singleton and the terminal stand-in reads ADLITE_DATA once: no parallel tests.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ADStaticData.Tests
{
    /// <summary>
    /// Does the host's part: a terminal folder shared by the run, and a new data folder per test.
    /// </summary>
    static class Host
    {
        public static readonly string Terminal = NewFolder();

        static Host()
        {
            File.WriteAllText(Path.Combine(Terminal, "markets.txt"), "MICEX;Moscow Exchange;1\nFORTS;Futures;0\n");
            Directory.CreateDirectory(Path.Combine(Terminal, "MICEX"));
            Directory.CreateDirectory(Path.Combine(Terminal, "FORTS"));
            File.WriteAllText(Path.Combine(Terminal, "MICEX", "instruments.txt"), "SBER;Sberbank;equity\nGAZP;Gazprom;equity\nFXRL;FinEx Russia;etf\n");
            File.WriteAllText(Path.Combine(Terminal, "FORTS", "instruments.txt"), "RIZ6;RTS Index;futures\n");
            Environment.SetEnvironmentVariable("ADLITE_DATA", Terminal);
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "adstatic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Creates the provider and initializes it as the host does.</summary>
        public static MileVio.ADStaticData.ADStaticData Start(bool onDemand, string dataFolder = null)
        {
            MileVio.ADStaticData.ADStaticData provider = new MileVio.ADStaticData.ADStaticData();
            provider.Initialize(new SimpleDataHost(dataFolder ?? NewFolder()) { OnDemandUpdateEnabled = onDemand });
            return provider;
        }

        /// <summary>Writes a terminal bars file of MICEX, one bar a date, its close the bar's number.</summary>
        public static void TerminalBars(string symbol, string period, params DateTime[] dates)
        {
            File.WriteAllLines(Path.Combine(Terminal, "MICEX", symbol + "_" + period + ".txt"),
                dates.Select((d, i) => string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss};1;2;0.5;{1};100", d, i)));
        }

        public static DataSource Source(MileVio.ADStaticData.ADStaticData provider, BarScale scale, int interval, string dsString)
        {
            return new DataSource(provider) { Name = "test", BarDataScale = new BarDataScale(scale, interval), DSString = dsString };
        }

        /// <summary>A DSString holding the symbols, as CreateDataSource writes it.</summary>
        public static string DSString(params string[] symbols)
        {
            MileVio.ADStaticData.ADDataSetSettings settings = new MileVio.ADStaticData.ADDataSetSettings();
            settings.SetSymbols(string.Concat(symbols.Select(s => s + ",")));
            return settings.SerializeToText();
        }
    }

    /// <summary>Collects what the provider reports, from any thread.</summary>
    class Reports : IDataUpdateMessage, IUpdateRequestCompleted
    {
        public readonly List<string> Messages = new List<string>();
        public readonly List<int> Progress = new List<int>();
        public readonly List<Bars> Completed = new List<Bars>();
        public readonly Dictionary<string, Exception> Errors = new Dictionary<string, Exception>();
        public bool Done;
        public Action<string> OnMessage = delegate { };

        public void ReportUpdateProgress(int percentage) { lock (this) Progress.Add(percentage); }
        public void DisplayUpdateMessage(string message) { lock (this) Messages.Add(message); OnMessage(message); }
        public void UpdateCompleted(Bars bars) { Completed.Add(bars); }
        public void UpdateError(string symbol, Exception ex) { Errors[symbol] = ex; }
        public void ProcessingCompleted() { Done = true; }
    }
}
