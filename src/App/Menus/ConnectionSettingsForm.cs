/*
 * Shows a dialog for editing server, database, login, language and a two-state switch, with two
 * storage modes chosen by GlobalSettings.IsInitialized. When it is set, values come from and go
 * back to two INI files under GlobalSettings.Theme. When it is not set, they come from and go back
 * to rows of the DataTable passed to the constructor. Load fills the controls and then clears the
 * dirty flag. The change handlers set that flag, saveButton_Click checks the required fields and
 * writes the values back, and FormClosing asks for confirmation when there are unsaved changes.
 * The INI fields are created in Load and used by save, so Load must run first.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using DevComponents.DotNetBar.Validator;
using TorlevikApi;
using TorlevikIni;
using TorlevikUi;
using TorlevikUi.BoutonsPro;
using TorlevikUi._BaseClasses;
using mFonction = TorlevikApi.Api;

#endregion

namespace App.Menus
{
    internal class ConnectionSettingsForm : TransparentBackdropForm
    {
        /// <summary>
        /// The caller's table, held by reference. In table mode, Load reads rows 0, 1, 2, 4 and 5
        /// and save changes them in place, so the table needs at least six rows.
        /// </summary>
        DataTable settingsTable;

        /// <summary>
        /// Set by Field_Changed and checked in FormClosing.
        /// </summary>
        bool isDirty;

        /// <summary>
        /// Stays null unless GlobalSettings.IsInitialized was true during Load.
        /// </summary>
        IniFile userIniFile;

        IniFile parametersIniFile;

        /// <summary>
        /// Set just before a successful save closes the form, so FormClosing skips its prompt.
        /// </summary>
        bool isSaved;

        IContainer components;

        TorlevikLabelX serverLabel;

        TorlevikLabelX databaseLabel;

        TorlevikLabelX loginLabel;

        TorlevikLabelX languageLabel;

        TorlevikLabelX integratedSecurityLabel;

        /// <summary>
        /// Marks an empty required field red. Field_Leave clears the mark when focus leaves the
        /// field.
        /// </summary>
        Highlighter highlighter;

        internal TextBoxX serverTextBox;

        internal TextBoxX databaseTextBox;

        internal TextBoxX loginTextBox;

        internal ComboBoxEx languageComboBox;

        internal SwitchButton integratedSecuritySwitch;

        BleuPro buttonPanel;

        ButtonXPro saveButton;

        ButtonXPro cancelButton;



        public ConnectionSettingsForm(DataTable settings)
        {
            settingsTable = settings;

            InitializeComponent();

            Text = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(17825), StringTable.Lookup(37830), StringTable.Lookup(17825));

            // The caption line is drawn only when the data source name matches one of two lookup
            // strings.
            if (GlobalSettings.DataSourceName == StringTable.Lookup(20587) ||
                GlobalSettings.DataSourceName == StringTable.Lookup(20598))
            {
                DrawLineBelowCaption = true;
            }
        }


        void ConnectionSettingsForm_Load(object sender, EventArgs e)
        {
            if (GlobalSettings.IsInitialized)
            {
                userIniFile =
                    new IniFile(GlobalSettings.Theme + StringTable.Lookup(19365));

                // The key is the text before the first '=' of a lookup string, trimmed. For
                // example, "K = V" gives "K". Save derives the key the same way, so reading and
                // writing use the same entry.
                serverTextBox.Text =
                    userIniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(120459).Split('=')[0].Trim()).Trim();
                // In INI mode the database field is fixed. Save neither checks it nor writes it.
                databaseTextBox.Enabled = false;
                databaseTextBox.Text = StringTable.Lookup(189146);

                string sqlServer;
                string extra;

                sqlServer = TorlevikSqlConnection.GetDynamicSqlServer(TorlevikSqlConnection.DynamicSqlServerContext.UserServer,
                    GlobalSettings.Theme, out extra);

                // The login box is filled only when a server name is found. Otherwise it stays
                // empty, and save will reject it until the user types a value.
                if (sqlServer != null)
                {
                    loginTextBox.Text = sqlServer;
                }
            }
            else
            {
                serverTextBox.Text = settingsTable.Rows[0][StringTable.Lookup(189181)].ToString();
                databaseTextBox.Text = settingsTable.Rows[1][StringTable.Lookup(189181)].ToString();
                loginTextBox.Text = settingsTable.Rows[2][StringTable.Lookup(189181)].ToString();
            }

            var items = new List<TorlevikComboItem>();
            // Each ApiLangues member becomes one item, with its name used as both display text and
            // value.
            foreach (ApiLangues language in Enum.GetValues(typeof (ApiLangues)))
            {
                string text = language.ToString();

                items.Add(new TorlevikComboItem(text, text));
            }

            if (GlobalSettings.IsInitialized)
            {
                parametersIniFile =
                    new IniFile(GlobalSettings.Theme + StringTable.Lookup(18206));
            }

            // DisplayMember and ValueMember are set before DataSource, so the binding uses these
            // members from the start.
            languageComboBox.DisplayMember = StringTable.Lookup(63547);
            languageComboBox.ValueMember = StringTable.Lookup(189192);
            languageComboBox.DataSource = items;

            if (GlobalSettings.IsInitialized)
            {
                languageComboBox.SelectedValue =
                    parametersIniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(18254)).Trim();
            }
            else
            {
                languageComboBox.SelectedValue = settingsTable.Rows[4][StringTable.Lookup(189181)].ToString();
            }

            integratedSecuritySwitch.OnText = mFonction.Iif_langue(GlobalSettings.PrimaryText, 2);
            integratedSecuritySwitch.OffText = mFonction.Iif_langue(GlobalSettings.PrimaryText, 3);

            // Replaces the 66x22 size set in InitializeComponent.
            integratedSecuritySwitch.Size = new Size(66, 20);

            if (GlobalSettings.IsInitialized)
            {
                string switchValue = parametersIniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(18565)).Trim().ToUpper();

                // The switch is on if the upper-cased stored value equals either lookup 18558 or
                // the upper-cased OnText label. Any other value, including empty, leaves it off.
                integratedSecuritySwitch.Value = switchValue == StringTable.Lookup(18558) ||
                                                 switchValue == mFonction.Iif_langue(GlobalSettings.PrimaryText, 2).ToUpper();
            }
            else
            {
                // If column 20582 of row 5 does not match, the switch is disabled and left off.
                // Save then leaves row 5 unchanged.
                if (settingsTable.Rows[5][StringTable.Lookup(20582)].ToString() != StringTable.Lookup(189197))
                {
                    integratedSecuritySwitch.Enabled = false;
                }
                else
                {
                    integratedSecuritySwitch.Value = settingsTable.Rows[5][StringTable.Lookup(189181)].ToString().ToUpper() == StringTable.Lookup(18558) ||
                                                     settingsTable.Rows[5][StringTable.Lookup(189181)].ToString().ToUpper() == mFonction.Iif_langue(GlobalSettings.PrimaryText, 2).ToUpper();
                }
            }

            // Filling the controls above fires TextChanged, SelectedValueChanged and ValueChanged,
            // which set isDirty. Resetting it here means only edits by the user count.
            isDirty = false;
        }


        void saveButton_Click(object sender, EventArgs e)
        {
            // The fields are checked in order: server, then database (table mode only), then
            // login. The first field that is empty or only whitespace turns red and gets focus,
            // and the method returns without saving or closing.
            if (serverTextBox.Text.Trim() == "")
            {
                highlighter.SetHighlightColor(serverTextBox, eHighlightColor.Red);
                serverTextBox.Focus();
                return;
            }

            if (!GlobalSettings.IsInitialized)
            {
                if (databaseTextBox.Text.Trim() == "")
                {
                    highlighter.SetHighlightColor(databaseTextBox,
                        eHighlightColor.Red);
                    databaseTextBox.Focus();
                    return;
                }
            }

            if (loginTextBox.Text.Trim() == "")
            {
                highlighter.SetHighlightColor(loginTextBox, eHighlightColor.Red);
                loginTextBox.Focus();
                return;
            }

            if (!GlobalSettings.IsInitialized)
            {
                // Table mode stores the text untrimmed. INI mode below trims it and prefixes
                // lookup 18317.
                settingsTable.Rows[0][StringTable.Lookup(189181)] = serverTextBox.Text;
                settingsTable.Rows[1][StringTable.Lookup(189181)] = databaseTextBox.Text;
                settingsTable.Rows[2][StringTable.Lookup(189181)] = loginTextBox.Text;
                // A null selection is stored as lookup 299.
                settingsTable.Rows[4][StringTable.Lookup(189181)] = languageComboBox.SelectedValue == null
                    ? (object) StringTable.Lookup(299)
                    : languageComboBox.SelectedValue;

                if (integratedSecuritySwitch.Enabled)
                {
                    settingsTable.Rows[5][StringTable.Lookup(189181)] = integratedSecuritySwitch.Value
                        ? StringTable.Lookup(18558)
                        : StringTable.Lookup(18551);
                }
            }
            else
            {
                // Server and login go to the user INI file. Language and the switch go to the
                // parameters INI file, all under the same section.
                userIniFile.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(120459).Split('=')[0].Trim(), StringTable.Lookup(18317) + serverTextBox.Text.Trim());
                userIniFile.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(189216), StringTable.Lookup(18317) + loginTextBox.Text.Trim());
                
                parametersIniFile.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(18254), StringTable.Lookup(18317) + (languageComboBox.SelectedValue == null ? StringTable.Lookup(299) : languageComboBox.SelectedValue.ToString()));
                parametersIniFile.IniWriteValue(StringTable.Lookup(18237), StringTable.Lookup(18565), StringTable.Lookup(18317) + (integratedSecuritySwitch.Value ? StringTable.Lookup(18558) : StringTable.Lookup(18551)));
            }

            // isSaved must be set before Close, or FormClosing would prompt even after a save.
            isSaved = true;

            DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Closing this way still goes through FormClosing, so unsaved edits trigger the prompt.
        /// </summary>
        void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Answering No sets e.Cancel, which keeps the form open. This covers both the cancel
        /// button and closing the window.
        /// </summary>
        void ConnectionSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isDirty)
            {
                if (!isSaved)
                {
                    if (!Dialogs.AnswerYesNo(mFonction.Iif_langue(GlobalSettings.PrimaryText, 8), "",
                        GlobalSettings.PrimaryText))
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        void Field_Changed(object sender, EventArgs e)
        {
            isDirty = true;
        }

        void Field_Leave(object sender, EventArgs e)
        {
            // Clears only the highlight of the control losing focus.
            highlighter.SetHighlightColor((Control) sender, eHighlightColor.None);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Wires each input's change event to Field_Changed and each text box's Leave event to
        /// Field_Leave, which the dirty tracking and highlight clearing depend on.
        /// </summary>
        void InitializeComponent()
        {
            serverLabel = new TorlevikLabelX();
            serverTextBox = new TextBoxX();
            databaseLabel = new TorlevikLabelX();
            databaseTextBox = new TextBoxX();
            loginTextBox = new TextBoxX();
            loginLabel = new TorlevikLabelX();
            languageLabel = new TorlevikLabelX();
            languageComboBox = new ComboBoxEx();
            integratedSecurityLabel = new TorlevikLabelX();
            integratedSecuritySwitch = new SwitchButton();
            highlighter = new Highlighter();
            buttonPanel = new BleuPro();
            saveButton = new ButtonXPro();
            cancelButton = new ButtonXPro();
            buttonPanel.SuspendLayout();
            SuspendLayout();

            serverLabel.BackgroundStyle.Class = "";
            serverLabel.BackgroundStyle.CornerType = eCornerType.Square;
            serverLabel.Location = new Point(26, 12);
            serverLabel.Name = StringTable.Lookup(90516);
            serverLabel.Size = new Size(135, 23);
            serverLabel.TabIndex = 0;
            serverLabel.Text = StringTable.Lookup(189235);
            serverLabel.Text0 = "";
            serverLabel.TextAlignment = StringAlignment.Far;
            serverLabel.TextE = StringTable.Lookup(189270);
            serverLabel.TextN = StringTable.Lookup(189270);

            serverTextBox.Border.Class = StringTable.Lookup(84381);
            serverTextBox.Border.CornerType = eCornerType.Square;
            serverTextBox.Location = new Point(186, 15);
            serverTextBox.Name = StringTable.Lookup(189291);
            serverTextBox.Size = new Size(185, 20);
            serverTextBox.TabIndex = 1;
            serverTextBox.TextChanged += Field_Changed;
            serverTextBox.Leave += Field_Leave;

            databaseLabel.BackgroundStyle.Class = "";
            databaseLabel.BackgroundStyle.CornerType = eCornerType.Square;
            databaseLabel.Location = new Point(26, 52);
            databaseLabel.Name = StringTable.Lookup(90556);
            databaseLabel.Size = new Size(135, 23);
            databaseLabel.TabIndex = 2;
            databaseLabel.Text = StringTable.Lookup(189316);
            databaseLabel.Text0 = "";
            databaseLabel.TextAlignment = StringAlignment.Far;
            databaseLabel.TextE = StringTable.Lookup(189316);
            databaseLabel.TextN = StringTable.Lookup(189316);

            databaseTextBox.Border.Class = StringTable.Lookup(84381);
            databaseTextBox.Border.CornerType = eCornerType.Square;
            databaseTextBox.Location = new Point(186, 55);
            databaseTextBox.Name = StringTable.Lookup(189329);
            databaseTextBox.Size = new Size(185, 20);
            databaseTextBox.TabIndex = 3;
            databaseTextBox.TextChanged += Field_Changed;
            databaseTextBox.Leave += Field_Leave;

            loginTextBox.Border.Class = StringTable.Lookup(84381);
            loginTextBox.Border.CornerType = eCornerType.Square;
            loginTextBox.Location = new Point(186, 94);
            loginTextBox.Name = StringTable.Lookup(189352);
            loginTextBox.Size = new Size(185, 20);
            loginTextBox.TabIndex = 5;
            loginTextBox.TextChanged += Field_Changed;
            loginTextBox.Leave += Field_Leave;

            loginLabel.BackgroundStyle.Class = "";
            loginLabel.BackgroundStyle.CornerType = eCornerType.Square;
            loginLabel.Location = new Point(26, 91);
            loginLabel.Name = StringTable.Lookup(189373);
            loginLabel.Size = new Size(135, 23);
            loginLabel.TabIndex = 4;
            loginLabel.Text = StringTable.Lookup(189404);
            loginLabel.Text0 = "";
            loginLabel.TextAlignment = StringAlignment.Far;
            loginLabel.TextE = StringTable.Lookup(189431);
            loginLabel.TextN = StringTable.Lookup(189431);

            languageLabel.BackgroundStyle.Class = "";
            languageLabel.BackgroundStyle.CornerType = eCornerType.Square;
            languageLabel.Location = new Point(78, 131);
            languageLabel.Name = StringTable.Lookup(90321);
            languageLabel.Size = new Size(83, 23);
            languageLabel.TabIndex = 6;
            languageLabel.Text = StringTable.Lookup(189456);
            languageLabel.Text0 = "";
            languageLabel.TextAlignment = StringAlignment.Far;
            languageLabel.TextE = StringTable.Lookup(189473);
            languageLabel.TextN = StringTable.Lookup(189494);

            languageComboBox.DisplayMember = StringTable.Lookup(189507);
            languageComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            languageComboBox.FormattingEnabled = true;
            languageComboBox.ItemHeight = 14;
            languageComboBox.Location = new Point(186, 134);
            languageComboBox.Name = StringTable.Lookup(189516);
            languageComboBox.Size = new Size(39, 20);
            languageComboBox.Style = eDotNetBarStyle.Metro;
            languageComboBox.TabIndex = 7;
            languageComboBox.SelectedValueChanged += Field_Changed;

            integratedSecurityLabel.BackgroundStyle.Class = "";
            integratedSecurityLabel.BackgroundStyle.CornerType = eCornerType.Square;
            integratedSecurityLabel.Location = new Point(12, 169);
            integratedSecurityLabel.Name = StringTable.Lookup(90449);
            integratedSecurityLabel.Size = new Size(149, 23);
            integratedSecurityLabel.TabIndex = 8;
            integratedSecurityLabel.Text = StringTable.Lookup(189545);
            integratedSecurityLabel.Text0 = "";
            integratedSecurityLabel.TextAlignment = StringAlignment.Far;
            integratedSecurityLabel.TextE = StringTable.Lookup(189592);
            integratedSecurityLabel.TextN = StringTable.Lookup(189637);

            integratedSecuritySwitch.BackgroundStyle.Class = "";
            integratedSecuritySwitch.BackgroundStyle.CornerType = eCornerType.Square;
            integratedSecuritySwitch.Location = new Point(186, 170);
            integratedSecuritySwitch.Name = StringTable.Lookup(189686);
            integratedSecuritySwitch.Size = new Size(66, 22);
            integratedSecuritySwitch.Style = eDotNetBarStyle.Metro;
            integratedSecuritySwitch.TabIndex = 9;
            integratedSecuritySwitch.ValueChanged += Field_Changed;

            highlighter.ContainerControl = this;

            buttonPanel.Controls.Add(saveButton);
            buttonPanel.Controls.Add(cancelButton);
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Location = new Point(0, 250);
            buttonPanel.Name = StringTable.Lookup(189711);
            buttonPanel.PrefUserName = null;
            buttonPanel.Size = new Size(383, 58);
            buttonPanel.TabIndex = 10;

            saveButton.AccessibleRole = AccessibleRole.PushButton;
            saveButton.Font = new Font(StringTable.Lookup(189728), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
            saveButton.Image = ImageResources.saveclose32;
            saveButton.Location = new Point(217, 5);
            saveButton.Name = StringTable.Lookup(189769);
            saveButton.Size = new Size(120, 48);
            saveButton.SubItemsExpandWidth = 16;
            saveButton.TabIndex = 1;
            saveButton.Text = StringTable.Lookup(4196);
            saveButton.TextE = StringTable.Lookup(189798);
            saveButton.TextN = StringTable.Lookup(189807);
            saveButton.Click += saveButton_Click;

            cancelButton.AccessibleRole = AccessibleRole.PushButton;
            cancelButton.Font = new Font(StringTable.Lookup(189728), 8.25f, FontStyle.Regular, GraphicsUnit.Point, (byte) 0);
            cancelButton.Image = ImageResources.cancelclose32;
            cancelButton.Location = new Point(54, 5);
            cancelButton.Name = StringTable.Lookup(189822);
            cancelButton.Size = new Size(120, 48);
            cancelButton.SubItemsExpandWidth = 16;
            cancelButton.TabIndex = 0;
            cancelButton.Text = StringTable.Lookup(84346);
            cancelButton.TextE = StringTable.Lookup(189855);
            cancelButton.TextN = StringTable.Lookup(189868);
            cancelButton.Click += cancelButton_Click;

            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(383, 308);
            Controls.Add(buttonPanel);
            Controls.Add(integratedSecuritySwitch);
            Controls.Add(integratedSecurityLabel);
            Controls.Add(languageComboBox);
            Controls.Add(languageLabel);
            Controls.Add(loginTextBox);
            Controls.Add(loginLabel);
            Controls.Add(databaseTextBox);
            Controls.Add(databaseLabel);
            Controls.Add(serverTextBox);
            Controls.Add(serverLabel);
            DoubleBuffered = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringTable.Lookup(189887);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringTable.Lookup(17825);
            FormClosing += ConnectionSettingsForm_FormClosing;
            Load += ConnectionSettingsForm_Load;
            buttonPanel.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
