using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using TorlevikApi;

namespace TorlevikUi._BaseClasses
{
    /// <summary>The text of a control in the user's language: Text is French (the default), TextE English, TextN Dutch.</summary>
    internal static class LanguageText
    {
        internal static string Pick(string french, string english, string dutch)
        {
            string text = _Divers.Iif_langue(Globals.Langue, english, dutch, french);
            return string.IsNullOrEmpty(text) ? french : text;
        }
    }

    /// <summary>A label with its text in three languages.</summary>
    public class TorlevikLabelX : LabelX
    {
        public string Text0 = "";
        public string TextE = "";
        public string TextN = "";

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Text = LanguageText.Pick(Text, TextE, TextN);
        }
    }

    /// <summary>A check box bound to a column (Source), with its text in three languages.</summary>
    public class BindableCheckBox : CheckBoxX
    {
        public string Source = "";
        public string TextE = "";
        public string TextN = "";

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Text = LanguageText.Pick(Text, TextE, TextN);
        }
    }

    /// <summary>A text box holding a folder, with a button that opens a folder dialog.</summary>
    public class BindableTextBoxDirectory : TextBoxX
    {
        public string DialogPrompt = "";
        public string InitialDirectory = "";

        public BindableTextBoxDirectory()
        {
            ButtonCustomClick += delegate
            {
                string folder = Dialogs.GetDir(Text.Trim() != "" ? Text.Trim() : InitialDirectory, DialogPrompt);
                if (folder != "")
                    Text = Api.AddBS(folder);
            };
        }
    }

    /// <summary>A text box holding a file, with a button that opens a file dialog for the extensions allowed.</summary>
    public class BindableTextBoxFile : TextBoxX
    {
        public string DialogPrompt = "";
        public string InitialDirectory = "";
        public string[] Extensions = new string[0];

        public BindableTextBoxFile()
        {
            ButtonCustomClick += delegate
            {
                using (OpenFileDialog dialog = new OpenFileDialog())
                {
                    dialog.Title = DialogPrompt;
                    dialog.InitialDirectory = InitialDirectory;
                    if (Extensions.Length > 0)
                        dialog.Filter = string.Join("|", Array.ConvertAll(Extensions, x => x + "|*." + x.TrimStart('.', '*')));
                    if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                        Text = dialog.FileName;
                }
            };
        }
    }

    public class TorlevikDateTimeInput : DevComponents.Editors.DateTimeAdv.DateTimeInput
    {
    }

    /// <summary>An integer input whose value is changed only by typing (no spin step unless set).</summary>
    public class IntegerInputReadOnly : DevComponents.Editors.IntegerInput
    {
    }

    public class TabControl : DevComponents.DotNetBar.TabControl
    {
    }

    /// <summary>A list view that disables a button (ButtonOkToDisable) while no item is checked.</summary>
    public class TorlevikListViewEx : ListViewEx
    {
        public Control ButtonOkToDisable;

        protected override void OnItemChecked(ItemCheckedEventArgs e)
        {
            base.OnItemChecked(e);
            if (ButtonOkToDisable != null)
                ButtonOkToDisable.Enabled = CheckedItems.Count > 0;
        }
    }

    /// <summary>An entry of a combo box: its text (Description) and its value (Id).</summary>
    public class TorlevikComboItem
    {
        public TorlevikComboItem(string description, string id)
        {
            Description = description;
            Id = id;
        }

        public string Description { get; set; }

        public string Id { get; set; }

        public override string ToString()
        {
            return Description;
        }
    }

    public enum LineOrientation { Horizontal, Vertical }

    /// <summary>A separating line, across or down the middle of the control.</summary>
    public class TorlevikLine : Control
    {
        Color lineColor = Color.Gray;
        LineOrientation orientation;

        public TorlevikLine()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
        }

        public Color LineColor
        {
            get { return lineColor; }
            set { lineColor = value; Invalidate(); }
        }

        public LineOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (Pen pen = new Pen(lineColor))
            {
                if (orientation == LineOrientation.Vertical)
                    e.Graphics.DrawLine(pen, Width / 2, 0, Width / 2, Height);
                else
                    e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
            }
        }
    }

    /// <summary>A small arrow button that copies the value of Control1 into Control2.</summary>
    public class TransferValue : Control
    {
        public Control Control1;
        public Control Control2;

        public TransferValue()
        {
            Cursor = Cursors.Hand;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int middle = Height / 2;
            e.Graphics.FillPolygon(SystemBrushes.ControlDarkDark, new[] { new Point(2, middle - 4), new Point(Width - 3, middle), new Point(2, middle + 4) });
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (Control1 == null || Control2 == null)
                return;
            TorlevikDateTimeInput from = Control1 as TorlevikDateTimeInput;
            TorlevikDateTimeInput to = Control2 as TorlevikDateTimeInput;
            if (from != null && to != null)
                to.Value = from.Value;
            else
                Control2.Text = Control1.Text;
        }
    }

    /// <summary>A list of usual periods; choosing one sets the two date inputs.</summary>
    public class ListDates : UserControl
    {
        public TorlevikDateTimeInput TorlevikDateTimeInput1;
        public TorlevikDateTimeInput TorlevikDateTimeInput2;
        readonly ListBox list = new ListBox();

        public ListDates()
        {
            list.Dock = DockStyle.Fill;
            list.IntegralHeight = false;
            list.Items.AddRange(new object[]
            {
                Period("Today", "Vandaag", "Aujourd'hui"), Period("This month", "Deze maand", "Ce mois"),
                Period("Last month", "Vorige maand", "Le mois passé"), Period("This year", "Dit jaar", "Cette année"),
                Period("Last year", "Vorig jaar", "L'année passée"), Period("All", "Alles", "Tout")
            });
            list.SelectedIndexChanged += delegate { Apply(list.SelectedIndex); };
            Controls.Add(list);
        }

        static string Period(string english, string dutch, string french)
        {
            return _Divers.Iif_langue(Globals.Langue, english, dutch, french);
        }

        void Apply(int index)
        {
            if (TorlevikDateTimeInput1 == null || TorlevikDateTimeInput2 == null || index < 0)
                return;
            DateTime today = DateTime.Today;
            DateTime month = new DateTime(today.Year, today.Month, 1);
            DateTime[][] ranges =
            {
                new[] { today, today },
                new[] { month, month.AddMonths(1).AddDays(-1) },
                new[] { month.AddMonths(-1), month.AddDays(-1) },
                new[] { new DateTime(today.Year, 1, 1), new DateTime(today.Year, 12, 31) },
                new[] { new DateTime(today.Year - 1, 1, 1), new DateTime(today.Year - 1, 12, 31) },
                new[] { new DateTime(1900, 1, 1), new DateTime(2099, 12, 31) }
            };
            TorlevikDateTimeInput1.Value = ranges[index][0];
            TorlevikDateTimeInput2.Value = ranges[index][1];
        }
    }

    /// <summary>
    /// A background worker that runs its work to the end before its constructor returns, keeping the window alive;
    /// Tag* carry the results. With the standard handlers, progress advances the progress window and the end
    /// closes it.
    /// </summary>
    public class ExclusiveBackgroundWorker : System.ComponentModel.BackgroundWorker
    {
        public enum StandardProgressChangedEnum { None, Max }

        public enum StandardRunWorkerCompletedEnum { None, Min17 }

        public System.Data.DataSet TagDataSet;
        public bool TagBool;
        public string TagString = "";

        public ExclusiveBackgroundWorker(System.ComponentModel.DoWorkEventHandler work)
            : this(null, work, StandardProgressChangedEnum.None, StandardRunWorkerCompletedEnum.None)
        {
        }

        public ExclusiveBackgroundWorker(object argument, System.ComponentModel.DoWorkEventHandler work, StandardProgressChangedEnum progress, StandardRunWorkerCompletedEnum completed)
        {
            WorkerReportsProgress = true;
            DoWork += work;
            if (progress == StandardProgressChangedEnum.Max)
                ProgressChanged += delegate(object sender, System.ComponentModel.ProgressChangedEventArgs e) { Progress.ProgressIncrement(e.ProgressPercentage); };
            RunWorkerCompleted += delegate(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
            {
                if (completed == StandardRunWorkerCompletedEnum.Min17)
                    Progress.ProgressDestroy();
                if (e.Error != null)
                    Dialogs.ShowException("", e.Error);
            };
            RunWorkerAsync(argument);
            while (IsBusy)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }
    }
}
