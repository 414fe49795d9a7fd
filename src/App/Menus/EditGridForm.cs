/*
 * Loads the supplier table Tfournis into a grid where only the site, mail and market columns can
 * be edited, and writes those three fields back row by row on save. The constructor loads and
 * binds the data, then sets up the columns. The Save button sends one UPDATE per modified row and
 * sets the saved flag. FormClosing asks the user to confirm when there are unsaved edits, and
 * FormClosed closes the shared connection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using TorlevikUi.BoutonsPro;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi;

namespace App.Menus
{
    internal class EditGridForm : TransparentBackdropForm
    {
        /// <summary>
        /// Set to true only on the constructor's last line, so it stays false if the connection,
        /// query or binding failed.
        /// </summary>
        public bool IsLoaded;
        /// <summary>
        /// Each row's RowState is what HasChanges and the save loop use to find the user's edits.
        /// </summary>
        private DataTable dataTable;
        private TorlevikSqlConnection connection;
        private string language;
        /// <summary>
        /// Set only after every UPDATE succeeds, so the Close call that follows does not trigger
        /// the unsaved-changes prompt.
        /// </summary>
        private bool saved;
        private IContainer components;

        private DataGridView dataGridView1;
        private BleuPro blueBar1;
        private ButtonXPro buttonValidation;
        private ButtonXPro buttonAnnulation;

        internal EditGridForm(bool showOpenDetails)
        {
            language = GlobalSettings.PrimaryText;
            connection = new TorlevikSqlConnection(Api.JustPath(GlobalSettings.ExportFolder));

            // Returning here also skips InitializeComponent, so the form has no controls and
            // IsLoaded stays false.
            if (connection.Connection == null)
            {
                Dialogs.Stop(connection.LastError);
                return;
            }

            // Fmail is selected only when IsInitialized is true, which is why later code checks
            // Columns.Contains("Fmail") before using it.
            DataSet dataSet = Api.Zselect(connection, "SELECT Fcode,Fdesignation AS Fdesignation,Fidentifiant AS Fidentifiant" + (GlobalSettings.IsInitialized ? ",Fmail" : "") + ",Ftelephone,Fsite,FmajFermee,FmajOuverte,Fmarche FROM Tfournis ORDER BY Fdesignation");

            if (dataSet == null) return;

            dataTable = dataSet.Tables[0];
            Api.TrimEndDataTable(dataTable);
            // Accepting changes after trimming resets every row to Unchanged, so any changes the
            // trim made are not counted as user edits.
            dataTable.AcceptChanges();

            InitializeComponent();

            Text = Localizer.Translate(GlobalSettings.PrimaryText, "List suppliers-just", "Just", "Liste des fournisseurs-just");

            try
            {
                dataGridView1.DataSource = dataTable;
            }
            catch (Exception err)
            {
                Dialogs.Stop(err.Message);
                return;
            }

            // The grid builds its columns from the DataTable, so these names must match the
            // columns and aliases in the SELECT.
            dataGridView1.Columns["Fcode"].Width = 80;
            dataGridView1.Columns["Fdesignation"].Width = 200;
            dataGridView1.Columns["Ftelephone"].Width = 55;
            dataGridView1.Columns["Fsite"].Width = 200;

            // With these and the later read-only flags set, the visible editable columns are
            // Fsite, Fmail and Fmarche, which are the fields the UPDATE writes.
            dataGridView1.Columns["Fcode"].ReadOnly = true;
            dataGridView1.Columns["Fdesignation"].ReadOnly = true;
            dataGridView1.Columns["FmajFermee"].ReadOnly = true;
            dataGridView1.Columns["Ftelephone"].ReadOnly = true;

            dataGridView1.Columns["Fdesignation"].HeaderText = Localizer.Translate(language, "Designation", "Designação", "Désignation");
            dataGridView1.Columns["FmajFermee"].HeaderText = Localizer.Translate(language, "Details closed", "Details closed", "Détails fermées");
            dataGridView1.Columns["FmajFermee"].Width = 200;
            if (dataGridView1.Columns.Contains("Fidentifiant"))
            {
                dataGridView1.Columns["Fidentifiant"].HeaderText = Localizer.Translate(language, "Identifier", "Identificador", "Identifiant");
                dataGridView1.Columns["Fidentifiant"].Width = 200;
                dataGridView1.Columns["Fidentifiant"].ReadOnly = true;
            }
            dataGridView1.Columns["Ftelephone"].HeaderText = "Tél.";
            dataGridView1.Columns["Fsite"].HeaderText = Localizer.Translate(language, "Site", "Site", "Site");

            if (showOpenDetails)
            {
                dataGridView1.Columns["FmajOuverte"].HeaderText = Localizer.Translate(language, "Details open", "Details open", "Détails ouverts");
                dataGridView1.Columns["FmajOuverte"].ReadOnly = true;
            }
            else
            {
                dataGridView1.Columns["FmajOuverte"].Visible = false;
            }

            if (dataGridView1.Columns.Contains("Fmail"))
            {
                dataGridView1.Columns["Fmail"].HeaderText = Localizer.Translate(language, "E-mail", "E-mail", "Courriel");
                // Below 720 the column is hidden, and the save also writes false for it whatever
                // the cell holds.
                dataGridView1.Columns["Fmail"].Visible = GlobalSettings.MaxItems >= 720;
            }

            dataGridView1.Columns["Fmarche"].HeaderText = Localizer.Translate(language, "Market", "Grande público", "Marché");
            dataGridView1.Columns["Fmarche"].Visible = GlobalSettings.MaxItems >= 720;

            dataGridView1.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomCenter;

            // This loop must stay after every ReadOnly assignment, or a column made read-only
            // later would not be greyed.
            foreach (DataGridViewColumn column in dataGridView1.Columns)
            {
                if (column.ReadOnly)
                {
                    column.DefaultCellStyle.ForeColor = Color.DarkSlateGray;
                }
            }

            if (GlobalSettings.IsInitialized)
            {
                dataGridView1.CellFormatting += new DataGridViewCellFormattingEventHandler(dataGridView1_CellFormatting);
            }

            IsLoaded = true;
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex > -1)
            {
                if (e.ColumnIndex > -1)
                {
                    if (dataGridView1.Columns[e.ColumnIndex].Name != "Fsite")
                    {
                        // A DBNull value gives "" from ToString, so rows with a null or empty
                        // identifier are shown in italics in every column except Fsite.
                        if (dataGridView1.Rows[e.RowIndex].Cells["Fidentifiant"].Value.ToString() == "")
                        {
                            e.CellStyle.Font = new Font(e.CellStyle.Font, FontStyle.Italic);
                        }
                    }
                }
            }
        }

        private void EditGridForm_Resize(object sender, EventArgs e)
        {
            // Centers the two 120-px buttons with a 44-px gap between them. For example, Width 716
            // puts Cancel at 216 and Save at 380.
            buttonAnnulation.Left = (Width / 2) - 120 - 22;
            buttonValidation.Left = (Width / 2) + 22;
        }

        private void EditGridForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Focuses the first row's site cell. With no rows, Rows[0] throws and the catch
                // leaves the focus unchanged.
                dataGridView1.CurrentCell = dataGridView1.Rows[0].Cells["Fsite"];
            }
            catch
            {

            }
        }

        private void buttonAnnulation_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void buttonValidation_Click(object sender, EventArgs e)
        {
            // Asks for confirmation (message 9) when there are unsaved edits. Answering no leaves
            // the form open and writes nothing.
            if (HasChanges())
            {
                if (!Dialogs.AnswerYesNo(Api.Iif_langue(language, 9), "", language))
                {
                    return;
                }
            }

            // On the first SqlException the error is reported and the method returns. Rows already
            // updated stay written, saved stays false, and closing will prompt again.
            foreach (DataRow row in dataTable.Rows)
            {
                if (row.RowState == DataRowState.Modified)
                {
                    using (SqlCommand command = new SqlCommand("UPDATE Tfournis SET Fsite = @Fsite, Fmail = @Fmail, Fmarche = @Fmarche WHERE Fcode = @Fcode", connection.Connection))
                    {
                        command.Parameters.Add("@Fcode", SqlDbType.Char, 10).Value = row["Fcode"];
                        command.Parameters.Add("@Fsite", SqlDbType.VarChar, 200).Value = Api.Iif(row["Fsite"] == null, "", row["Fsite"].ToString());
                        // The && short-circuit means row["Fmail"] is read only when the column
                        // exists. Otherwise false is written.
                        command.Parameters.Add("@Fmail", SqlDbType.Bit).Value = GlobalSettings.MaxItems >= 720 && dataTable.Columns.Contains("Fmail") && Convert.ToBoolean(row["Fmail"]);
                        command.Parameters.Add("@Fmarche", SqlDbType.Bit).Value = GlobalSettings.MaxItems >= 720 && Convert.ToBoolean(row["Fmarche"]);

                        try
                        {
                            int nombreoperations = command.ExecuteNonQuery();
                        }
                        catch (SqlException err)
                        {
                            Api.Zstoperror("", command, err);
                            return;
                        }
                    }
                }
            }

            // The rows are still Modified because AcceptChanges is not called, so this flag is
            // what stops FormClosing from prompting.
            saved = true;
            Close();
        }

        private void EditGridForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // The empty catch also covers a null Connection left by the constructor's early
                // return.
                connection.Connection.Close();
            }
            catch
            {

            }
        }

        private bool HasChanges()
        {
            // After a successful save the rows keep their Modified state, so this check must come
            // first.
            if (saved) return false;

            bool modified = false;

            foreach (DataRow row in dataTable.Rows)
            {
                if (row.RowState == DataRowState.Modified)
                {
                    modified = true;
                    break;
                }
            }

            return modified;
        }

        private void EditGridForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (HasChanges())
            {
                // Answering no to message 8 cancels the close and keeps the edits in the grid.
                if (!Dialogs.AnswerYesNo(Api.Iif_langue(language, 8), "", language))
                {
                    e.Cancel = true;
                }
            }
        }

        private void EditGridForm_Paint(object sender, PaintEventArgs e)
        {
            // Runs on every repaint of the form whenever an AppInfo instance is present.
            if (GlobalSettings.ItemHost.AppInfo != null)
            {
                GlobalSettings.ItemHost.AppInfo.RaiseAppWindow();
            }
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
        /// The grid fills the form above a 58-px bar docked at the bottom that holds both buttons.
        /// The click and form event handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            dataGridView1 = new DataGridView();
            blueBar1 = new BleuPro();
            buttonValidation = new ButtonXPro();
            buttonAnnulation = new ButtonXPro();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.blueBar1.SuspendLayout();
            this.SuspendLayout();
            //
            // dataGridView1
            //
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 0);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(716, 282);
            this.dataGridView1.TabIndex = 0;
            //
            // blueBar1
            //
            this.blueBar1.Controls.Add(this.buttonValidation);
            this.blueBar1.Controls.Add(this.buttonAnnulation);
            this.blueBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.blueBar1.Location = new System.Drawing.Point(0, 282);
            this.blueBar1.Name = "blueBar1";
            this.blueBar1.PrefUserName = null;
            this.blueBar1.Size = new System.Drawing.Size(716, 58);
            this.blueBar1.TabIndex = 1;
            //
            // buttonValidation
            //
            this.buttonValidation.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonValidation.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonValidation.Image = global::App.Menus.ImageResources.saveclose32;
            this.buttonValidation.Location = new System.Drawing.Point(373, 5);
            this.buttonValidation.Name = "buttonValidation";
            this.buttonValidation.Size = new System.Drawing.Size(120, 48);
            this.buttonValidation.SubItemsExpandWidth = 16;
            this.buttonValidation.TabIndex = 1;
            this.buttonValidation.Text = "Valider";
            this.buttonValidation.TextE = "Save";
            this.buttonValidation.TextN = "Save";
            this.buttonValidation.Click += new System.EventHandler(this.buttonValidation_Click);
            //
            // buttonAnnulation
            //
            this.buttonAnnulation.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.buttonAnnulation.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAnnulation.Image = global::App.Menus.ImageResources.cancelclose32;
            this.buttonAnnulation.Location = new System.Drawing.Point(210, 5);
            this.buttonAnnulation.Name = "buttonAnnulation";
            this.buttonAnnulation.Size = new System.Drawing.Size(120, 48);
            this.buttonAnnulation.SubItemsExpandWidth = 16;
            this.buttonAnnulation.TabIndex = 0;
            this.buttonAnnulation.Text = "Annuler";
            this.buttonAnnulation.TextE = "Cancel";
            this.buttonAnnulation.TextN = "Cancel";
            this.buttonAnnulation.Click += new System.EventHandler(this.buttonAnnulation_Click);
            //
            // EditGridForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(716, 340);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.blueBar1);
            this.DoubleBuffered = true;
            this.Name = "EditGridForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Just";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.EditGridForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.EditGridForm_FormClosed);
            this.Load += new System.EventHandler(this.EditGridForm_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.EditGridForm_Paint);
            this.Resize += new System.EventHandler(this.EditGridForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.blueBar1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
    }
}
