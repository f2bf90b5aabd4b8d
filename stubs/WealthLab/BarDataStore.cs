// Stand-in for the Wealth-Lab host program (not rebuilt): the host's store of fetched bars, one
// text file per symbol and scale under the host's BaseDataFolder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace WealthLab
{
    public class BarDataStore
    {
        private readonly string _folder;

        public BarDataStore(IDataHost dataHost, StaticDataProvider provider)
        {
            _folder = Path.Combine(dataHost.BaseDataFolder, provider.GetType().Name);
        }

        public bool ContainsSymbol(string symbol, BarScale scale, int barInterval)
        {
            return File.Exists(FileOf(symbol, scale, barInterval));
        }

        /// <summary>The date of the last stored bar, or DateTime.MinValue when there is none.</summary>
        public DateTime SymbolLastUpdated(string symbol, BarScale scale, int barInterval)
        {
            Bars bars = new Bars(symbol, scale, barInterval);
            LoadBarsObject(bars);
            return bars.Count > 0 ? bars.Date[bars.Count - 1] : DateTime.MinValue;
        }

        public void LoadBarsObject(Bars bars)
        {
            LoadBarsObject(bars, DateTime.MinValue, DateTime.MaxValue, 0);
        }

        /// <summary>Loads the stored bars between the dates; with maxBars above 0, only the last maxBars of them.</summary>
        public void LoadBarsObject(Bars bars, DateTime startDate, DateTime endDate, int maxBars)
        {
            string file = FileOf(bars.Symbol, bars.Scale, bars.BarInterval);
            if (!File.Exists(file))
                return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split(';');
                DateTime date = DateTime.Parse(f[0], CultureInfo.InvariantCulture);
                if (date >= startDate && date <= endDate)
                    bars.Add(date, Number(f[1]), Number(f[2]), Number(f[3]), Number(f[4]), Number(f[5]));
            }
            while (maxBars > 0 && bars.Count > maxBars)
                bars.Delete(0);
        }

        public void SaveBarsObject(Bars bars)
        {
            string file = FileOf(bars.Symbol, bars.Scale, bars.BarInterval);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            List<string> lines = new List<string>();
            for (int i = 0; i < bars.Count; i++)
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0:s};{1};{2};{3};{4};{5}",
                    bars.Date[i], bars.Open[i], bars.High[i], bars.Low[i], bars.Close[i], bars.Volume[i]));
            File.WriteAllLines(file, lines);
        }

        public IList<BarDataScale> GetExistingBarScales()
        {
            List<BarDataScale> scales = new List<BarDataScale>();
            if (Directory.Exists(_folder))
                foreach (string dir in Directory.GetDirectories(_folder))
                {
                    string[] parts = Path.GetFileName(dir).Split('_');
                    scales.Add(new BarDataScale((BarScale)Enum.Parse(typeof(BarScale), parts[0]), int.Parse(parts[1])));
                }
            return scales;
        }

        public IList<string> GetExistingSymbols(BarScale scale, int barInterval)
        {
            List<string> symbols = new List<string>();
            string dir = Path.GetDirectoryName(FileOf("", scale, barInterval));
            if (Directory.Exists(dir))
                foreach (string file in Directory.GetFiles(dir, "*.txt"))
                    symbols.Add(Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(file)));
            return symbols;
        }

        public void RemoveFile(string symbol, BarScale scale, int barInterval)
        {
            File.Delete(FileOf(symbol, scale, barInterval));
        }

        private string FileOf(string symbol, BarScale scale, int barInterval)
        {
            // Symbols such as "MICEX|GAZP" hold characters that no file name may hold.
            return Path.Combine(_folder, scale + "_" + barInterval, Uri.EscapeDataString(symbol) + ".txt");
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }
}
