/*
 * Tests the rules of the symbol wizard page and the settings panel by driving their private
 * controls the way a user would, through Wizard's reflection helpers. The wizard page is shown in
 * a form first so its lists have bindings. Its instrument-type checkboxes filter the search list,
 * and the page switches market when the current one has nothing left to show. The add and remove
 * buttons move symbols between the search and selected lists.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MileVio.ADStaticData;
using WealthLab;
using Xunit;

namespace ADStaticData.Tests
{
    /// <summary>The rules of the wizard page and the settings panel.</summary>
    public class PageRuleTests
    {
        /// <summary>
        /// GetItemText gives the text each item shows, so the asserts compare what a user sees
        /// rather than the bound objects.
        /// </summary>
        static string[] Shown(ListBox list)
        {
            return list.Items.Cast<object>().Select(list.GetItemText).ToArray();
        }

        [Fact]
        public void WizardPage_FiltersAndMovesSymbolsBetweenItsLists()
        {
            var provider = Host.Start(false);
            var page = (WizardPage)provider.WizardFirstPage();
            using (Wizard.Show(page))
            {
                ListBox search = Wizard.Control<ListBox>(page, "SearchSymbolsList");
                ListBox selected = Wizard.Control<ListBox>(page, "SelectedSymbolsList");
                // MICEX instruments are listed sorted, each as code and name.
                Assert.Equal(new[] { "FXRL (FinEx Russia)", "GAZP (Gazprom)", "SBER (Sberbank)" }, Shown(search));

                // Unchecking ETF hides FXRL, so Add All moves only GAZP and SBER. Selected items
                // show as MARKET|CODE.
                Wizard.Control<CheckBox>(page, "EtfCheckBox").Checked = false;
                Wizard.Control<Button>(page, "AddAllSymbolsButton").PerformClick();
                Assert.Empty(Shown(search));
                Assert.Equal(new[] { "MICEX|GAZP", "MICEX|SBER" }, Shown(selected));

                selected.ClearSelected();
                // Index 1 of the selected list is SBER, which returns to the search list on
                // removal.
                selected.SetSelected(1, true);
                Wizard.Control<Button>(page, "RemoveSelectedSymbolsButton").PerformClick();
                Assert.Equal(new[] { "SBER (Sberbank)" }, Shown(search));
                Assert.Equal(new[] { "MICEX|GAZP" }, Shown(selected));

                Wizard.Control<CheckBox>(page, "EquityCheckBox").Checked = false;
                // With both MICEX instrument types hidden, the page switches the market box to
                // FORTS, the market that still has instruments to list.
                Assert.Equal("Futures (FORTS)", Wizard.Control<ComboBox>(page, "MarketComboBox").Text);
                Assert.Equal(new[] { "RIZ6 (RTS Index)" }, Shown(search));
                Wizard.Control<CheckBox>(page, "ContractCheckBox").Checked = false;
                Assert.Empty(Shown(search));

                // GAZP returns from the selected list but is not shown, because every instrument
                // type is now unchecked.
                Wizard.Control<Button>(page, "RemoveAllSymbolsButton").PerformClick();
                Assert.Empty(Shown(selected));
                Assert.Empty(Shown(search));

                Wizard.Control<ComboBox>(page, "BarScaleComboBox").SelectedIndex = 4;
                Assert.Equal(new BarDataScale(BarScale.Yearly, 0), page.GetDSSymbols().DataScale);
                Wizard.Control<ComboBox>(page, "BarScaleComboBox").SelectedIndex = 0;
                // Index 3 of the minute box gives 15-minute bars.
                Wizard.Control<ComboBox>(page, "MinuteBarComboBox").SelectedIndex = 3;
                Assert.Equal(new BarDataScale(BarScale.Minute, 15), page.GetDSSymbols().DataScale);
            }
        }

        [Fact]
        public void SettingsPanel_RestoresTheDefaultsAndSavesTheLogin()
        {
            var provider = Host.Start(false);
            var panel = (ADDataProviderSettings)provider.ExtendedBehaviors.Single();
            Wizard.Control<DateTimePicker>(panel, "startDatePicker").Value = new DateTime(2001, 2, 3);
            Wizard.Control<TextBox>(panel, "secondValueTextBox").Text = "8";
            Wizard.Click(panel, "saveHistoryButton_Click");

            // Defaults reset the start date to 1970-01-01 and the second value to 3, replacing the
            // values just saved.
            Wizard.Click(panel, "defaultsButton_Click");
            Assert.Equal(new DateTime(1970, 1, 1), Wizard.Control<DateTimePicker>(panel, "startDatePicker").Value);
            Assert.Equal("3", Wizard.Control<TextBox>(panel, "secondValueTextBox").Text);

            Wizard.Control<TextBox>(panel, "loginTextBox").Text = "trader";
            Wizard.Control<TextBox>(panel, "passwordTextBox").Text = "secret";
            // The save-login handler writes the password to the gateway, where the test reads it
            // back.
            Wizard.Click(panel, "saveLoginButton_Click");
            Assert.Equal("secret", AlfaDirectGateway.GetInstance().GetStringSetting("", null));
        }
    }
}
