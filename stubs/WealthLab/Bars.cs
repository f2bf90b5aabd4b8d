// Stand-in for the Wealth-Lab host program (not rebuilt): bar scales and a symbol's bars.
using System;
using System.Collections.Generic;

namespace WealthLab
{
    public enum BarScale
    {
        Minute,
        Daily,
        Weekly,
        Monthly,
        Yearly,
        Intraday = Minute,
        Annual = Yearly
    }

    public struct BarDataScale
    {
        public BarDataScale(BarScale scale, int barInterval) : this()
        {
            Scale = scale;
            BarInterval = barInterval;
        }

        public BarScale Scale { get; private set; }
        public int BarInterval { get; private set; }
        public bool IsIntraday { get { return Scale == BarScale.Minute; } }

        public override string ToString()
        {
            return IsIntraday ? BarInterval + "-" + Scale : Scale.ToString();
        }
    }

    /// <summary>A symbol's bars in date order.</summary>
    public class Bars
    {
        public Bars(string symbol, BarScale scale, int barInterval)
        {
            Symbol = symbol;
            Scale = scale;
            BarInterval = barInterval;
            Date = new List<DateTime>();
            Open = new List<double>();
            High = new List<double>();
            Low = new List<double>();
            Close = new List<double>();
            Volume = new List<double>();
        }

        public string Symbol { get; private set; }
        public BarScale Scale { get; private set; }
        public int BarInterval { get; private set; }
        public List<DateTime> Date { get; private set; }
        public List<double> Open { get; private set; }
        public List<double> High { get; private set; }
        public List<double> Low { get; private set; }
        public List<double> Close { get; private set; }
        public List<double> Volume { get; private set; }
        public int Count { get { return Date.Count; } }

        public void Add(DateTime date, double open, double high, double low, double close, double volume)
        {
            Insert(Count, date, open, high, low, close, volume);
        }

        public void Delete(int bar)
        {
            Date.RemoveAt(bar);
            Open.RemoveAt(bar);
            High.RemoveAt(bar);
            Low.RemoveAt(bar);
            Close.RemoveAt(bar);
            Volume.RemoveAt(bar);
        }

        /// <summary>Adds every bar of another Bars at the end.</summary>
        public void Append(Bars bars)
        {
            for (int i = 0; i < bars.Count; i++)
                Add(bars.Date[i], bars.Open[i], bars.High[i], bars.Low[i], bars.Close[i], bars.Volume[i]);
        }

        /// <summary>
        /// Merges another Bars: a bar whose date is already here replaces it, any other goes in at
        /// its place in date order. outOfOrderBarIndex is the first bar that did not go at the end,
        /// or -1.
        /// </summary>
        public void AppendWithCorrections(Bars bars, out int outOfOrderBarIndex)
        {
            outOfOrderBarIndex = -1;
            for (int i = 0; i < bars.Count; i++)
            {
                int at = Date.BinarySearch(bars.Date[i]);
                if (at >= 0)
                    Delete(at);
                else
                    at = ~at;
                if (at < Count && outOfOrderBarIndex < 0)
                    outOfOrderBarIndex = at;
                Insert(at, bars.Date[i], bars.Open[i], bars.High[i], bars.Low[i], bars.Close[i], bars.Volume[i]);
            }
        }

        private void Insert(int at, DateTime date, double open, double high, double low, double close, double volume)
        {
            Date.Insert(at, date);
            Open.Insert(at, open);
            High.Insert(at, high);
            Low.Insert(at, low);
            Close.Insert(at, close);
            Volume.Insert(at, volume);
        }
    }
}
