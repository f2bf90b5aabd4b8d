/*
 * Settings panel with a history group (a start date and two numbers) and a login group, all kept
 * in the gateway singleton's setting store. The constructor builds the controls, then fills each
 * one from its stored value or a fallback. The save buttons write the controls back to the store.
 * The defaults button writes the fallbacks and then reloads the controls from the store.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using WealthLab;

namespace MileVio.ADStaticData
{
    public class ADDataProviderSettings : DataBehaviorUserControl
    {
        private System.ComponentModel.IContainer components;
        private GroupBox historyGroupBox;
        private Button defaultsButton;
        private Button saveHistoryButton;
        private Label secondValueLabel;
        private Label firstValueLabel;
        private Label startDateLabel;
        private TextBox secondValueTextBox;
        private TextBox firstValueTextBox;
        private DateTimePicker startDatePicker;
        private GroupBox loginGroupBox;
        private Label loginHintLabel;
        private Button saveLoginButton;
        private Label passwordLabel;
        private Label loginLabel;
        private TextBox passwordTextBox;
        private TextBox loginTextBox;

        public ADDataProviderSettings()
        {
            InitializeComponent();
            // The stored date is text from DateTime.ToString read back with DateTime.Parse, so it
            // must parse in the current culture or this constructor throws FormatException.
            startDatePicker.Value = DateTime.Parse(AlfaDirectGateway.GetInstance().GetStringSetting("", new DateTime(1970, 1, 1).ToString()));
            // The fallbacks 10 and 3 match what defaultsButton_Click writes, so an empty store and
            // a reset show the same numbers.
            firstValueTextBox.Text = AlfaDirectGateway.GetInstance().GetDoubleSetting("", 10d).ToString();
            secondValueTextBox.Text = AlfaDirectGateway.GetInstance().GetDoubleSetting("", 3d).ToString();
            loginTextBox.Text = AlfaDirectGateway.GetInstance().GetStringSetting("", String.Empty);
            passwordTextBox.Text = AlfaDirectGateway.GetInstance().GetStringSetting("", String.Empty);
            Tag = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended while the controls are created and placed, then resumed with one
        /// PerformLayout per group box, so positions are worked out once rather than after every
        /// Add.
        /// </summary>
        private void InitializeComponent()
        {
            historyGroupBox = new GroupBox();
            defaultsButton = new Button();
            saveHistoryButton = new Button();
            secondValueLabel = new Label();
            firstValueLabel = new Label();
            startDateLabel = new Label();
            secondValueTextBox = new TextBox();
            firstValueTextBox = new TextBox();
            startDatePicker = new DateTimePicker();
            loginGroupBox = new GroupBox();
            loginHintLabel = new Label();
            saveLoginButton = new Button();
            passwordLabel = new Label();
            loginLabel = new Label();
            passwordTextBox = new TextBox();
            loginTextBox = new TextBox();
            historyGroupBox.SuspendLayout();
            loginGroupBox.SuspendLayout();
            SuspendLayout();
            //
            // historyGroupBox
            //
            historyGroupBox.Controls.Add(defaultsButton);
            historyGroupBox.Controls.Add(saveHistoryButton);
            historyGroupBox.Controls.Add(secondValueLabel);
            historyGroupBox.Controls.Add(firstValueLabel);
            historyGroupBox.Controls.Add(startDateLabel);
            historyGroupBox.Controls.Add(secondValueTextBox);
            historyGroupBox.Controls.Add(firstValueTextBox);
            historyGroupBox.Controls.Add(startDatePicker);
            historyGroupBox.Location = new Point(6, 5);
            historyGroupBox.Name = "";
            historyGroupBox.Size = new Size(337, 143);
            historyGroupBox.TabIndex = 3;
            historyGroupBox.TabStop = false;
            historyGroupBox.Text = "";
            //
            // defaultsButton
            //
            defaultsButton.Location = new Point(115, 106);
            defaultsButton.Name = "";
            defaultsButton.Size = new Size(100, 23);
            defaultsButton.TabIndex = 6;
            defaultsButton.Text = "";
            defaultsButton.UseVisualStyleBackColor = true;
            defaultsButton.Click += new EventHandler(defaultsButton_Click);
            //
            // saveHistoryButton
            //
            saveHistoryButton.Location = new Point(9, 106);
            saveHistoryButton.Name = "";
            saveHistoryButton.Size = new Size(100, 23);
            saveHistoryButton.TabIndex = 3;
            saveHistoryButton.Text = "";
            saveHistoryButton.UseVisualStyleBackColor = true;
            saveHistoryButton.Click += new EventHandler(saveHistoryButton_Click);
            //
            // secondValueLabel
            //
            secondValueLabel.AutoSize = true;
            secondValueLabel.Location = new Point(6, 75);
            secondValueLabel.Name = "";
            secondValueLabel.Size = new Size(172, 13);
            secondValueLabel.TabIndex = 5;
            secondValueLabel.Text = "";
            //
            // firstValueLabel
            //
            firstValueLabel.AutoSize = true;
            firstValueLabel.Location = new Point(6, 49);
            firstValueLabel.Name = "";
            firstValueLabel.Size = new Size(160, 13);
            firstValueLabel.TabIndex = 4;
            firstValueLabel.Text = "";
            //
            // startDateLabel
            //
            startDateLabel.AutoSize = true;
            startDateLabel.Location = new Point(6, 22);
            startDateLabel.Name = "";
            startDateLabel.Size = new Size(180, 13);
            startDateLabel.TabIndex = 3;
            startDateLabel.Text = "";
            //
            // secondValueTextBox
            //
            secondValueTextBox.Location = new Point(192, 72);
            secondValueTextBox.Name = "";
            secondValueTextBox.Size = new Size(139, 20);
            secondValueTextBox.TabIndex = 2;
            secondValueTextBox.KeyPress += new KeyPressEventHandler(secondValueTextBox_KeyPress);
            //
            // firstValueTextBox
            //
            firstValueTextBox.Location = new Point(192, 46);
            firstValueTextBox.Name = "";
            firstValueTextBox.Size = new Size(139, 20);
            firstValueTextBox.TabIndex = 1;
            firstValueTextBox.KeyPress += new KeyPressEventHandler(firstValueTextBox_KeyPress);
            //
            // startDatePicker
            //
            startDatePicker.Location = new Point(192, 20);
            startDatePicker.Name = "";
            startDatePicker.Size = new Size(139, 20);
            startDatePicker.TabIndex = 0;
            //
            // loginGroupBox
            //
            loginGroupBox.Controls.Add(loginHintLabel);
            loginGroupBox.Controls.Add(saveLoginButton);
            loginGroupBox.Controls.Add(passwordLabel);
            loginGroupBox.Controls.Add(loginLabel);
            loginGroupBox.Controls.Add(passwordTextBox);
            loginGroupBox.Controls.Add(loginTextBox);
            loginGroupBox.Location = new Point(349, 5);
            loginGroupBox.Name = "";
            loginGroupBox.Size = new Size(337, 143);
            loginGroupBox.TabIndex = 7;
            loginGroupBox.TabStop = false;
            loginGroupBox.Text = "";
            //
            // loginHintLabel
            //
            loginHintLabel.AutoSize = true;
            loginHintLabel.Enabled = false;
            loginHintLabel.Location = new Point(26, 22);
            loginHintLabel.Name = "";
            loginHintLabel.Size = new Size(292, 13);
            loginHintLabel.TabIndex = 7;
            loginHintLabel.Text = "";
            //
            // saveLoginButton
            //
            saveLoginButton.Location = new Point(118, 106);
            saveLoginButton.Name = "";
            saveLoginButton.Size = new Size(100, 23);
            saveLoginButton.TabIndex = 3;
            saveLoginButton.Text = "";
            saveLoginButton.UseVisualStyleBackColor = true;
            saveLoginButton.Click += new EventHandler(saveLoginButton_Click);
            //
            // passwordLabel
            //
            passwordLabel.AutoSize = true;
            passwordLabel.Location = new Point(64, 76);
            passwordLabel.Name = "";
            passwordLabel.Size = new Size(48, 13);
            passwordLabel.TabIndex = 5;
            passwordLabel.Text = "";
            //
            // loginLabel
            //
            loginLabel.AutoSize = true;
            loginLabel.Location = new Point(6, 49);
            loginLabel.Name = "";
            loginLabel.Size = new Size(106, 13);
            loginLabel.TabIndex = 4;
            loginLabel.Text = "";
            //
            // passwordTextBox
            //
            passwordTextBox.Location = new Point(118, 73);
            passwordTextBox.Name = "";
            passwordTextBox.PasswordChar = '*';
            passwordTextBox.Size = new Size(213, 20);
            passwordTextBox.TabIndex = 2;
            //
            // loginTextBox
            //
            loginTextBox.Location = new Point(118, 46);
            loginTextBox.Name = "";
            loginTextBox.Size = new Size(213, 20);
            loginTextBox.TabIndex = 1;
            //
            // ADDataProviderSettings
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(loginGroupBox);
            Controls.Add(historyGroupBox);
            Name = "";
            Size = new Size(693, 155);
            historyGroupBox.ResumeLayout(false);
            historyGroupBox.PerformLayout();
            loginGroupBox.ResumeLayout(false);
            loginGroupBox.PerformLayout();
            ResumeLayout(false);
        }

        private void saveHistoryButton_Click(object sender, EventArgs e)
        {
            // An empty box or input like "-" or "1-2", which the key filter still lets through, is
            // not a number: then nothing is saved.
            double firstValue, secondValue;
            // For example, "12" and "-3" parse to 12 and -3, and all three history settings are
            // then written.
            if (!double.TryParse(firstValueTextBox.Text, out firstValue) || !double.TryParse(secondValueTextBox.Text, out secondValue))
                return;
            // The date is saved as DateTime.ToString text, which the constructor and the reset
            // read back with DateTime.Parse.
            AlfaDirectGateway.GetInstance().SetSetting("", startDatePicker.Value.ToString());
            AlfaDirectGateway.GetInstance().SetSetting("", firstValue);
            AlfaDirectGateway.GetInstance().SetSetting("", secondValue);
        }

        private void defaultsButton_Click(object sender, EventArgs e)
        {
            AlfaDirectGateway.GetInstance().SetSetting("", new DateTime(1970, 1, 1).ToString());
            AlfaDirectGateway.GetInstance().SetSetting("", 10d);
            AlfaDirectGateway.GetInstance().SetSetting("", 3d);
            // Reading back through the getters, rather than assigning the constants directly,
            // makes the controls show what the store now holds.
            startDatePicker.Value = DateTime.Parse(AlfaDirectGateway.GetInstance().GetStringSetting("", new DateTime(1970, 1, 1).ToString()));
            firstValueTextBox.Text = AlfaDirectGateway.GetInstance().GetDoubleSetting("", 10d).ToString();
            secondValueTextBox.Text = AlfaDirectGateway.GetInstance().GetDoubleSetting("", 3d).ToString();
        }

        // digits, minus sign and backspace only
        private void firstValueTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled drops the character before the box sees it; '\b' is let through so
            // that backspace still deletes.
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '\b')
                e.Handled = true;
        }

        private void secondValueTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Same filter as the first box, so a change to the allowed characters must be made in
            // both handlers.
            if (!Char.IsDigit(e.KeyChar) && e.KeyChar != '-' && e.KeyChar != '\b')
                e.Handled = true;
        }

        private void saveLoginButton_Click(object sender, EventArgs e)
        {
            // Both boxes are saved as typed, so an empty box stores empty text.
            AlfaDirectGateway.GetInstance().SetSetting("", loginTextBox.Text);
            AlfaDirectGateway.GetInstance().SetSetting("", passwordTextBox.Text);
        }
    }
}
