// The example host: does the Wealth-Lab host's part for the plug-in, one job per command.
// Usage: Example.exe DATAFOLDER COMMAND [ARGS]; the terminal stand-in reads ADLITE_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MileVio.ADStaticData;
using WealthLab;
using WealthLab.DataProviders.MarketManagerService;

/// <summary>
/// Implements both of the host's callback interfaces so that a single instance, printer, can be
/// handed to the update commands and turn each progress report, message, result and error into a
/// console line.
/// </summary>
class Program : IDataUpdateMessage, IUpdateRequestCompleted
{
    /// <summary>
    /// Shared by Main and by Kept, which builds each reloaded DataSource around this same provider
    /// instance.
    /// </summary>
    static ADStaticData provider = new ADStaticData();
    /// <summary>
    /// Set in Main before any command runs, so Kept and Keep are only valid after that point.
    /// </summary>
    static string keptFile;

    [STAThread]
    static void Main(string[] args)
    {
        SimpleDataHost host = new SimpleDataHost(Path.GetFullPath(args[0]));
        host.OnDemandUpdateEnabled = args.Contains("ondemand");
        // Each command is a separate run of the program, so the one DataSource the wizard made is
        // saved in this file and reloaded by every later command.
        keptFile = Path.Combine(host.BaseDataFolder, "datasource.txt");
        // Registered before the provider is initialised; the MarketManager here throws
        // KeyNotFoundException for any market name it has not been given.
        MarketManager.RegisterMarket(new MarketInfo { Name = "Chicago Mercantile Exchange and Associated Exchanges", TimeZoneName = "Central Standard Time", OpenTimeNative = new DateTime(1970, 1, 1, 8, 30, 0), CloseTimeNative = new DateTime(1970, 1, 1, 15, 15, 0) });
        provider.Initialize(host);
        Program printer = new Program();
        // The arguments after the command, without the switch. For example, "Example.exe data bars
        // ondemand MICEX|GAZP partial" gives rest = ["MICEX|GAZP", "partial"].
        string[] rest = args.Skip(2).Where(a => a != "ondemand").ToArray();

        // A command that matches no case does nothing beyond the setup above.
        switch (args[1])
        {
            case "wizard":
                UserControl page = provider.WizardFirstPage();
                Form form = new Form { Text = provider.SuggestedDataSourceName, Width = 680, Height = 500 };
                Button next = new Button { Text = "Next", Dock = DockStyle.Bottom };
                // The data source is built only when Next is clicked, after the wizard has
                // advanced once from its first page. It is saved before it is printed, and then
                // the window closes, which ends Application.Run.
                next.Click += delegate
                {
                    provider.WizardNextPage(page);
                    DataSource created = provider.CreateDataSource();
                    created.Name = provider.SuggestedDataSourceName;
                    Keep(created);
                    Print(created);
                    form.Close();
                };
                page.Dock = DockStyle.Fill;
                form.Controls.Add(page);
                form.Controls.Add(next);
                // Blocks until the form closes; the message loop needs the STAThread attribute on
                // Main.
                Application.Run(form);
                break;
            case "symbols":
                List<string> symbols = new List<string>();
                provider.PopulateSymbols(Kept(), symbols);
                Console.WriteLine(string.Join(Environment.NewLine, symbols));
                break;
            case "modify":
                DataSource ds = Kept();
                // The returned string replaces DSString and is saved, so later commands see the
                // modified symbol list.
                ds.DSString = provider.ModifySymbols(ds, rest.ToList());
                Keep(ds);
                Print(ds);
                break;
            case "bars":
                // The symbol must follow the command. The request covers every date with maxBars
                // 0, and includes the partial bar only when "partial" is among the arguments.
                Bars bars = provider.RequestData(Kept(), rest[0], DateTime.MinValue, DateTime.MaxValue, 0, rest.Contains("partial"));
                for (int i = 0; i < bars.Count; i++)
                    Console.WriteLine("{0:s} {1} {2} {3} {4} {5}", bars.Date[i], bars.Open[i], bars.High[i], bars.Low[i], bars.Close[i], bars.Volume[i]);
                Console.WriteLine("{0}: {1} bars", bars.Symbol, bars.Count);
                break;
            case "update":
                provider.UpdateDataSource(Kept(), printer);
                break;
            case "provider":
                // The "nonds" and "delete" arguments switch the third and fourth arguments of
                // UpdateProvider on; the kept source is the only one passed.
                provider.UpdateProvider(printer, new List<DataSource> { Kept() }, rest.Contains("nonds"), rest.Contains("delete"));
                break;
            case "requestupdates":
                DataSource scale = Kept();
                // Every remaining argument is taken as a symbol. The scale and interval come from
                // the kept source, and the end date is the current time.
                provider.RequestUpdates(rest.ToList(), DateTime.MinValue, DateTime.Now, scale.Scale, scale.BarInterval, printer);
                break;
            case "market":
                // FirstOrDefault passes null when no symbol is given.
                MarketInfo market = provider.GetMarketInfo(rest.FirstOrDefault());
                Console.WriteLine("{0}; {1}; open {2:T}; close {3:T}", market.Name, market.TimeZoneName, market.OpenTimeNative, market.CloseTimeNative);
                break;
            case "settings":
                Form panel = new Form { Text = provider.FriendlyName, AutoSize = true };
                panel.Controls.Add(provider.ExtendedBehaviors[0]);
                Application.Run(panel);
                break;
            case "identity":
                Console.WriteLine("{0}\n{1}\n{2}\nGlyph {3}", provider.FriendlyName, provider.Description, provider.URL, provider.Glyph.Size);
                Console.WriteLine("CanEditSymbolDataFile {0}, CanDeleteSymbolDataFile {1}, CanModifySymbols {2}, CanRequestUpdates {3}, SupportsDataSourceUpdate {4}, SupportsProviderUpdate {5}, InternalUseOnly {6}, SupportsDynamicUpdate {7}",
                    provider.CanEditSymbolDataFile, provider.CanDeleteSymbolDataFile, provider.CanModifySymbols, provider.CanRequestUpdates,
                    provider.SupportsDataSourceUpdate, provider.SupportsProviderUpdate, provider.InternalUseOnly, provider.SupportsDynamicUpdate(BarScale.Daily));
                // The true argument lets Activator use a non-public parameterless constructor of
                // each MarketManagerInfo type found in the plug-in's assembly.
                foreach (Type type in typeof(ADStaticData).Assembly.GetTypes().Where(t => typeof(MarketManagerInfo).IsAssignableFrom(t)))
                    Console.WriteLine("MarketManagerInfo: " + ((MarketManagerInfo)Activator.CreateInstance(type, true)).ProviderName());
                break;
        }
    }

