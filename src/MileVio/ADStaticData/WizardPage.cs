/*
 * A user control for choosing a bar scale and a set of symbols. The user picks a market, filters
 * its symbols with the ETF and futures check boxes, and moves symbols between a search list and a
 * selected list. Three lists held in fields back the binding sources. Each handler first changes
 * these lists and then calls ResetBindings, so the list boxes show the new contents. Search
 * rebuilds the search list for the current market and leaves out anything already selected, so the
 * selected list can gather symbols from several markets. GetDSSymbols packages the chosen scale
 * and the full names of the selected symbols.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using WealthLab;

namespace MileVio.ADStaticData
{
    /// <summary>
    /// Summary description for WizardPage.
    /// </summary>
    public class WizardPage : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Label MarketLabel;
        private System.Windows.Forms.Label BarLabel;
        private System.Windows.Forms.ComboBox MarketComboBox;
        private System.Windows.Forms.ComboBox BarScaleComboBox;
        private System.Windows.Forms.CheckBox EquityCheckBox;
        private System.Windows.Forms.CheckBox EtfCheckBox;
        private System.Windows.Forms.CheckBox ContractCheckBox;
        private System.Windows.Forms.ListBox SelectedSymbolsList;
        private System.Windows.Forms.ListBox SearchSymbolsList;
        private System.Windows.Forms.Button RemoveAllSymbolsButton;
        private System.Windows.Forms.Button RemoveSelectedSymbolsButton;
        private System.Windows.Forms.Button AddSelectedSymbolsButton;
        private System.Windows.Forms.Button AddAllSymbolsButton;
        private System.Windows.Forms.GroupBox SearchGroup;
        private System.Windows.Forms.GroupBox SelectedGroup;
        private System.Windows.Forms.BindingSource MarketNamesBindingSource;
        private System.Windows.Forms.BindingSource SearchSymbolsBindingSource;
        private System.Windows.Forms.BindingSource SelectedSymbolsBindingSource;
        private System.Windows.Forms.ComboBox MinuteBarComboBox;

        /// <summary>
        /// Market entries for the market combo box. The list is refilled from the gateway whenever
        /// the equity check box changes.
        /// </summary>
        private List<IMarketName> marketNames = new List<IMarketName>();
        /// <summary>
        /// Symbols of the current market that are not selected. Search and the add handlers keep
        /// these entries out of selectedSymbols.
        /// </summary>
        private List<ISymbolName> searchSymbols = new List<ISymbolName>();
        /// <summary>
        /// Symbols the user has chosen. They may come from any market visited, in the order they
        /// were added.
        /// </summary>
        private List<ISymbolName> selectedSymbols = new List<ISymbolName>();
        /// <summary>
        /// Bar scale captions. GetBarDataScale switches on the combo index, so this order must
        /// match its cases, with index 0 being the minute scale.
        /// </summary>
        private List<string> barScales;
        /// <summary>
        /// Minute intervals offered while the minute scale, index 0, is chosen.
        /// </summary>
        private List<int> minuteBars;

        public WizardPage()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            barScales = new List<string>();
            barScales.Add(ADStaticDataNames.TextMinuteBarScale);
            barScales.Add(ADStaticDataNames.TextDailyBarScale);
            barScales.Add(ADStaticDataNames.TextWeeklyBarScale);
            barScales.Add(ADStaticDataNames.TextMonthlyBarScale);
            barScales.Add(ADStaticDataNames.TextYearlyBarScale);

            minuteBars = new List<int>();
            minuteBars.Add(1);
            minuteBars.Add(5);
            minuteBars.Add(10);
            minuteBars.Add(15);
            minuteBars.Add(30);
            minuteBars.Add(60);

            BarScaleComboBox.DataSource = barScales;

            MinuteBarComboBox.DataSource = minuteBars;

            // This must run after InitializeComponent, because the designer sets the equity box to
            // checked and that flag is passed to Markets.
            marketNames.AddRange(AlfaDirectGateway.GetInstance().Markets(EquityCheckBox.Checked));

            MarketNamesBindingSource.DataSource = marketNames;

            MarketComboBox.DataSource = MarketNamesBindingSource;

            MarketComboBox.DisplayMember = ADStaticDataNames.TextFullMarketName;

            SearchSymbolsBindingSource.DataSource = searchSymbols;

            SearchSymbolsList.DataSource = SearchSymbolsBindingSource;

            SearchSymbolsList.DisplayMember = ADStaticDataNames.TextFullSymbolName;

            SelectedSymbolsBindingSource.DataSource = selectedSymbols;

            SelectedSymbolsList.DataSource = SelectedSymbolsBindingSource;

            SelectedSymbolsList.DisplayMember = ADStaticDataNames.TextFullSymbolMarketName;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MarketLabel = new System.Windows.Forms.Label();
            this.BarLabel = new System.Windows.Forms.Label();
            this.MarketComboBox = new System.Windows.Forms.ComboBox();
            this.BarScaleComboBox = new System.Windows.Forms.ComboBox();
            this.EquityCheckBox = new System.Windows.Forms.CheckBox();
            this.EtfCheckBox = new System.Windows.Forms.CheckBox();
            this.ContractCheckBox = new System.Windows.Forms.CheckBox();
            this.SearchSymbolsList = new System.Windows.Forms.ListBox();
            this.SelectedSymbolsList = new System.Windows.Forms.ListBox();
            this.RemoveAllSymbolsButton = new System.Windows.Forms.Button();
            this.RemoveSelectedSymbolsButton = new System.Windows.Forms.Button();
            this.AddSelectedSymbolsButton = new System.Windows.Forms.Button();
            this.AddAllSymbolsButton = new System.Windows.Forms.Button();
            this.SearchGroup = new System.Windows.Forms.GroupBox();
            this.MinuteBarComboBox = new System.Windows.Forms.ComboBox();
            this.SelectedGroup = new System.Windows.Forms.GroupBox();
            this.MarketNamesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.SearchSymbolsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.SelectedSymbolsBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.SearchGroup.SuspendLayout();
            this.SelectedGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MarketNamesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SearchSymbolsBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedSymbolsBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // MarketLabel
            // 
            this.MarketLabel.Location = new System.Drawing.Point(8, 22);
            this.MarketLabel.Name = "MarketLabel";
            this.MarketLabel.Size = new System.Drawing.Size(43, 13);
            this.MarketLabel.TabIndex = 0;
            this.MarketLabel.Text = "Market";
            // 
            // BarLabel
            // 
            this.BarLabel.Location = new System.Drawing.Point(309, 22);
            this.BarLabel.Name = "BarLabel";
            this.BarLabel.Size = new System.Drawing.Size(48, 13);
            this.BarLabel.TabIndex = 1;
            this.BarLabel.Text = "Bar Scale";
            // 
            // MarketComboBox
            // 
            this.MarketComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MarketComboBox.Location = new System.Drawing.Point(57, 19);
            this.MarketComboBox.Name = "MarketComboBox";
            this.MarketComboBox.Size = new System.Drawing.Size(246, 21);
            this.MarketComboBox.TabIndex = 0;
            this.MarketComboBox.SelectedIndexChanged += new System.EventHandler(this.MarketComboBox_SelectedIndexChanged);
            // 
            // BarScaleComboBox
            // 
            this.BarScaleComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.BarScaleComboBox.Location = new System.Drawing.Point(363, 19);
            this.BarScaleComboBox.Name = "BarScaleComboBox";
            this.BarScaleComboBox.Size = new System.Drawing.Size(105, 21);
            this.BarScaleComboBox.TabIndex = 1;
            this.BarScaleComboBox.SelectedValueChanged += new System.EventHandler(this.BarScaleComboBox_SelectedValueChanged);
            // 
            // EquityCheckBox
            // 
            this.EquityCheckBox.Checked = true;
            this.EquityCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.EquityCheckBox.Location = new System.Drawing.Point(11, 48);
            this.EquityCheckBox.Name = "EquityCheckBox";
            this.EquityCheckBox.Size = new System.Drawing.Size(111, 20);
            this.EquityCheckBox.TabIndex = 2;
            this.EquityCheckBox.Text = "Equities";
            this.EquityCheckBox.CheckedChanged += new System.EventHandler(this.EquityCheckBox_CheckedChanged);
            // 
            // EtfCheckBox
            // 
            this.EtfCheckBox.Checked = true;
            this.EtfCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.EtfCheckBox.Location = new System.Drawing.Point(128, 48);
            this.EtfCheckBox.Name = "EtfCheckBox";
            this.EtfCheckBox.Size = new System.Drawing.Size(119, 20);
            this.EtfCheckBox.TabIndex = 3;
            this.EtfCheckBox.Text = "ETFs";
            this.EtfCheckBox.CheckedChanged += new System.EventHandler(this.EtfCheckBox_CheckedChanged);
            // 
            // ContractCheckBox
            // 
            this.ContractCheckBox.Checked = true;
            this.ContractCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.ContractCheckBox.Location = new System.Drawing.Point(248, 48);
            this.ContractCheckBox.Name = "ContractCheckBox";
            this.ContractCheckBox.Size = new System.Drawing.Size(134, 20);
            this.ContractCheckBox.TabIndex = 4;
            this.ContractCheckBox.Text = "Futures Contracts";
            this.ContractCheckBox.CheckedChanged += new System.EventHandler(this.ContractCheckBox_CheckedChanged);
            // 
            // SearchSymbolsList
            // 
            this.SearchSymbolsList.HorizontalScrollbar = true;
            this.SearchSymbolsList.Location = new System.Drawing.Point(10, 16);
            this.SearchSymbolsList.Name = "SearchSymbolsList";
            this.SearchSymbolsList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.SearchSymbolsList.Size = new System.Drawing.Size(230, 251);
            this.SearchSymbolsList.TabIndex = 5;
            // 
            // SelectedSymbolsList
            // 
            this.SelectedSymbolsList.HorizontalScrollbar = true;
            this.SelectedSymbolsList.Location = new System.Drawing.Point(303, 16);
            this.SelectedSymbolsList.Name = "SelectedSymbolsList";
            this.SelectedSymbolsList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.SelectedSymbolsList.Size = new System.Drawing.Size(230, 251);
            this.SelectedSymbolsList.TabIndex = 10;
            // 
            // RemoveAllSymbolsButton
            // 
            this.RemoveAllSymbolsButton.Location = new System.Drawing.Point(247, 48);
            this.RemoveAllSymbolsButton.Name = "RemoveAllSymbolsButton";
            this.RemoveAllSymbolsButton.Size = new System.Drawing.Size(49, 37);
            this.RemoveAllSymbolsButton.TabIndex = 6;
            this.RemoveAllSymbolsButton.Text = "<<";
            this.RemoveAllSymbolsButton.Click += new System.EventHandler(this.RemoveAllSymbolsButton_Click);
            // 
            // RemoveSelectedSymbolsButton
            // 
            this.RemoveSelectedSymbolsButton.Location = new System.Drawing.Point(247, 91);
            this.RemoveSelectedSymbolsButton.Name = "RemoveSelectedSymbolsButton";
            this.RemoveSelectedSymbolsButton.Size = new System.Drawing.Size(49, 37);
            this.RemoveSelectedSymbolsButton.TabIndex = 7;
            this.RemoveSelectedSymbolsButton.Text = "<";
            this.RemoveSelectedSymbolsButton.Click += new System.EventHandler(this.RemoveSelectedSymbolsButton_Click);
            // 
            // AddSelectedSymbolsButton
            // 
            this.AddSelectedSymbolsButton.Location = new System.Drawing.Point(247, 158);
            this.AddSelectedSymbolsButton.Name = "AddSelectedSymbolsButton";
            this.AddSelectedSymbolsButton.Size = new System.Drawing.Size(49, 37);
            this.AddSelectedSymbolsButton.TabIndex = 8;
            this.AddSelectedSymbolsButton.Text = ">";
            this.AddSelectedSymbolsButton.Click += new System.EventHandler(this.AddSelectedSymbolsButton_Click);
            // 
            // AddAllSymbolsButton
            // 
            this.AddAllSymbolsButton.Location = new System.Drawing.Point(247, 201);
            this.AddAllSymbolsButton.Name = "AddAllSymbolsButton";
            this.AddAllSymbolsButton.Size = new System.Drawing.Size(49, 37);
            this.AddAllSymbolsButton.TabIndex = 9;
            this.AddAllSymbolsButton.Text = ">>";
            this.AddAllSymbolsButton.Click += new System.EventHandler(this.AddAllSymbolsButton_Click);
            // 
            // SearchGroup
            // 
            this.SearchGroup.Controls.Add(this.MinuteBarComboBox);
            this.SearchGroup.Controls.Add(this.EquityCheckBox);
            this.SearchGroup.Controls.Add(this.MarketLabel);
            this.SearchGroup.Controls.Add(this.BarLabel);
            this.SearchGroup.Controls.Add(this.EtfCheckBox);
            this.SearchGroup.Controls.Add(this.MarketComboBox);
            this.SearchGroup.Controls.Add(this.ContractCheckBox);
            this.SearchGroup.Controls.Add(this.BarScaleComboBox);
            this.SearchGroup.Location = new System.Drawing.Point(3, 3);
            this.SearchGroup.Name = "SearchGroup";
            this.SearchGroup.Size = new System.Drawing.Size(544, 75);
            this.SearchGroup.TabIndex = 11;
            this.SearchGroup.TabStop = false;
            this.SearchGroup.Text = "Filter";
            // 
            // MinuteBarComboBox
            // 
            this.MinuteBarComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.MinuteBarComboBox.Location = new System.Drawing.Point(474, 19);
            this.MinuteBarComboBox.Name = "MinuteBarComboBox";
            this.MinuteBarComboBox.Size = new System.Drawing.Size(58, 21);
            this.MinuteBarComboBox.TabIndex = 5;
            // 
            // SelectedGroup
            // 
            this.SelectedGroup.Controls.Add(this.SearchSymbolsList);
            this.SelectedGroup.Controls.Add(this.RemoveAllSymbolsButton);
            this.SelectedGroup.Controls.Add(this.SelectedSymbolsList);
            this.SelectedGroup.Controls.Add(this.AddAllSymbolsButton);
            this.SelectedGroup.Controls.Add(this.AddSelectedSymbolsButton);
            this.SelectedGroup.Controls.Add(this.RemoveSelectedSymbolsButton);
            this.SelectedGroup.Location = new System.Drawing.Point(4, 84);
            this.SelectedGroup.Name = "SelectedGroup";
            this.SelectedGroup.Size = new System.Drawing.Size(543, 273);
            this.SelectedGroup.TabIndex = 12;
            this.SelectedGroup.TabStop = false;
            this.SelectedGroup.Text = "Symbols";
            // 
            // WizardPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.SearchGroup);
            this.Controls.Add(this.SelectedGroup);
            this.Name = "WizardPage";
            this.Size = new System.Drawing.Size(550, 363);
            this.SearchGroup.ResumeLayout(false);
            this.SelectedGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MarketNamesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SearchSymbolsBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.SelectedSymbolsBindingSource)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Moves the highlighted symbols from the search list into the selection.
        /// </summary>
        private void AddSelectedSymbolsButton_Click(object sender, EventArgs e)
        {
            foreach (object item in SearchSymbolsList.SelectedItems)
            {
                selectedSymbols.Add((ISymbolName)item);
                searchSymbols.Remove((ISymbolName)item);
            }

            // List<T> raises no change notifications, so each binding source is reset to make its
            // list box reread the list.
            SearchSymbolsBindingSource.ResetBindings(false);

            SelectedSymbolsBindingSource.ResetBindings(false);
        }

        private void AddAllSymbolsButton_Click(object sender, EventArgs e)
        {
            // No duplicate check is needed, because searchSymbols never holds an entry that is
            // already selected.
            selectedSymbols.AddRange(searchSymbols);

            searchSymbols.Clear();

            SearchSymbolsBindingSource.ResetBindings(false);

            SelectedSymbolsBindingSource.ResetBindings(false);
        }

        private void RemoveSelectedSymbolsButton_Click(object sender, EventArgs e)
        {
            // A symbol returns to the search list only if it belongs to the market now chosen.
            // Symbols from other markets are simply dropped from the selection, and Search brings
            // them back when their market is chosen again.
            foreach (object item in SelectedSymbolsList.SelectedItems)
            {
                ISymbolName symbol = (ISymbolName)item;
                IMarketName market = (IMarketName)MarketComboBox.SelectedItem;

                if (symbol.MarketCode == market.MarketCode)
                {
                    // Contains compares through ISymbolName's IEquatable equality, so an equal
                    // symbol is not listed twice.
                    if (!searchSymbols.Contains(symbol))
                        searchSymbols.Add(symbol);
                }

                selectedSymbols.Remove(symbol);
            }

            // Appended symbols land at the end of the list, so the list is sorted again. For
            // example, returning "a" to a list of "b", "c" gives "a", "b", "c".
            searchSymbols.Sort(delegate(ISymbolName source, ISymbolName destination)
            {
                return source.FullSymbolName.CompareTo(destination.FullSymbolName);
            });

            SearchSymbolsBindingSource.ResetBindings(false);

            SelectedSymbolsBindingSource.ResetBindings(false);
        }

        private void RemoveAllSymbolsButton_Click(object sender, EventArgs e)
        {
            // This adds without a Contains check, because current-market symbols in the selection
            // are never in searchSymbols at the same time.
            foreach (ISymbolName symbol in selectedSymbols)
            {
                IMarketName market = (IMarketName)MarketComboBox.SelectedItem;

                if (symbol.MarketCode == market.MarketCode)
                    searchSymbols.Add(symbol);
            }

            selectedSymbols.Clear();

            searchSymbols.Sort(delegate(ISymbolName source, ISymbolName destination)
            {
                return source.FullSymbolName.CompareTo(destination.FullSymbolName);
            });

            SearchSymbolsBindingSource.ResetBindings(false);

            SelectedSymbolsBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Changing the market replaces the search list with that market's unselected symbols.
        /// </summary>
        private void MarketComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.Search();

            SearchSymbolsBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Only the equity flag changes which markets are listed, so the market list is refetched
        /// before the symbols are searched again.
        /// </summary>
        private void EquityCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            marketNames.Clear();

            marketNames.AddRange(AlfaDirectGateway.GetInstance().Markets(EquityCheckBox.Checked));

            MarketNamesBindingSource.ResetBindings(false);

            this.Search();

            SearchSymbolsBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// The ETF flag is one of the filters passed to Symbols in Search.
        /// </summary>
        private void EtfCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Search();

            SearchSymbolsBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// The futures flag is the other filter passed to Symbols in Search.
        /// </summary>
        private void ContractCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Search();

            SearchSymbolsBindingSource.ResetBindings(false);
        }

        private void BarScaleComboBox_SelectedValueChanged(object sender, EventArgs e)
        {
            // Index 0 is the minute scale, the only one that uses the minute interval.
            if (BarScaleComboBox.SelectedIndex == 0)
                MinuteBarComboBox.Enabled = true;
            else
                MinuteBarComboBox.Enabled = false;
        }

        /// <summary>
        /// Asks the gateway for the current market's symbols, filtered by the ETF and futures
        /// flags, and keeps only those not already selected. The result is sorted by FullSymbolName
        /// using culture-aware string comparison. Callers reset the search binding afterwards.
        /// </summary>
        private void Search()
        {
            List<ISymbolName> symbolNames = new List<ISymbolName>();

            IMarketName marketName = (IMarketName)MarketComboBox.SelectedItem;

            symbolNames.AddRange(AlfaDirectGateway.GetInstance().Symbols(marketName.MarketCode, EtfCheckBox.Checked, ContractCheckBox.Checked));

            // Clearing and refilling the same list instance keeps SearchSymbolsBindingSource
            // pointed at it.
            searchSymbols.Clear();

            foreach (ISymbolName symbol in symbolNames)
            {
                if (!selectedSymbols.Contains(symbol))
                    searchSymbols.Add(symbol);
            }

            searchSymbols.Sort(delegate(ISymbolName source, ISymbolName destination)
            {
                return source.FullSymbolName.CompareTo(destination.FullSymbolName);
            });
        }

        /// <summary>
        /// Turns the combo index into a scale, following the order of barScales. For example,
        /// choosing index 0 with 15 in the minute box gives BarDataScale(Minute, 15). Indexes 1 to
        /// 4 use an interval of 0.
        /// </summary>
        private BarDataScale GetBarDataScale()
        {
            BarDataScale barDataScale;

            switch (BarScaleComboBox.SelectedIndex)
            {
                case 0:
                    barDataScale = new BarDataScale(BarScale.Minute, (int)MinuteBarComboBox.SelectedItem);
                    break;
                case 1:
                    barDataScale = new BarDataScale(BarScale.Daily, 0);
                    break;
                case 2:
                    barDataScale = new BarDataScale(BarScale.Weekly, 0);
                    break;
                case 3:
                    barDataScale = new BarDataScale(BarScale.Monthly, 0);
                    break;
                case 4:
                    barDataScale = new BarDataScale(BarScale.Yearly, 0);
                    break;
                // This covers an index of -1, when no scale is selected, and gives a
                // default-constructed scale.
                default:
                    barDataScale = new BarDataScale();
                    break;
            }

            return barDataScale;
        }

        /// <summary>
        /// Combines the chosen scale with the FullSymbolMarketName of every selected symbol,
        /// keeping the order of the selection.
        /// </summary>
        public DSSymbols GetDSSymbols()
        {
            BarDataScale barDataScale = GetBarDataScale();

            List<string> symbolMarketNames = new List<string>();

            foreach (ISymbolName symbol in selectedSymbols)
                symbolMarketNames.Add(symbol.FullSymbolMarketName);

            return new DSSymbols(barDataScale, symbolMarketNames);
        }
    }
}
