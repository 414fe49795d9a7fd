using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using TorlevikUi;

namespace App.Menus
{
    /// <summary>The rows of a table as text, read only, with a title.</summary>
    internal class RowTextForm : TorlevikUi._BaseClasses.BaseForm2007
    {
        public RowTextForm(DataTable table, string title)
        {
            Text = title;
            ClientSize = new Size(700, 450);
            StringBuilder text = new StringBuilder();
            foreach (DataRow row in table.Rows)
            {
                for (int i = 0; i < table.Columns.Count; i++)
                    text.Append(i == 0 ? "" : "\t").Append(Convert.ToString(row[i]).TrimEnd());
                text.AppendLine();
            }
            TextBox box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, Text = text.ToString() };
            box.Font = new Font(FontFamily.GenericMonospace, 9f);
            Button close = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(box);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
        }
    }

    /// <summary>A list of rows to choose one from: a message above, OK and Cancel below.</summary>
    internal class SelectionListForm : TorlevikUi._BaseClasses.BaseForm2007
    {
        public DataSet data;
        public readonly Label messagePanel = new Label();
        protected readonly DataGridView grid = new DataGridView();

        protected SelectionListForm(DataSet data)
        {
            this.data = data;
            ClientSize = new Size(560, 400);
            Text = "Torlevik";
            messagePanel.Dock = DockStyle.Top;
            messagePanel.Height = 40;
            grid.Dock = DockStyle.Fill;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.MultiSelect = false;
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.DoubleClick += delegate { Choose(); };
            if (data != null)
                grid.DataSource = data.Tables[0];
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            Button cancel = new Button { Text = _Divers.Iif_langue(Globals.Langue, "Cancel", "Annuleren", "Annuler"), DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK" };
            ok.Click += delegate { Choose(); };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(buttons);
            Controls.Add(messagePanel);
            CancelButton = cancel;
        }

        protected DataRow SelectedRow
        {
            get { return grid.CurrentRow == null ? null : ((DataRowView)grid.CurrentRow.DataBoundItem).Row; }
        }

        void Choose()
        {
            if (SelectedRow == null)
                return;
            OnChosen(SelectedRow);
            DialogResult = DialogResult.OK;
        }

        protected virtual void OnChosen(DataRow row)
        {
        }
    }

    /// <summary>The dossiers of the central database (the query given); the one chosen is selectedName, as read (a padded
    /// char value, as SelectDatabase compares it with the rows).</summary>
    internal class UserListForm : SelectionListForm
    {
        public string selectedName = "";
        public string selectedVersion = "";

        public UserListForm(string query)
            : base(TorlevikApi.Api.Zselect(GlobalSettings.Theme, query))
        {
        }

        protected override void OnChosen(DataRow row)
        {
            DataColumnCollection columns = row.Table.Columns;
            selectedName = Convert.ToString(row[columns.Contains(StringTable.Lookup(20582)) ? columns.IndexOf(StringTable.Lookup(20582)) : 0]);
            foreach (DataColumn column in columns)
            {
                if (column.ColumnName.IndexOf("version", StringComparison.OrdinalIgnoreCase) >= 0)
                    selectedVersion = Convert.ToString(row[column]).Trim();
            }
        }
    }

    /// <summary>The other registered dossiers, to tick (Sel) as targets; selectedCode is where the source dossier given
    /// is (CheminSql in SQL mode, else Chemin), as the copies between dossiers read it.</summary>
    internal class ItemSelectionForm : SelectionListForm
    {
        public string selectedCode = "";

        public ItemSelectionForm(string dossier)
            : base(TorlevikApi.Api.Zselect(GlobalSettings.Theme, "SELECT CAST(0 AS bit) AS Sel, Id, Nom, Chemin, CheminSql FROM Dossiers ORDER BY Id"))
        {
            if (data == null)
                return;
            foreach (DataRow row in data.Tables[0].Select())
            {
                if (Convert.ToString(row["Id"]).Trim() != dossier.Trim())
                    continue;
                selectedCode = Convert.ToString(row[GlobalSettings.IsInitialized ? "CheminSql" : "Chemin"]).Trim();
                row.Delete();
            }
            data.AcceptChanges();
            foreach (DataColumn column in data.Tables[0].Columns)
                column.ReadOnly = column.ColumnName != "Sel";
            grid.ReadOnly = false;
        }
    }

    /// <summary>Chooses an image: a path typed or browsed (pathTextBox), or the image of the SDK kept (selectedPath).</summary>
    internal class ThumbnailPickerForm : TorlevikUi._BaseClasses.BaseForm2007
    {
        public readonly TextBox pathTextBox = new TextBox();
        public string selectedPath;
        readonly PictureBox preview = new PictureBox();

        public ThumbnailPickerForm(string sdkPath, string text)
        {
            selectedPath = sdkPath ?? "";
            Text = "Image";
            ClientSize = new Size(420, 300);
            pathTextBox.Text = text ?? "";
            pathTextBox.Bounds = new Rectangle(10, 10, 320, 22);
            Button browse = new Button { Text = "...", Bounds = new Rectangle(340, 9, 70, 24) };
            browse.Click += delegate
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif;*.ico" })
                {
                    if (dialog.ShowDialog(this) == DialogResult.OK)
                        pathTextBox.Text = dialog.FileName;
                }
            };
            pathTextBox.TextChanged += delegate { ShowPreview(pathTextBox.Text.Trim()); };
            preview.Bounds = new Rectangle(10, 42, 400, 210);
            preview.SizeMode = PictureBoxSizeMode.Zoom;
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(250, 262, 75, 28) };
            Button cancel = new Button { Text = _Divers.Iif_langue(Globals.Langue, "Cancel", "Annuleren", "Annuler"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(335, 262, 75, 28) };
            Controls.AddRange(new Control[] { pathTextBox, browse, preview, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ShowPreview(pathTextBox.Text.Trim() != "" ? pathTextBox.Text.Trim() : selectedPath);
        }

        void ShowPreview(string path)
        {
            try
            {
                preview.Image = System.IO.File.Exists(path) ? Image.FromFile(path) : null;
            }
            catch (OutOfMemoryException)
            {
                preview.Image = null;
            }
        }
    }
}