    /// <summary>The DataSource that the wizard made, as the host keeps it.</summary>
    static DataSource Kept()
    {
        // The count of 4 keeps everything after the third newline, the DSString, in one piece even
        // if it contains newlines. The layout is name, scale, interval, DSString.
        string[] lines = File.ReadAllText(keptFile).Split(new[] { '\n' }, 4);
        DataSource ds = new DataSource(provider);
        ds.Name = lines[0];
        // The scale is stored by enum name; lines "Minute" and "5" give BarDataScale(Minute, 5).
        ds.BarDataScale = new BarDataScale((BarScale)Enum.Parse(typeof(BarScale), lines[1]), int.Parse(lines[2]));
        ds.DSString = lines[3];
        return ds;
    }

    static void Keep(DataSource ds)
    {
        // Writes the layout Kept reads. A name containing a newline would shift every field that
        // follows.
        File.WriteAllText(keptFile, string.Join("\n", ds.Name, ds.Scale, ds.BarInterval, ds.DSString));
    }

    static void Print(DataSource ds)
    {
        // BarDataScale prints as "5-Minute" for minute bars and as the bare scale name, such as
        // "Daily", otherwise.
        Console.WriteLine("{0}; {1}; {2}", ds.Name, ds.BarDataScale, ds.DSString);
    }

    /// <summary>
    /// The callbacks only print; none of them stops or alters the update that calls it.
    /// </summary>
    public void ReportUpdateProgress(int percentage) { Console.WriteLine("progress {0}%", percentage); }
    public void DisplayUpdateMessage(string message) { Console.WriteLine(message); }
    public void UpdateCompleted(Bars bars) { Console.WriteLine("completed {0}: {1} bars", bars.Symbol, bars.Count); }
    public void UpdateError(string symbol, Exception ex) { Console.WriteLine("error {0}: {1}", symbol, ex.Message); }
    public void ProcessingCompleted() { Console.WriteLine("processing completed"); }
}
