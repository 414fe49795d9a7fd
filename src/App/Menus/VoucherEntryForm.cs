/*
 * A dialog for a single record with eight fields (code, type, description, amount, subject,
 * detail, notes, date), whose behaviour depends on the VoucherFormMode passed to the constructor.
 * In Normal and Multi mode, Load reads one row into the boxes and snapshots each value. OK then
 * validates the input, trims it and writes it back in one transaction, sets IsModified by
 * comparing against the snapshots, and closes with OK. In MJob mode nothing is loaded: OK instead
 * builds a filter fragment in FilterBuilder from the non-empty fields. Reset (Multi only) runs one
 * command against GlobalSettings.Theme and closes the dialog with No.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using TorlevikUi;
using TorlevikUi._BaseClasses;
namespace App.Menus
{
    internal class VoucherEntryForm : BaseForm2007
    {
        /// <summary>
        /// Normal loads from GlobalSettings.ServerAddress and saves through Globals.RepData. Multi
        /// loads from GlobalSettings.Theme, saves through Globals.MainDir after a licence check,
        /// and offers Reset. MJob loads nothing and only produces FilterBuilder.
        /// </summary>
        internal enum VoucherFormMode
        {
            Normal,
            Multi,
            MJob
        }
        /// <summary>
        /// Set only by OK in MJob mode; it stays null in the other modes. Callers read it after the
        /// dialog returns OK.
        /// </summary>
        internal StringBuilder FilterBuilder;
        private VoucherEntryForm.VoucherFormMode _mode;
        /// <summary>
        /// Snapshots taken in Load from the boxes right after they are filled; OK compares against
        /// them to compute IsModified. They stay null when Load found no row, but OK is disabled in
        /// that case.
        /// </summary>
        private string _originalCode;
        private string _originalType;
        private string _originalDescription;
        private string _originalAmount;
        private string _originalSubject;
        private string _originalDetail;
        private string _originalNotes;
        private string _originalDate;
        /// <summary>
        /// True after a successful Normal or Multi save if any of the eight values differs from its
        /// Load snapshot; false otherwise.
        /// </summary>
        internal bool IsModified;
        private IContainer components;
        private TorlevikLabelX codeLabel;
        private TorlevikLabelX typeLabel;
        private TorlevikLabelX descriptionLabel;
        private TorlevikLabelX amountLabel;
        private TorlevikLabelX subjectLabel;
        private TorlevikLabelX detailLabel;
        private TorlevikLabelX notesLabel;
        private TorlevikLabelX dateLabel;
        /// <summary>
        /// This public field hides Form.CancelButton, so InitializeComponent assigns
        /// base.CancelButton explicitly to make Esc trigger it.
        /// </summary>
        public ButtonX CancelButton;
        public ButtonX OkButton;
        internal TextBoxX DescriptionBox;
        internal ComboBoxEx TypeComboBox;
        internal TextBoxX AmountBox;
        internal DevComponents.DotNetBar.Controls.MaskedTextBoxAdv DateBox;
        internal TextBoxX CodeBox;
        internal TextBoxX SubjectBox;
        internal TextBoxX DetailBox;
        internal TextBoxX NotesBox;
        public ButtonX ResetButton;
        /// <summary>
        /// The mode must be fixed before InitializeComponent and Load run, since both the button
        /// layout and Load branch on it.
        /// </summary>
        public VoucherEntryForm(VoucherEntryForm.VoucherFormMode mode)
        {
            this._mode = mode;
            this.InitializeComponent();
            this.CancelButton.Text = TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, 1);
            // Reset appears only in Multi mode. There the three buttons each move 40 px left: OK
            // goes from 111 to 71, Cancel from 194 to 154, and Reset from 278 to 238.
            if (mode != VoucherEntryForm.VoucherFormMode.Multi)
            {
                this.ResetButton.Visible = false;
                return;
            }
            // The Reset caption comes from Iif_langue over the current Langue setting and three
            // table strings, replacing the designer default.
            this.ResetButton.Text = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(48314), StringTable.Lookup(48327), StringTable.Lookup(12369));
            this.OkButton.Left -= 40;
            this.CancelButton.Left -= 40;
            this.ResetButton.Left -= 40;
        }
        private void VoucherEntryForm_Load(object sender, EventArgs e)
        {
            string text;
            // The caption line is drawn only when FlagDefaultOn is off and DataSourceName equals
            // one of two looked-up names.
            if (!GlobalSettings.FlagDefaultOn && (GlobalSettings.DataSourceName == StringTable.Lookup(20587) || GlobalSettings.DataSourceName == StringTable.Lookup(20598)))
            {
                this.DrawLineBelowCaption = true;
            }
            List<TorlevikComboItem> list = new List<TorlevikComboItem>();
            // In MJob mode a blank first item lets the user leave the type out of the filter; OK
            // skips an empty SelectedValue.
            if (this._mode == VoucherEntryForm.VoucherFormMode.MJob)
            {
                list.Add(new TorlevikComboItem("", ""));
            }
            
            // Each TorlevikAppl value becomes one item whose display text and value are both its
            // name, so SelectedValue is that name string.
            foreach (TorlevikAppl torlevikAppl in Enum.GetValues(typeof(TorlevikAppl)))
            {
                list.Add(new TorlevikComboItem(torlevikAppl.ToString(), torlevikAppl.ToString()));
            }
            // Display and value members are set before DataSource, so the list binds with these
            // members when the source is attached.
            this.TypeComboBox.DisplayMember = StringTable.Lookup(63547);
            this.TypeComboBox.ValueMember = StringTable.Lookup(189192);
            this.TypeComboBox.DataSource = list;
            if (this._mode != VoucherEntryForm.VoucherFormMode.MJob)
            {
                if (this._mode != VoucherEntryForm.VoucherFormMode.Multi)
                {
                    text = StringTable.Lookup(721245);
                }
                else
                {
                    text = StringTable.Lookup(722169);
                }
                // Multi queries through GlobalSettings.Theme with its own query text; Normal uses
                // GlobalSettings.ServerAddress.
                DataSet dataSet = TorlevikApi.Api.Zselect((this._mode != VoucherEntryForm.VoucherFormMode.Multi) ? GlobalSettings.ServerAddress : GlobalSettings.Theme, text);
                // With no data, OK is disabled, so the form can only be cancelled and the
                // snapshots are never needed.
                if (dataSet == null || dataSet.Tables[0].Rows.Count == 0)
                {
                    this.OkButton.Enabled = false;
                    return;
                }
                TorlevikApi.Api.TrimEndDataTable(dataSet.Tables[0]);
                // Only the first row is used. Each box is filled first, and then its snapshot is
                // copied from the box, so later comparisons are against what the control actually
                // holds.
                this.CodeBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(89207)].ToString();
                this._originalCode = this.CodeBox.Text;
                this.TypeComboBox.SelectedValue = dataSet.Tables[0].Rows[0][StringTable.Lookup(89224)];
                // The type snapshot comes from the column value rather than from the combo,
                // because SelectedValue may not take a value that matches no item.
                this._originalType = dataSet.Tables[0].Rows[0][StringTable.Lookup(89224)].ToString();
                this.DescriptionBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(157556)].ToString();
                this._originalDescription = this.DescriptionBox.Text;
                this.AmountBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(157594)].ToString();
                this._originalAmount = this.AmountBox.Text;
                this.SubjectBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(89233)].ToString();
                this._originalSubject = this.SubjectBox.Text;
                this.DetailBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(89252)].ToString();
                this._originalDetail = this.DetailBox.Text;
                this.NotesBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(89269)].ToString();
                this._originalNotes = this.NotesBox.Text;
                this.DateBox.Text = dataSet.Tables[0].Rows[0][StringTable.Lookup(157745)].ToString();
                this._originalDate = this.DateBox.Text;
                // In Multi mode Reset is disabled when code, type, amount, subject, detail and
                // notes are all empty and the date is empty once a looked-up substring is removed
                // and it is trimmed.
                if (this._mode == VoucherEntryForm.VoucherFormMode.Multi && this._originalCode == "" && this._originalType == "" && this._originalAmount == "" && this._originalSubject == "" && this._originalDetail == "" && this._originalNotes == "" && this._originalDate.Replace(StringTable.Lookup(19569), "").Trim() == "")
                {
                    this.ResetButton.Enabled = false;
                    return;
                }
            }
            else
            {
                // MJob filtering never reads Code or Detail, so those boxes are locked.
                this.CodeBox.Enabled = false;
                this.DetailBox.Enabled = false;
            }
        }
        private void OkButton_Click(object sender, EventArgs e)
        {
            if (this._mode == VoucherEntryForm.VoucherFormMode.MJob)
            {
                // A fresh builder on each click. If the amount check below fails, the builder
                // keeps the clauses appended so far, but DialogResult is not set.
                this.FilterBuilder = new StringBuilder();
                // Each non-empty field adds one formatted clause; the free-text values pass
                // through UnquoteSql before formatting.
                if (this.SubjectBox.Text.Trim() != "")
                {
                    this.FilterBuilder.AppendFormat(StringTable.Lookup(723809), TorlevikApi.Api.UnquoteSql(this.SubjectBox.Text.Trim()));
                }
                // The date clause is added whenever the text differs from a looked-up string,
                // rather than checking for emptiness like the other fields.
                if (this.DateBox.Text.Trim() != StringTable.Lookup(723924))
                {
                    this.FilterBuilder.AppendFormat(StringTable.Lookup(723963), TorlevikApi.Api.UnquoteSql(this.DateBox.Text));
                }
                if (this.TypeComboBox.SelectedValue != null && this.TypeComboBox.SelectedValue.ToString() != "")
                {
                    this.FilterBuilder.AppendFormat(StringTable.Lookup(724074), this.TypeComboBox.SelectedValue.ToString());
                }
                if (this.DescriptionBox.Text.Trim() != "")
                {
                    this.FilterBuilder.AppendFormat(StringTable.Lookup(724139), TorlevikApi.Api.UnquoteSql(this.DescriptionBox.Text.Trim()));
                }
                // The amount is optional here, but if present it must parse as a double, or focus
                // moves to the box and the dialog stays open.
                if (this.AmountBox.Text.Trim() != "")
                {
                    double num;
                    if (!double.TryParse(this.AmountBox.Text.Trim(), out num))
                    {
                        TorlevikUi._Divers.FocusError(this.AmountBox);
                        return;
                    }
                    this.FilterBuilder.AppendFormat(StringTable.Lookup(724202), TorlevikApi.Api.UnquoteSql(this.AmountBox.Text.Trim()));
                }
                if (this.NotesBox.Text.Trim() != "")
                {
                    this.FilterBuilder.AppendFormat(StringTable.Lookup(724273), TorlevikApi.Api.UnquoteSql(this.NotesBox.Text.Trim()));
                }
                this.DialogResult = DialogResult.OK;
                return;
            }
            // A selected type is required in Normal and Multi mode. This check also guarantees
            // that the SelectedValue.ToString() calls in ComputeChecksum and in the IsModified
            // line are safe.
            if (this.TypeComboBox.SelectedValue == null)
            {
                TorlevikUi._Divers.FocusError(this.TypeComboBox);
                return;
            }
            double num2;
            // Here the amount is required. An empty box fails TryParse, "abc" fails, "6.5" parses
            // but is below 7.0 and is rejected, and "7" passes.
            if (!double.TryParse(this.AmountBox.Text.Trim(), out num2) || num2 < 7.0)
            {
                TorlevikUi._Divers.FocusError(this.AmountBox);
                return;
            }
            // If Notes contains one looked-up string, Detail must equal another looked-up string
            // after trailing whitespace is removed; the empty char array makes TrimEnd strip
            // whitespace.
            if (this.NotesBox.Text.Contains(StringTable.Lookup(34303)) && this.DetailBox.Text.TrimEnd(new char[0]) != StringTable.Lookup(31724))
            {
                TorlevikUi._Divers.FocusError(this.DetailBox);
                return;
            }
            // Trimming rewrites the boxes themselves before saving. The saved values, the checksum
            // and the IsModified comparison therefore all see the trimmed text.
            this.CodeBox.Text = this.CodeBox.Text.Trim();
            this.DescriptionBox.Text = this.DescriptionBox.Text.Trim();
            this.SubjectBox.Text = this.SubjectBox.Text.Trim();
            this.DetailBox.Text = this.DetailBox.Text.Trim();
            // Four looked-up substrings are stripped from Notes anywhere in the text, not only at
            // the ends.
            this.NotesBox.Text = this.NotesBox.Text.Replace(StringTable.Lookup(724344), "").Replace(StringTable.Lookup(724347), "").Replace(StringTable.Lookup(67422), "").Replace(StringTable.Lookup(18317), "");
            if (this._mode != VoucherEntryForm.VoucherFormMode.Multi)
            {
                // A null Connection returns without setting DialogResult, so the dialog stays open
                // with the edited values.
                using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true))
                {
                    if (torlevikSqlConnection.Connection == null)
                    {
                        return;
                    }
                    using (SqlTransaction sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                    {
                        using (SqlCommand sqlCommand = new SqlCommand("", torlevikSqlConnection.Connection, sqlTransaction))
                        {
                            sqlCommand.CommandText = StringTable.Lookup(724350);
                            // Every parameter, including amount, date and the type object, is sent
                            // as SqlDbType.Char. Setting the type after AddWithValue overrides the
                            // type AddWithValue infers.
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(90072), this.CodeBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(90091), this.SubjectBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(90112), this.DetailBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(724976), this.DateBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(90131), this.TypeComboBox.SelectedValue).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(724993), this.DescriptionBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(90142), this.AmountBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(90159), this.NotesBox.Text).SqlDbType = SqlDbType.Char;
                            // SqlExec's result decides the outcome: commit on success, or roll
                            // back and return with the dialog still open.
                            if (TorlevikApi.Api.SqlExec(torlevikSqlConnection, sqlCommand))
                            {
                                sqlTransaction.Commit();
                            }
                            else
                            {
                                TorlevikApi.Api.SafeRollback(sqlTransaction);
                                return;
                            }
                        }
                    }
                }
            }
            else
            {
                // Multi saves only if CheckLicence accepts the checksum of the current, already
                // trimmed values.
                if (!TorlevikUi.Globals.Main.CheckLicence(this.ComputeChecksum()))
                {
                    return;
                }
                using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection2 = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.MainDir, true))
                {
                    if (torlevikSqlConnection2.Connection == null)
                    {
                        return;
                    }
                    using (SqlTransaction sqlTransaction2 = torlevikSqlConnection2.Connection.BeginTransaction())
                    {
                        using (SqlCommand sqlCommand2 = new SqlCommand("", torlevikSqlConnection2.Connection, sqlTransaction2))
                        {
                            sqlCommand2.CommandText = StringTable.Lookup(725002);
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(90072), this.CodeBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(90091), this.SubjectBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(90112), this.DetailBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(724976), this.DateBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(90131), this.TypeComboBox.SelectedValue).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(724993), this.DescriptionBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(90142), this.AmountBox.Text).SqlDbType = SqlDbType.Char;
                            sqlCommand2.Parameters.AddWithValue(StringTable.Lookup(90159), this.NotesBox.Text).SqlDbType = SqlDbType.Char;
                            if (TorlevikApi.Api.SqlExec(torlevikSqlConnection2, sqlCommand2))
                            {
                                sqlTransaction2.Commit();
                            }
                            else
                            {
                                TorlevikApi.Api.SafeRollback(sqlTransaction2);
                                return;
                            }
                            // Runs only after a successful commit in Multi mode, so stored
                            // settings are reapplied from the saved data.
                            Localizer.ApplyStoredSettings();
                        }
                    }
                }
            }
            // Reached only after a successful save. SelectedValue is non-null here because of the
            // earlier type check.
            this.IsModified = (this._originalCode != this.CodeBox.Text || this._originalType != this.TypeComboBox.SelectedValue.ToString() || this._originalDescription != this.DescriptionBox.Text || this._originalAmount != this.AmountBox.Text || this._originalSubject != this.SubjectBox.Text || this._originalDetail != this.DetailBox.Text || this._originalNotes != this.NotesBox.Text || this._originalDate != this.DateBox.Text);
            this.DialogResult = DialogResult.OK;
        }
        /// <summary>
        /// A Yes answer is required first. On success, the pending flag on ItemHost is cleared and
        /// the ribbon is refreshed. The dialog then closes with No so callers can tell a reset from
        /// an OK save; if the command fails, the dialog stays open.
        /// </summary>
        private void ResetButton_Click(object sender, EventArgs e)
        {
            if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(728114), StringTable.Lookup(728171), StringTable.Lookup(728232))))
            {
                return;
            }
            using (SqlCommand sqlCommand = new SqlCommand(StringTable.Lookup(728295)))
            {
                if (!TorlevikApi.Api.SqlExec(GlobalSettings.Theme, sqlCommand))
                {
                    return;
                }
                GlobalSettings.ItemHost.VoucherPending = false;
                GlobalSettings.ItemHost.MainRibbon.Refresh();
            }
            this.DialogResult = DialogResult.No;
        }
        /// <summary>
        /// Builds a 20-part string from the current values. Parts 0 to 16 alternate a table string
        /// with each field value (code, type, description, amount, subject, detail, notes, date).
        /// Part 17 is Xsha1 over code, description, notes, detail and subject with three table
        /// strings between them. Part 18 is a fixed string, and part 19 is a suffix that is
        /// non-empty only in Multi mode. SelectedValue must be non-null.
        /// </summary>
        internal string ComputeChecksum()
        {
            string[] array = new string[20];
            array[0] = StringTable.Lookup(157495);
            array[1] = this.CodeBox.Text;
            array[2] = StringTable.Lookup(157506);
            array[3] = this.TypeComboBox.SelectedValue.ToString();
            array[4] = StringTable.Lookup(157531);
            array[5] = this.DescriptionBox.Text;
            array[6] = StringTable.Lookup(157563);
            array[7] = this.AmountBox.Text;
            array[8] = StringTable.Lookup(157609);
            array[9] = this.SubjectBox.Text;
            array[10] = StringTable.Lookup(157644);
            array[11] = this.DetailBox.Text;
            array[12] = StringTable.Lookup(157673);
            array[13] = this.NotesBox.Text;
            array[14] = StringTable.Lookup(157706);
            array[15] = this.DateBox.Text;
            array[16] = StringTable.Lookup(157760);
            string[] array2 = array;
            // Slot 17 holds the hash, so its inputs are concatenated separately and in a different
            // field order from the main sequence.
            int num = 17;
            string[] array3 = new string[8];
            array3[0] = this.CodeBox.Text;
            array3[1] = StringTable.Lookup(157793);
            array3[2] = this.DescriptionBox.Text;
            array3[3] = StringTable.Lookup(157798);
            array3[4] = this.NotesBox.Text;
            array3[5] = this.DetailBox.Text;
            array3[6] = this.SubjectBox.Text;
            array3[7] = StringTable.Lookup(157803);
            array2[num] = TorlevikApi.Api.Xsha1(string.Concat(array3));
            array[18] = StringTable.Lookup(728669);
            string[] array4 = array;
            int num2 = 19;
            string text;
            if (this._mode != VoucherEntryForm.VoucherFormMode.Multi)
            {
                text = "";
            }
            else
            {
                text = StringTable.Lookup(728684);
            }
            array4[num2] = text;
            return string.Concat(array);
        }
        private void AmountBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Only '.', digits, Tab, Enter, Ctrl+X, Ctrl+C and Backspace pass; any other key is
            // marked handled and never reaches the box. Dots are not counted, so OK still
            // validates the whole text with TryParse.
            if (e.KeyChar != '.' && e.KeyChar != '0' && e.KeyChar != '1' && e.KeyChar != '2' && e.KeyChar != '3' && e.KeyChar != '4' && e.KeyChar != '5' && e.KeyChar != '6' && e.KeyChar != '7' && e.KeyChar != '8' && e.KeyChar != '9' && e.KeyChar != '\t' && e.KeyChar != '\r' && e.KeyChar != '\u0018' && e.KeyChar != '\u0003' && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
        }
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container only on an explicit Dispose, not when
            // called from a finalizer.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Lays out the controls and wires events. OK has no DialogResult of its own, so the dialog
        /// closes only when OkButton_Click sets it after validation and saving. Cancel carries
        /// DialogResult.Cancel and is also the form's CancelButton, so Esc closes without saving.
        /// </summary>
        private void InitializeComponent()
        {
            this.DescriptionBox = new TextBoxX();
            this.TypeComboBox = new ComboBoxEx();
            this.AmountBox = new TextBoxX();
            this.DateBox = new DevComponents.DotNetBar.Controls.MaskedTextBoxAdv();
            this.CancelButton = new ButtonX();
            this.OkButton = new ButtonX();
            this.dateLabel = new TorlevikLabelX();
            this.notesLabel = new TorlevikLabelX();
            this.detailLabel = new TorlevikLabelX();
            this.subjectLabel = new TorlevikLabelX();
            this.amountLabel = new TorlevikLabelX();
            this.descriptionLabel = new TorlevikLabelX();
            this.typeLabel = new TorlevikLabelX();
            this.codeLabel = new TorlevikLabelX();
            this.CodeBox = new TextBoxX();
            this.SubjectBox = new TextBoxX();
            this.DetailBox = new TextBoxX();
            this.NotesBox = new TextBoxX();
            this.ResetButton = new ButtonX();
            base.SuspendLayout();
            this.DescriptionBox.Border.Class = StringTable.Lookup(84381);
            this.DescriptionBox.Border.CornerType = eCornerType.Square;
            this.DescriptionBox.Location = new System.Drawing.Point(262, 44);
            this.DescriptionBox.Name = StringTable.Lookup(728737);
            this.DescriptionBox.Size = new System.Drawing.Size(92, 20);
            this.DescriptionBox.TabIndex = 5;
            this.TypeComboBox.DisplayMember = StringTable.Lookup(189507);
            this.TypeComboBox.DrawMode = DrawMode.OwnerDrawFixed;
            this.TypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.TypeComboBox.FormattingEnabled = true;
            this.TypeComboBox.ItemHeight = 14;
            this.TypeComboBox.Location = new System.Drawing.Point(92, 43);
            this.TypeComboBox.Name = StringTable.Lookup(728758);
            this.TypeComboBox.Size = new System.Drawing.Size(86, 20);
            this.TypeComboBox.Style = eDotNetBarStyle.StyleManagerControlled;
            this.TypeComboBox.TabIndex = 3;
            this.AmountBox.Border.Class = StringTable.Lookup(84381);
            this.AmountBox.Border.CornerType = eCornerType.Square;
            this.AmountBox.Location = new System.Drawing.Point(92, 73);
            this.AmountBox.Name = StringTable.Lookup(90183);
            this.AmountBox.Size = new System.Drawing.Size(86, 20);
            this.AmountBox.TabIndex = 7;
            this.AmountBox.KeyPress += new KeyPressEventHandler(this.AmountBox_KeyPress);
            this.DateBox.BackgroundStyle.Class = StringTable.Lookup(84381);
            this.DateBox.BackgroundStyle.CornerType = eCornerType.Square;
            this.DateBox.ButtonClear.Visible = true;
            this.DateBox.Location = new System.Drawing.Point(92, 342);
            this.DateBox.Mask = StringTable.Lookup(728783);
            this.DateBox.Name = StringTable.Lookup(728842);
            this.DateBox.Size = new System.Drawing.Size(263, 20);
            this.DateBox.Style = eDotNetBarStyle.StyleManagerControlled;
            this.DateBox.TabIndex = 15;
            this.DateBox.Text = "";
            this.CancelButton.AccessibleRole = AccessibleRole.PushButton;
            this.CancelButton.ColorTable = eButtonColor.OrangeWithBackground;
            this.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton.Location = new System.Drawing.Point(194, 388);
            this.CancelButton.Name = StringTable.Lookup(90212);
            this.CancelButton.Size = new System.Drawing.Size(77, 24);
            this.CancelButton.TabIndex = 17;
            this.CancelButton.Text = StringTable.Lookup(84346);
            this.OkButton.AccessibleRole = AccessibleRole.PushButton;
            this.OkButton.ColorTable = eButtonColor.OrangeWithBackground;
            this.OkButton.Location = new System.Drawing.Point(111, 388);
            this.OkButton.Name = StringTable.Lookup(90237);
            this.OkButton.Size = new System.Drawing.Size(77, 24);
            this.OkButton.TabIndex = 16;
            this.OkButton.Text = StringTable.Lookup(84376);
            this.OkButton.Click += new EventHandler(this.OkButton_Click);
            this.dateLabel.BackgroundStyle.Class = "";
            this.dateLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.dateLabel.Location = new System.Drawing.Point(12, 341);
            this.dateLabel.Name = StringTable.Lookup(728877);
            this.dateLabel.Size = new System.Drawing.Size(73, 23);
            this.dateLabel.TabIndex = 14;
            this.dateLabel.Text = StringTable.Lookup(728908);
            this.dateLabel.Text0 = "";
            this.dateLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.dateLabel.TextE = StringTable.Lookup(728908);
            this.dateLabel.TextN = StringTable.Lookup(728908);
            this.notesLabel.BackgroundStyle.Class = "";
            this.notesLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.notesLabel.Location = new System.Drawing.Point(12, 157);
            this.notesLabel.Name = StringTable.Lookup(90254);
            this.notesLabel.Size = new System.Drawing.Size(73, 23);
            this.notesLabel.TabIndex = 12;
            this.notesLabel.Text = StringTable.Lookup(90285);
            this.notesLabel.Text0 = "";
            this.notesLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.notesLabel.TextE = StringTable.Lookup(90285);
            this.notesLabel.TextN = StringTable.Lookup(90304);
            this.detailLabel.BackgroundStyle.Class = "";
            this.detailLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.detailLabel.Location = new System.Drawing.Point(12, 128);
            this.detailLabel.Name = StringTable.Lookup(90321);
            this.detailLabel.Size = new System.Drawing.Size(73, 23);
            this.detailLabel.TabIndex = 10;
            this.detailLabel.Text = StringTable.Lookup(90352);
            this.detailLabel.Text0 = "";
            this.detailLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.detailLabel.TextE = StringTable.Lookup(90352);
            this.detailLabel.TextN = StringTable.Lookup(90352);
            this.subjectLabel.BackgroundStyle.Class = "";
            this.subjectLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.subjectLabel.Location = new System.Drawing.Point(12, 99);
            this.subjectLabel.Name = StringTable.Lookup(90365);
            this.subjectLabel.Size = new System.Drawing.Size(73, 23);
            this.subjectLabel.TabIndex = 8;
            this.subjectLabel.Text = StringTable.Lookup(90396);
            this.subjectLabel.Text0 = "";
            this.subjectLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.subjectLabel.TextE = StringTable.Lookup(90411);
            this.subjectLabel.TextN = StringTable.Lookup(90434);
            this.amountLabel.BackgroundStyle.Class = "";
            this.amountLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.amountLabel.Location = new System.Drawing.Point(12, 70);
            this.amountLabel.Name = StringTable.Lookup(90449);
            this.amountLabel.Size = new System.Drawing.Size(73, 23);
            this.amountLabel.TabIndex = 6;
            this.amountLabel.Text = StringTable.Lookup(90480);
            this.amountLabel.Text0 = "";
            this.amountLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.amountLabel.TextE = StringTable.Lookup(90480);
            this.amountLabel.TextN = StringTable.Lookup(90499);
            this.descriptionLabel.BackgroundStyle.Class = "";
            this.descriptionLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.descriptionLabel.Location = new System.Drawing.Point(184, 41);
            this.descriptionLabel.Name = StringTable.Lookup(189373);
            this.descriptionLabel.Size = new System.Drawing.Size(73, 23);
            this.descriptionLabel.TabIndex = 4;
            this.descriptionLabel.Text = StringTable.Lookup(728921);
            this.descriptionLabel.Text0 = "";
            this.descriptionLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.descriptionLabel.TextE = StringTable.Lookup(728921);
            this.descriptionLabel.TextN = StringTable.Lookup(728921);
            this.typeLabel.BackgroundStyle.Class = "";
            this.typeLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.typeLabel.Location = new System.Drawing.Point(12, 41);
            this.typeLabel.Name = StringTable.Lookup(90516);
            this.typeLabel.Size = new System.Drawing.Size(73, 23);
            this.typeLabel.TabIndex = 2;
            this.typeLabel.Text = StringTable.Lookup(90547);
            this.typeLabel.Text0 = "";
            this.typeLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.typeLabel.TextE = StringTable.Lookup(90547);
            this.typeLabel.TextN = StringTable.Lookup(90547);
            this.codeLabel.BackgroundStyle.Class = "";
            this.codeLabel.BackgroundStyle.CornerType = eCornerType.Square;
            this.codeLabel.Location = new System.Drawing.Point(12, 12);
            this.codeLabel.Name = StringTable.Lookup(90556);
            this.codeLabel.Size = new System.Drawing.Size(73, 23);
            this.codeLabel.TabIndex = 0;
            this.codeLabel.Text = StringTable.Lookup(84519);
            this.codeLabel.Text0 = "";
            this.codeLabel.TextAlignment = System.Drawing.StringAlignment.Far;
            this.codeLabel.TextE = StringTable.Lookup(84530);
            this.codeLabel.TextN = StringTable.Lookup(84543);
            this.CodeBox.Border.Class = StringTable.Lookup(84381);
            this.CodeBox.Border.CornerType = eCornerType.Square;
            this.CodeBox.Location = new System.Drawing.Point(92, 15);
            this.CodeBox.Name = StringTable.Lookup(84556);
            this.CodeBox.Size = new System.Drawing.Size(262, 20);
            this.CodeBox.TabIndex = 1;
            this.SubjectBox.Border.Class = StringTable.Lookup(84381);
            this.SubjectBox.Border.CornerType = eCornerType.Square;
            this.SubjectBox.Location = new System.Drawing.Point(92, 102);
            this.SubjectBox.Name = StringTable.Lookup(90587);
            this.SubjectBox.Size = new System.Drawing.Size(263, 20);
            this.SubjectBox.TabIndex = 9;
            this.DetailBox.Border.Class = StringTable.Lookup(84381);
            this.DetailBox.Border.CornerType = eCornerType.Square;
            this.DetailBox.Location = new System.Drawing.Point(92, 131);
            this.DetailBox.Name = StringTable.Lookup(90612);
            this.DetailBox.Size = new System.Drawing.Size(263, 20);
            this.DetailBox.TabIndex = 11;
            this.NotesBox.Border.Class = StringTable.Lookup(84381);
            this.NotesBox.Border.CornerType = eCornerType.Square;
            this.NotesBox.Location = new System.Drawing.Point(92, 160);
            this.NotesBox.Multiline = true;
            this.NotesBox.Name = StringTable.Lookup(728932);
            this.NotesBox.Size = new System.Drawing.Size(263, 173);
            this.NotesBox.TabIndex = 13;
            this.ResetButton.AccessibleRole = AccessibleRole.PushButton;
            this.ResetButton.ColorTable = eButtonColor.OrangeWithBackground;
            this.ResetButton.Location = new System.Drawing.Point(278, 388);
            this.ResetButton.Name = StringTable.Lookup(728961);
            this.ResetButton.Size = new System.Drawing.Size(77, 24);
            this.ResetButton.TabIndex = 18;
            this.ResetButton.Text = StringTable.Lookup(12369);
            this.ResetButton.Click += new EventHandler(this.ResetButton_Click);
            base.AcceptButton = this.OkButton;
            base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.CancelButton = this.CancelButton;
            base.ClientSize = new System.Drawing.Size(379, 426);
            base.Controls.Add(this.ResetButton);
            base.Controls.Add(this.NotesBox);
            base.Controls.Add(this.DetailBox);
            base.Controls.Add(this.SubjectBox);
            base.Controls.Add(this.CodeBox);
            base.Controls.Add(this.CancelButton);
            base.Controls.Add(this.OkButton);
            base.Controls.Add(this.DateBox);
            base.Controls.Add(this.AmountBox);
            base.Controls.Add(this.TypeComboBox);
            base.Controls.Add(this.DescriptionBox);
            base.Controls.Add(this.dateLabel);
            base.Controls.Add(this.notesLabel);
            base.Controls.Add(this.detailLabel);
            base.Controls.Add(this.subjectLabel);
            base.Controls.Add(this.amountLabel);
            base.Controls.Add(this.descriptionLabel);
            base.Controls.Add(this.typeLabel);
            base.Controls.Add(this.codeLabel);
            base.DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = StringTable.Lookup(728986);
            this.Text = StringTable.Lookup(11768);
            base.Load += new EventHandler(this.VoucherEntryForm_Load);
            base.ResumeLayout(false);
        }
    }
}
