/*
 * Shows a grid editor for one table of rows and writes the whole set back as XML. Each row picks
 * an entry from a lookup list. The constructor opens either an SQL or a DBF connection from global
 * settings, then copies or builds the edited DataTable, records the idents already present and
 * binds hand-built grid columns to it. Paint and validation handlers make one column read-only
 * according to the chosen lookup entry, and an optional button column edits rows of the sdk table
 * held in memory. Saving checks the required cells, serialises the table and runs one command per
 * database; closing asks for confirmation while changes remain unsaved.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Resources;
using System.Collections.Generic;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi.GridPro;
using TorlevikUi.BoutonsPro;
using TorlevikUi.MovableControls.Tools;
using System.Data.OleDb;
using System.Data.SqlClient;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using Torlevik;

namespace App.Menus
{
    #region Discretion2_0
    /// <summary>
    /// Modal editor; callers read IsLoaded after construction and IsSaved after closing to learn
    /// whether anything was written.
    /// </summary>
    internal class TableEditorForm : TransparentBackdropForm
    {
        /// <summary>
        /// Set only at the end of the constructor, so it stays false when the database connection
        /// fails and the constructor returns early.
        /// </summary>
        internal bool IsLoaded;
        /// <summary>
        /// Rows returned by RibbonMenuBuilder.FilterMenuRows for this table; it feeds the combo
        /// column and decides, per entry, whether the 731150 column is editable.
        /// </summary>
        private DataTable lookupTable;
        /// <summary>
        /// The table the grid is bound to; it is a copy of the caller's table, so cancelling leaves
        /// the caller's data untouched.
        /// </summary>
        private DataTable editTable;
        /// <summary>
        /// Caller-owned table of parameter rows, matched to edited rows through the hidden ident
        /// column; null disables the button column and the extra SQL work.
        /// </summary>
        private DataTable sdkTable;
        private string language;
        /// <summary>
        /// True only after a successful save; HasChanges checks it first so that the Close inside
        /// OnSaveClick does not prompt.
        /// </summary>
        internal bool IsSaved;
        private string connectionString;
        private string tableName;
        private string userId;
        private TorlevikSqlConnection sqlConnection;
        private TorlevikDbfConnection dbfConnection;
        /// <summary>
        /// Row removals take rows out of the table instead of marking them Deleted, so RowState
        /// cannot show them; this flag records them for HasChanges.
        /// </summary>
        private bool forceSave;
        /// <summary>
        /// Idents that were in the hidden column when the form opened; SaveToSql appends one
        /// statement per ident before the main write.
        /// </summary>
        private List<string> originalIdents;

        /// <summary>
        /// Work order matters: the connection is opened before any control exists, the table
        /// baseline is accepted before the grid binds, and the columns are added by hand only after
        /// InitializeComponent creates the grid.
        /// </summary>
        internal TableEditorForm(string table, string title, DataTable sourceTable, DataTable sdkSource)
        {
            language = GlobalSettings.PrimaryText;
            connectionString = GlobalSettings.ServerAddress;
            Text = title;

            // The menu view has to be built before FilterMenuRows reads from it.
            RibbonMenuBuilder.BuildMenuView();
            lookupTable = RibbonMenuBuilder.FilterMenuRows(table);
            tableName = table;
            userId = GlobalSettings.UserId;

            // Only one of the two connection fields is ever assigned, depending on the database
            // type. If it fails, the user sees the error and construction stops before
            // InitializeComponent runs.
            if (GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL)
                { sqlConnection = new TorlevikSqlConnection(GlobalSettings.RibbonsInCentralDatabase ? GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 9) : GlobalSettings.ServerAddress); if (sqlConnection.Connection == null) { Dialogs.Stop(sqlConnection.LastError); return; } }
            else
                { dbfConnection = new TorlevikDbfConnection(GlobalSettings.ServerAddress); if (dbfConnection.Connection == null) { Dialogs.Stop(dbfConnection.LastError); return; } }

            // With no source table, an empty table with the six standard columns is created; the
            // last of them holds booleans for the check-box column.
            if (sourceTable == null)
            {
                editTable = new DataTable(StringTable.Lookup(732173));
                editTable.Columns.Add(new DataColumn(StringTable.Lookup(732186), typeof(string)));
                editTable.Columns.Add(new DataColumn(StringTable.Lookup(732213), typeof(string)));
                editTable.Columns.Add(new DataColumn(StringTable.Lookup(730945), typeof(string)));
                editTable.Columns.Add(new DataColumn(StringTable.Lookup(731150), typeof(string)));
                editTable.Columns.Add(new DataColumn(StringTable.Lookup(731116), typeof(string)));
                editTable.Columns.Add(new DataColumn(StringTable.Lookup(731180), typeof(bool)));
            }
            else { editTable = sourceTable.Copy(); }
            if (!editTable.Columns.Contains(StringTable.Lookup(730971))) // Hidden field
            { editTable.Columns.Add(new DataColumn(StringTable.Lookup(730971), typeof(string))); }
            // Accepting here makes every loaded row Unchanged, so HasChanges later sees only rows
            // added or edited in the form.
            editTable.AcceptChanges();

            sdkTable = sdkSource;
            if (sdkTable != null)
            {
                // Only non-null idents that are non-blank after TrimEnd are kept; for example,
                // idents "A1 " and "" give a list of just "A1".
                originalIdents = new List<string>();
                foreach (DataRow dr in editTable.Rows)
                { if (dr[StringTable.Lookup(730971)] != DBNull.Value) { if (dr[StringTable.Lookup(730971)].ToString().TrimEnd() != "") { originalIdents.Add(dr[StringTable.Lookup(730971)].ToString().TrimEnd()); } } }
            }

            RibbonMenuBuilder.BlankUnmatchedRows(editTable, lookupTable);
            InitializeComponent();
            // With auto-generation off, the grid shows only the columns added below, each tied to
            // a table column through DataPropertyName.
            grid.AutoGenerateColumns = false;
            grid.DataSource = editTable;

            grid.Columns.Add(StringTable.Lookup(732186), Localizer.Translate(language, StringTable.Lookup(732234), StringTable.Lookup(3519), StringTable.Lookup(3508)));
            grid.Columns[StringTable.Lookup(732186)].DataPropertyName = StringTable.Lookup(732186);
            grid.Columns[StringTable.Lookup(732186)].Width = 140;

            grid.Columns.Add(StringTable.Lookup(732213), Localizer.Translate(language, StringTable.Lookup(732245), StringTable.Lookup(732260), StringTable.Lookup(3530)));
            grid.Columns[StringTable.Lookup(732213)].DataPropertyName = StringTable.Lookup(732213);
            grid.Columns[StringTable.Lookup(732213)].Width = 140;

            // The combo stores the lookup table's value member in the row and shows the
            // language-specific label column when the lookup table has one, otherwise a fallback
            // column.
            DataGridViewComboBoxExColumn formatColumn = new DataGridViewComboBoxExColumn();
            formatColumn.DropDownStyle = ComboBoxStyle.DropDownList;
            formatColumn.DataSource = lookupTable;
            formatColumn.DisplayMember = lookupTable.Columns.Contains(StringTable.Lookup(732285) + GlobalSettings.PrimaryText) ? StringTable.Lookup(732285) + GlobalSettings.PrimaryText : StringTable.Lookup(29423);
            formatColumn.ValueMember = StringTable.Lookup(20582);
            grid.Columns.Add(formatColumn);
            grid.Columns[grid.Columns.Count - 1].Name = StringTable.Lookup(730945);
            grid.Columns[StringTable.Lookup(730945)].HeaderText = Localizer.Translate(language, StringTable.Lookup(732294), StringTable.Lookup(732309), StringTable.Lookup(3568));
            grid.Columns[StringTable.Lookup(730945)].DataPropertyName = StringTable.Lookup(730945);
            grid.Columns[StringTable.Lookup(730945)].Width = 260;

            grid.Columns.Add(StringTable.Lookup(731150), Localizer.Translate(language, StringTable.Lookup(3617), StringTable.Lookup(3617), StringTable.Lookup(3598)));
            grid.Columns[StringTable.Lookup(731150)].DataPropertyName = StringTable.Lookup(731150);
            grid.Columns[StringTable.Lookup(731150)].Width = 180;

            grid.Columns.Add(StringTable.Lookup(731116), Localizer.Translate(language, StringTable.Lookup(3647), StringTable.Lookup(732326), StringTable.Lookup(3636)));
            grid.Columns[StringTable.Lookup(731116)].DataPropertyName = StringTable.Lookup(731116);
            grid.Columns[StringTable.Lookup(731116)].Width = 180;
            // Read-only because the value is set only through the picker dialog that
            // OnGridCellEnter opens.
            grid.Columns[StringTable.Lookup(731116)].ReadOnly = true;

            DataGridViewCheckBoxColumn inactiveColumn = new DataGridViewCheckBoxColumn();
            grid.Columns.Add(inactiveColumn);
            grid.Columns[grid.Columns.Count - 1].Name = StringTable.Lookup(731180);
            grid.Columns[StringTable.Lookup(731180)].HeaderText = Localizer.Translate(language, StringTable.Lookup(732337), StringTable.Lookup(732356), StringTable.Lookup(3656));
            grid.Columns[StringTable.Lookup(731180)].DataPropertyName = StringTable.Lookup(731180);
            grid.Columns[StringTable.Lookup(731180)].Width = 80;

            // The parameter button column exists only under Globals.IsMajuro when an sdk table was
            // passed; the click handler is wired only in that case too.
            if (Globals.IsMajuro && sdkTable != null)
            {
                DataGridViewHidableButtonXColumn parameterColumn = new DataGridViewHidableButtonXColumn();
                parameterColumn.Name = StringTable.Lookup(730930);
                parameterColumn.HeaderText = "";
                parameterColumn.Image = _Divers.ImageFromResource(StringTable.Lookup(732375));
                parameterColumn.Width = 34;
                grid.Columns.Add(parameterColumn);
                parameterColumn.BeforeCellPaint += new EventHandler<BeforeCellPaintEventArgs>(OnParameterButtonBeforeCellPaint);
                grid.CellSuperClick += new CellSuperClickHandler(OnGridCellSuperClick);
            }

            // The ident column is bound but hidden, so row idents travel with the table without
            // being editable.
            grid.Columns.Add(StringTable.Lookup(730971), StringTable.Lookup(730971));
            grid.Columns[StringTable.Lookup(730971)].DataPropertyName = StringTable.Lookup(730971);
            grid.Columns[StringTable.Lookup(730971)].Visible = false;

            // Leaves a 50-pixel margin on each side of the host; OnFormResize is called directly
            // to place the buttons for this starting width.
            Width = GlobalSettings.ItemHost.Width - 100;
            Left = 50;
            OnFormResize(null, null);
            IsLoaded = true;
        }

        /// <summary>
        /// Opens the parameter editor for one row. It finds the sdk row by the hidden ident, or
        /// prepares a new one with a freshly generated ident and default content read from an
        /// embedded resource. Only OK writes the editor's Guid, text and compiled assembly back. A
        /// new row is added to sdkTable, and its ident is stored in the grid, only after OK, so
        /// cancelling leaves both unchanged.
        /// </summary>
        private void OnGridCellSuperClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.ColumnIndex > -1)
            {
                if (e.RowIndex > -1)
                {
                    if (grid.Columns[e.ColumnIndex].Name == StringTable.Lookup(730930))
                    {
                        // Same prefix test as OnParameterButtonBeforeCellPaint, so clicks act only
                        // on rows whose button is drawn enabled.
                        if (grid.Rows[e.RowIndex].Cells[StringTable.Lookup(730945)].Value.ToString().StartsWith(StringTable.Lookup(730956)))
                        {
                            string ident = grid.Rows[e.RowIndex].Cells[StringTable.Lookup(730971)].Value == null ? null : grid.Rows[e.RowIndex].Cells[StringTable.Lookup(730971)].Value.ToString().TrimEnd();
                            bool isNew = false;
                            DataRow sdkRow = null;
                            if (!String.IsNullOrEmpty(ident))
                            {
                                DataRow[] sdkRows = sdkTable.Select(String.Format(StringTable.Lookup(575566), Api.UnquoteSql(ident)));
                                // With several matches, the first one is edited.
                                if (sdkRows.Length > 0) { sdkRow = sdkRows[0]; }
                            }
                            if (sdkRow == null)
                            {
                                isNew = true;
                                // New ident made of a lookup prefix, the user id, a separator and
                                // the last five characters of Api.Ident().
                                ident = StringTable.Lookup(730992) + Globals.UserId + StringTable.Lookup(19569) + Api.Right(Api.Ident(), 5);
                                sdkRow = sdkTable.NewRow();
                                Api.DataRowResetContent(sdkRow);
                                using (System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Lookup(731001)))
                                { using (System.IO.StreamReader streamReader = new System.IO.StreamReader(stream)) { sdkRow[StringTable.Lookup(20573)] = streamReader.ReadToEnd(); } }
                            }
                            PropertyGridCsForm parameterForm = new PropertyGridCsForm(PropertyGridCsForm.PropertyGridCsFormEnum.DndiMessage);
                            parameterForm.Value = sdkRow[StringTable.Lookup(20573)].ToString();
                            parameterForm.ShowDialog(Globals.iw);
                            if (parameterForm.DialogResult != DialogResult.OK)
                            {
                                return;
                            }
                            sdkRow[StringTable.Lookup(731090)] = parameterForm.Guid;
                            sdkRow[StringTable.Lookup(20573)] = parameterForm.Value;
                            sdkRow[StringTable.Lookup(731099)] = parameterForm.CompiledAssembly;
                            if (isNew)
                            {
                                sdkRow[StringTable.Lookup(20582)] = ident;
                                grid.Rows[e.RowIndex].Cells[StringTable.Lookup(730971)].Value = ident;
                                sdkTable.Rows.Add(sdkRow);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The column's Enabled flag is set just before each cell paints, which makes the button
        /// enabled or disabled row by row according to the row's lookup value.
        /// </summary>
        private void OnParameterButtonBeforeCellPaint(object sender, BeforeCellPaintEventArgs e)
        {
            DataGridViewHidableButtonXColumn parameterColumn = sender as DataGridViewHidableButtonXColumn;
            if (parameterColumn != null)
            {
                if (parameterColumn.Name == StringTable.Lookup(730930))
                {
                    parameterColumn.Enabled = grid.Rows[e.RowIndex].Cells[StringTable.Lookup(730945)].Value.ToString().StartsWith(StringTable.Lookup(730956));
                }
            }
        }

        private void OnCancelClick(object sender, EventArgs e) // cancel
        {
            Close();
        }

        /// <summary>
        /// With 120-pixel buttons, save spans Width-153 to Width-33 and cancel spans Width-285 to
        /// Width-165, leaving a 12-pixel gap; at a width of 749, cancel sits at 464 and save at
        /// 596.
        /// </summary>
        private void OnFormResize(object sender, EventArgs e) // change size
        {
            cancelButton.Left = Width - 285;
            saveButton.Left = Width - 153;
        }

        /// <summary>
        /// Because the grid uses EditOnEnter, entering a cell of the 731116 column opens the picker
        /// at once. A value holding the five-character prefix is passed as a path with the prefix
        /// removed; any other non-blank value is passed as plain text.
        /// </summary>
        private void OnGridCellEnter(object sender, DataGridViewCellEventArgs e)
        {
            if (grid.Columns[e.ColumnIndex].Name == StringTable.Lookup(731116))
            {
                string cellText = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString().Trim();
                string sdkPath = "";
                string plainText = "";
                // Length has to exceed 5, so a value made only of the prefix counts as plain text.
                if (cellText.Length > 5 && cellText.Substring(0, 5) == StringTable.Lookup(731139))
                {
                    sdkPath = cellText.Substring(5, cellText.Length - 5);
                }
                else if (cellText != "") { plainText = cellText; }
                ThumbnailPickerForm picker = new ThumbnailPickerForm(sdkPath, plainText);
                // Result priority: typed text wins; otherwise a picked path is stored with the
                // prefix added back; with neither, the cell is cleared.
                if (picker.ShowDialog() == DialogResult.OK)
                {
                    if (picker.pathTextBox.Text.Trim() != "") { grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = picker.pathTextBox.Text.Trim(); }
                    else if (picker.selectedPath != "") { grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = StringTable.Lookup(731139) + picker.selectedPath; }
                    else { grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = ""; }
                }
                picker.Dispose();
            }
        }

        /// <summary>
        /// When the lookup column is committed, an exactly matching lookup row decides whether the
        /// 731150 cell can be edited. A read-only cell is greyed and cleared, while zero or several
        /// matches change nothing.
        /// </summary>
        private void OnGridCellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (grid.Columns[e.ColumnIndex].Name == StringTable.Lookup(730945))
            {
                string sLibelle = grid.Rows[e.RowIndex].Cells[e.ColumnIndex].Value.ToString();
                if (sLibelle != "")
                {
                    DataRow[] dra = lookupTable.Select(StringTable.Lookup(729860) + sLibelle + StringTable.Lookup(84284));
                    if (dra.Length == 1)
                    {
                        grid.Rows[e.RowIndex].Cells[StringTable.Lookup(731150)].ReadOnly = !Convert.ToBoolean(dra[0][StringTable.Lookup(731161)]);
                        if (grid.Rows[e.RowIndex].Cells[StringTable.Lookup(731150)].ReadOnly)
                        { grid.Rows[e.RowIndex].Cells[StringTable.Lookup(731150)].Style.BackColor = Color.FromArgb(236, 233, 216); }
                        else { grid.Rows[e.RowIndex].Cells[StringTable.Lookup(731150)].Style.BackColor = Color.White; }
                        if (grid.Rows[e.RowIndex].Cells[StringTable.Lookup(731150)].ReadOnly) { grid.Rows[e.RowIndex].Cells[StringTable.Lookup(731150)].Value = ""; }
                    }
                }
            }
        }

        /// <summary>
        /// Stops at the first empty, editable cell outside the 731116, 731180 and ident columns and
        /// places the user in it for editing. This relies on grid rows keeping the same order as
        /// editTable rows.
        /// </summary>
        private void OnSaveClick(object sender, EventArgs e) // save
        {
            int rowIndex = 0;
            foreach (DataRow row in editTable.Rows)
            {
                foreach (DataColumn column in editTable.Columns)
                {
                    if (column.ColumnName != StringTable.Lookup(731116) && column.ColumnName != StringTable.Lookup(731180) && column.ColumnName != StringTable.Lookup(730971))
                    {
                        if (row[column.ColumnName].ToString() == "")
                        {
                            if (!grid.Rows[rowIndex].Cells[column.ColumnName].ReadOnly)
                            { grid.CurrentCell = grid.Rows[rowIndex].Cells[column.ColumnName]; grid.BeginEdit(false); return; }
                        }
                    }
                }
                rowIndex++; // goto next row
            }
            string xml;
            // An empty table is saved as a fixed lookup string instead of being serialised.
            if (editTable.Rows.Count == 0) { xml = StringTable.Lookup(731215); }
            else { xml = Api.DataTableToXmlString(editTable); }
            if (GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL)
            {
                // A failed primary write keeps the form open. After it succeeds, the user setting
                // is updated, and the secondary database is written without its result affecting
                // the close.
                if (!SaveToSql(xml, sqlConnection.Connection)) { return; }
                if (GlobalSettings.ItemHost.AppInfo != null && GlobalSettings.IsInitialized)
                {
                    Globals.CurrentUser[StringTable.Lookup(731226) + tableName] = xml;
                }
                if (GlobalSettings.ItemHost.AppInfo != null && GlobalSettings.ItemHost.AppInfo.HasSecondaryDatabase)
                {
                    using (TorlevikSqlConnection cnxthis = new TorlevikSqlConnection(GlobalSettings.Theme, true))
                    { if (cnxthis.Connection != null) { SaveToSql(xml, cnxthis.Connection); } }
                }
            }
            else
            {
                // The DBF path sends the same XML and user id through OleDb, where parameters are
                // matched by position, so the order of the two Add calls must follow the
                // placeholders in the command text.
                using (OleDbCommand cmdClassique = new OleDbCommand(StringTable.Lookup(731235) + tableName + StringTable.Lookup(731278), dbfConnection.Connection))
                {
                    cmdClassique.Parameters.Add(StringTable.Lookup(71318), OleDbType.LongVarChar, 999999).Value = xml;
                    cmdClassique.Parameters.Add(StringTable.Lookup(602089), OleDbType.Char, 10).Value = userId;
                    try { cmdClassique.ExecuteNonQuery(); }
                    catch (OleDbException msg) { MessageBox.Show(msg.Message); return; }
                }
            }
            IsSaved = true;
            Close();
        }

        /// <summary>
        /// Runs the table write with XML and user id parameters. Under Globals.IsMajuro with an sdk
        /// table, one statement per original ident is appended first. The same command is then
        /// reused with new text for every filtered edited row whose sdk row has a non-empty
        /// compiled assembly, so its parameters are cleared and rebuilt each time. It returns false
        /// at the first failed execution.
        /// </summary>
        private bool SaveToSql(string xml, SqlConnection connection)
        {
            string sql = StringTable.Lookup(731235) + tableName + StringTable.Lookup(731305);
            if (Globals.IsMajuro)
            {
                if (sdkTable != null)
                {
                    foreach (string ident in originalIdents)
                    {
                        sql += String.Format(StringTable.Lookup(731358), Api.UnquoteSql(ident));
                    }
                }
            }
            using (SqlCommand cmdSql = new SqlCommand(sql, connection))
            {
                cmdSql.Parameters.Add(StringTable.Lookup(601982), SqlDbType.Text).Value = xml;
                cmdSql.Parameters.Add(StringTable.Lookup(601991), SqlDbType.Char, 10).Value = userId;
                if (!Api.SqlExec(cmdSql)) { return false; }
                if (Globals.IsMajuro && sdkTable != null)
                {
                    cmdSql.CommandText = StringTable.Lookup(731439);
                    foreach (DataRow drmod in editTable.Select(StringTable.Lookup(731603)))
                    {
                        DataRow[] adrSoft = sdkTable.Select(String.Format(StringTable.Lookup(575566), Api.UnquoteSql(drmod[StringTable.Lookup(731632)].ToString())));
                        // Rows with no matching sdk row, a null assembly or a zero-length assembly
                        // are skipped.
                        if (adrSoft.Length > 0 && adrSoft[0][StringTable.Lookup(731099)] != DBNull.Value)
                        {
                            if (((byte[])adrSoft[0][StringTable.Lookup(731099)]).Length != 0)
                            {
                                cmdSql.Parameters.Clear();
                                cmdSql.Parameters.Add(StringTable.Lookup(90176), SqlDbType.Char).Value = adrSoft[0][StringTable.Lookup(20582)];
                                cmdSql.Parameters.Add(StringTable.Lookup(731653), SqlDbType.Char).Value = adrSoft[0][StringTable.Lookup(731090)];
                                cmdSql.Parameters.Add(StringTable.Lookup(731664), SqlDbType.VarChar).Value = adrSoft[0][StringTable.Lookup(20573)];
                                cmdSql.Parameters.Add(StringTable.Lookup(731675), SqlDbType.Image).Value = adrSoft[0][StringTable.Lookup(731099)];
                                if (!Api.SqlExec(cmdSql)) { return false; }
                            }
                        }
                    }
                }
            }
            return true;
        }

        private void OnAddRow(object sender, EventArgs e)
        {
            // Moving the current cell to column 0 of its own row ends any edit in progress before
            // the bound table changes.
            if (grid.CurrentCell != null) { grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[0]; }
            editTable.Rows.Add(editTable.NewRow());
        }

        /// <summary>
        /// Inserts above the current row. Table and grid indexes are assumed to line up, and
        /// nothing happens when no cell is current.
        /// </summary>
        private void OnInsertRow(object sender, EventArgs e)
        {
            if (grid.CurrentCell != null) { grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[0]; }
            if (grid.CurrentCell != null)
            {
                if (grid.CurrentCell.RowIndex >= 0)
                { editTable.Rows.InsertAt(editTable.NewRow(), grid.CurrentCell.RowIndex); }
            }
        }

        private void OnRemoveRow(object sender, EventArgs e)
        {
            if (grid.CurrentCell != null) { grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[0]; }
            if (grid.CurrentCell != null)
            {
                if (grid.CurrentCell.RowIndex >= 0)
                { editTable.Rows.RemoveAt(grid.CurrentCell.RowIndex); forceSave = true; }
            }
        }

        private void OnDeleteAll(object sender, EventArgs e)
        {
            if (grid.CurrentCell != null) { grid.CurrentCell = grid.Rows[grid.CurrentCell.RowIndex].Cells[0]; }
            // Clears every row only after a yes answer; like single removals, this is recorded
            // through forceSave.
            if (Dialogs.AnswerYesNo(Localizer.Translate(language, StringTable.Lookup(731694), StringTable.Lookup(731731), StringTable.Lookup(3694)), "", language))
            {
                editTable.Rows.Clear();
                forceSave = true;
            }
        }

        /// <summary>
        /// Order matters: a completed save suppresses the prompt even when forceSave is set.
        /// Otherwise any row still Added or Modified since the constructor's AcceptChanges counts
        /// as a change.
        /// </summary>
        private bool HasChanges()
        {
            if (IsSaved) { return false; }
            if (forceSave) { return true; }
            bool changed = false;
            foreach (DataRow dr2 in editTable.Rows)
            { if (dr2.RowState == DataRowState.Modified || dr2.RowState == DataRowState.Added) { changed = true; break; } }
            return changed;
        }

        /// <summary>
        /// Declining the question cancels the close, so the form stays open with its edits.
        /// </summary>
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            if (HasChanges()) { if (!Dialogs.AnswerYesNo(Api.Iif_langue(language, 8), "", language)) { e.Cancel = true; } }
        }

        /// <summary>
        /// Only one connection was created, so each close sits in its own try block so that the
        /// null one cannot stop the other from closing.
        /// </summary>
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            try { sqlConnection.Connection.Close(); }
            catch { };
            try { dbfConnection.Connection.Close(); }
            catch { };
        }

        /// <summary>
        /// Applies the same read-only rule as OnGridCellValidated to every row on each paint, so
        /// rows loaded or added without being validated get it as well. A lookup filter that throws
        /// leaves that row as it is.
        /// </summary>
        private void OnGridPaint(object sender, PaintEventArgs e)
        {
            int rowIndex = 0;
            foreach (DataRow row in editTable.Rows) // for each row to do
            {
                DataRow[] dra = null;
                try { dra = lookupTable.Select(StringTable.Lookup(729860) + row[StringTable.Lookup(730945)].ToString() + StringTable.Lookup(84284)); }
                catch { dra = null; }
                if (dra != null)
                {
                    if (dra.Length == 1)
                    {
                        grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].ReadOnly = !Convert.ToBoolean(dra[0][StringTable.Lookup(731161)]);
                        if (grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].ReadOnly)
                        { grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].Style.BackColor = Color.FromArgb(236, 233, 216); }
                        else { grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].Style.BackColor = Color.White; }
                        // Writes only when the value is null or not already blank, so repeated
                        // paints do not keep writing to the bound row.
                        if (grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].ReadOnly)
                        { if (grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].Value == null || grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].Value.ToString().Trim() != "") { grid.Rows[rowIndex].Cells[StringTable.Lookup(731150)].Value = ""; } }
                    }
                }
                rowIndex++; // goto next row
            }
        }
        #region Nettoyage
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        /// <summary>
        /// Designer-created controls: the grid, plus a bottom panel holding a drop-down button for
        /// the row actions and the save and cancel buttons.
        /// </summary>
        private IContainer components;
        private DataGridViewXPro grid;
        private BleuPro bottomPanel;
        private ButtonXPro rowsButton;
        private ButtonItemPro addRowItem;
        private ButtonItemPro insertRowItem;
        private ButtonItemPro removeRowItem;
        private ButtonXPro saveButton;
        private ButtonXPro cancelButton;
        private ButtonItemPro deleteAllItem;

        /// <summary>
        /// Rows can be added or removed only through the row menu items, because the grid's own add
        /// and delete are switched off; cell changes reach the form through the CellEnter,
        /// CellValidated and Paint handlers wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            DataGridViewCellStyle headerStyle = new System.Windows.Forms.DataGridViewCellStyle();
            DataGridViewCellStyle cellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.grid = new DataGridViewXPro(this.components);
            this.bottomPanel = new BleuPro();
            this.rowsButton = new ButtonXPro();
            this.addRowItem = new ButtonItemPro();
            this.insertRowItem = new ButtonItemPro();
            this.removeRowItem = new ButtonItemPro();
            this.deleteAllItem = new ButtonItemPro();
            this.saveButton = new ButtonXPro();
            this.cancelButton = new ButtonXPro();
            ((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // grid
            // 
            this.grid.AllowUserToAddRows = false;
            this.grid.AllowUserToDeleteRows = false;
            this.grid.AllowUserToOrderColumns = true;
            this.grid.AutoEnterPressedIgnoredColumns = null;
            this.grid.BackgroundColor = System.Drawing.Color.White;
            headerStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            headerStyle.BackColor = System.Drawing.SystemColors.Control;
            headerStyle.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            headerStyle.ForeColor = System.Drawing.SystemColors.WindowText;
            headerStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            headerStyle.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            headerStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.grid.ColumnHeadersDefaultCellStyle = headerStyle;
            this.grid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grid.ColumnWhereEnterSimulatesClick = null;
            cellStyle.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            cellStyle.BackColor = System.Drawing.SystemColors.Window;
            cellStyle.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            cellStyle.ForeColor = System.Drawing.SystemColors.ControlText;
            cellStyle.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            cellStyle.SelectionForeColor = System.Drawing.SystemColors.ControlText;
            cellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.grid.DefaultCellStyle = cellStyle;
            this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.grid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.grid.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(208)))), ((int)(((byte)(215)))), ((int)(((byte)(229)))));
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.MultiSelect = false;
            this.grid.Name = StringTable.Lookup(731772);
            this.grid.PrefUserName = null;
            this.grid.Size = new System.Drawing.Size(741, 291);
            this.grid.TabIndex = 0;
            this.grid.CellEnter += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnGridCellEnter);
            this.grid.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnGridCellValidated);
            this.grid.Paint += new System.Windows.Forms.PaintEventHandler(this.OnGridPaint);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.rowsButton);
            this.bottomPanel.Controls.Add(this.saveButton);
            this.bottomPanel.Controls.Add(this.cancelButton);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 291);
            this.bottomPanel.Name = StringTable.Lookup(189711);
            this.bottomPanel.PrefUserName = null;
            this.bottomPanel.Size = new System.Drawing.Size(741, 58);
            this.bottomPanel.TabIndex = 1;
            // 
            // rowsButton
            // 
            this.rowsButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.rowsButton.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rowsButton.Image = ImageResources.wadd32;
            this.rowsButton.Location = new System.Drawing.Point(31, 5);
            this.rowsButton.Name = StringTable.Lookup(731801);
            this.rowsButton.Size = new System.Drawing.Size(120, 48);
            this.rowsButton.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
            this.addRowItem,
            this.insertRowItem,
            this.removeRowItem,
            this.deleteAllItem});
            this.rowsButton.SubItemsExpandWidth = 16;
            this.rowsButton.TabIndex = 0;
            this.rowsButton.Text = StringTable.Lookup(3900);
            // 
            // addRowItem
            // 
            this.addRowItem.GlobalItem = false;
            this.addRowItem.Image = ImageResources.wadd16;
            this.addRowItem.Image32 = ImageResources.wadd32;
            this.addRowItem.Name = StringTable.Lookup(731834);
            this.addRowItem.Text = StringTable.Lookup(3900);
            this.addRowItem.TextE = StringTable.Lookup(731853);
            this.addRowItem.TextN = StringTable.Lookup(731870);
            this.addRowItem.Execute += new TorlevikUi.BoutonsPro.ButtonItemPro.ExecuteHandler(this.OnAddRow);
            // 
            // insertRowItem
            // 
            this.insertRowItem.GlobalItem = false;
            this.insertRowItem.Image = ImageResources.wins16;
            this.insertRowItem.Image32 = ImageResources.wins32;
            this.insertRowItem.Name = StringTable.Lookup(731899);
            this.insertRowItem.Text = StringTable.Lookup(3954);
            this.insertRowItem.TextE = StringTable.Lookup(731924);
            this.insertRowItem.TextN = StringTable.Lookup(731947);
            this.insertRowItem.Execute += new TorlevikUi.BoutonsPro.ButtonItemPro.ExecuteHandler(this.OnInsertRow);
            // 
            // removeRowItem
            // 
            this.removeRowItem.GlobalItem = false;
            this.removeRowItem.Image = ImageResources.wrem16;
            this.removeRowItem.Image32 = ImageResources.wrem32;
            this.removeRowItem.Name = StringTable.Lookup(731974);
            this.removeRowItem.Text = StringTable.Lookup(4010);
            this.removeRowItem.TextE = StringTable.Lookup(731999);
            this.removeRowItem.TextN = StringTable.Lookup(732022);
            this.removeRowItem.Execute += new TorlevikUi.BoutonsPro.ButtonItemPro.ExecuteHandler(this.OnRemoveRow);
            // 
            // deleteAllItem
            // 
            this.deleteAllItem.GlobalItem = false;
            this.deleteAllItem.Image = ImageResources.wdel16;
            this.deleteAllItem.Image32 = ImageResources.wdel32;
            this.deleteAllItem.Name = StringTable.Lookup(732051);
            this.deleteAllItem.Text = StringTable.Lookup(4068);
            this.deleteAllItem.TextE = StringTable.Lookup(732076);
            this.deleteAllItem.TextN = StringTable.Lookup(732109);
            this.deleteAllItem.Execute += new TorlevikUi.BoutonsPro.ButtonItemPro.ExecuteHandler(this.OnDeleteAll);
            // 
            // saveButton
            // 
            this.saveButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.saveButton.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.saveButton.Image = ImageResources.saveclose32;
            this.saveButton.Location = new System.Drawing.Point(392, 5);
            this.saveButton.Name = StringTable.Lookup(189769);
            this.saveButton.Size = new System.Drawing.Size(120, 48);
            this.saveButton.SubItemsExpandWidth = 16;
            this.saveButton.TabIndex = 2;
            this.saveButton.Text = StringTable.Lookup(4196);
            this.saveButton.TextE = StringTable.Lookup(189798);
            this.saveButton.TextN = StringTable.Lookup(189807);
            this.saveButton.Click += new System.EventHandler(this.OnSaveClick);
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Font = new System.Drawing.Font(StringTable.Lookup(189728), 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.cancelButton.Image = ImageResources.cancelclose32;
            this.cancelButton.Location = new System.Drawing.Point(229, 5);
            this.cancelButton.Name = StringTable.Lookup(189822);
            this.cancelButton.Size = new System.Drawing.Size(120, 48);
            this.cancelButton.SubItemsExpandWidth = 16;
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Text = StringTable.Lookup(84346);
            this.cancelButton.TextE = StringTable.Lookup(189855);
            this.cancelButton.TextN = StringTable.Lookup(189868);
            this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
            // 
            // TableEditorForm
            // 
            this.ClientSize = new System.Drawing.Size(741, 349);
            this.Controls.Add(this.grid);
            this.Controls.Add(this.bottomPanel);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(749, 383);
            this.Name = StringTable.Lookup(732152);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OnFormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnFormClosed);
            this.Resize += new System.EventHandler(this.OnFormResize);
            ((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
    #endregion
}
