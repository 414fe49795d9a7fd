using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi._Dialogs;

namespace TorlevikUi
{
    /// <summary>The library's modal dialogs: messages, questions and prompts.</summary>
    public static class Dialogs
    {
        public enum DrivesEnum { Local, Network }

        /// <summary>When set, the messages are not shown (a batch is running).</summary>
        public static bool StopBufferMessages;

        static string Caption
        {
            get { return "Torlevik"; }
        }

        static string Text(string english, string dutch, string french)
        {
            return _Divers.Iif_langue(Globals.Langue, english, dutch, french);
        }

        public static void Stop(string message)
        {
            if (!StopBufferMessages)
                MessageBox.Show(Globals.iw, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Stop);
        }

        public static void Info(string message)
        {
            if (!StopBufferMessages)
                MessageBox.Show(Globals.iw, message, Caption, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void ShowException(string message, Exception exception)
        {
            Stop(message + Environment.NewLine + Environment.NewLine + exception.Message);
        }

        public static bool AnswerYesNo(string message)
        {
            return AnswerYesNo(message, Caption, Globals.Langue);
        }

        public static bool AnswerYesNo(string message, string title, ApiLangues lang)
        {
            return AnswerYesNo(message, title, lang.ToString());
        }

        public static bool AnswerYesNo(string message, string title, string lang)
        {
            return Answer3Buttons(message, title, _Divers.Iif_langue(lang, "Yes", "Ja", "Oui"), _Divers.Iif_langue(lang, "No", "Nee", "Non"), null, false, false, false) == 1;
        }

        public static bool AnswerOkCancel(string message)
        {
            return Answer3Buttons(message, Caption, "OK", Text("Cancel", "Annuleren", "Annuler"), null, false, false, false) == 1;
        }

        /// <summary>1 = yes, 2 = no, 3 = cancel.</summary>
        public static int AnswerYesNoCancel(string message)
        {
            return Answer3Buttons(message, Caption, Text("Yes", "Ja", "Oui"), Text("No", "Nee", "Non"), Text("Cancel", "Annuleren", "Annuler"), false, false, false);
        }

        public static int Answer3Buttons(string message, string button1, string button2, string button3)
        {
            return Answer3Buttons(message, Caption, button1, button2, button3, false, false, false);
        }

        /// <summary>The number (1, 2, 3) of the button pressed; closing the dialog counts as the last button.</summary>
        public static int Answer3Buttons(string message, string title, string button1, string button2, string button3, bool disable1, bool disable2, bool disable3)
        {
            using (PromptForm form = new PromptForm(message, title))
            {
                string[] texts = { button1, button2, button3 };
                bool[] disabled = { disable1, disable2, disable3 };
                int last = 0;
                for (int i = 0; i < 3; i++)
                {
                    if (texts[i] == null)
                        continue;
                    Button button = form.AddButton(texts[i], DialogResult.None);
                    button.Enabled = !disabled[i];
                    int number = i + 1;
                    last = number;
                    button.Click += delegate { form.Answer = number; form.DialogResult = DialogResult.OK; };
                }
                form.Answer = last;
                form.ShowDialog(Globals.iw);
                return form.Answer;
            }
        }

        public static string AskString(string prompt, string initial)
        {
            return AskString(prompt, "", Globals.Langue.ToString(), initial, false, -1, false);
        }

        public static string AskString(string prompt, string initial, bool upper, int maxLength)
        {
            return AskString(prompt, "", Globals.Langue.ToString(), initial, upper, maxLength, false);
        }

        /// <summary>A line of text; "" when the user cancels. A password character hides what is typed.</summary>
        public static string AskString(string prompt, string title, string lang, string initial, bool upper, int maxLength, bool allowEmpty, char passwordChar = '\0', int width = 0)
        {
            using (PromptForm form = new PromptForm(prompt, title))
            {
                TextBox box = new TextBox();
                box.Text = initial ?? "";
                if (upper)
                    box.CharacterCasing = CharacterCasing.Upper;
                if (maxLength > 0)
                    box.MaxLength = maxLength;
                if (passwordChar != '\0')
                    box.PasswordChar = passwordChar;
                form.AddInput(box, width);
                form.AddOkCancel(lang);
                return form.ShowDialog(Globals.iw) == DialogResult.OK ? box.Text : "";
            }
        }

        /// <summary>A number; double.MinValue when the user cancels.</summary>
        public static double AskDouble(string prompt, double initial, string picture)
        {
            while (true)
            {
                string text = AskString(prompt, initial.ToString(CultureInfo.CurrentCulture));
                if (text == "")
                    return double.MinValue;
                double value;
                if (double.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
                    return value;
            }
        }

        /// <summary>A range of two numbers (from, to) between min and max; null when the user cancels.</summary>
        public static long[] AskInt64s(string prompt, long from, long to, long min, long max)
        {
            using (PromptForm form = new PromptForm(prompt, Caption))
            {
                NumericUpDown first = new NumericUpDown { Minimum = min, Maximum = max, Value = Math.Max(min, Math.Min(from, max)) };
                NumericUpDown second = new NumericUpDown { Minimum = min, Maximum = max, Value = Math.Max(min, Math.Min(to, max)) };
                form.AddInput(first, 0);
                form.AddInput(second, 0);
                form.AddOkCancel(Globals.Langue.ToString());
                if (form.ShowDialog(Globals.iw) != DialogResult.OK)
                    return null;
                return new long[] { (long)first.Value, (long)second.Value };
            }
        }

        /// <summary>A date and time; DateTime.MinValue when the user cancels.</summary>
        public static DateTime AskDatetime(string prompt)
        {
            using (PromptForm form = new PromptForm(prompt, Caption))
            {
                DateTimePicker picker = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern };
                form.AddInput(picker, 0);
                form.AddOkCancel(Globals.Langue.ToString());
                return form.ShowDialog(Globals.iw) == DialogResult.OK ? picker.Value : DateTime.MinValue;
            }
        }

        /// <summary>A range of dates (start, end); null when the user cancels.</summary>
        public static DateTime[] AskDates(string prompt, DateTime start, DateTime end)
        {
            using (PromptForm form = new PromptForm(prompt, Caption))
            {
                DateTimePicker first = new DateTimePicker { Format = DateTimePickerFormat.Short, Value = start };
                DateTimePicker second = new DateTimePicker { Format = DateTimePickerFormat.Short, Value = end };
                form.AddInput(first, 0);
                form.AddInput(second, 0);
                form.AddOkCancel(Globals.Langue.ToString());
                if (form.ShowDialog(Globals.iw) != DialogResult.OK)
                    return null;
                return new DateTime[] { first.Value.Date, second.Value.Date };
            }
        }

        /// <summary>A row of the table, chosen in a drop-down list; null when the user cancels.</summary>
        public static DialogAskComboRet AskCombo(string prompt, DataTable table, string displayColumn, string idColumn)
        {
            using (PromptForm form = new PromptForm(prompt, Caption))
            {
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                foreach (DataRow row in table.Rows)
                    combo.Items.Add(new DialogAskComboRet(row[idColumn].ToString().TrimEnd(), row[displayColumn].ToString().TrimEnd()));
                if (combo.Items.Count > 0)
                    combo.SelectedIndex = 0;
                form.AddInput(combo, 0);
                form.AddOkCancel(Globals.Langue.ToString());
                if (form.ShowDialog(Globals.iw) != DialogResult.OK)
                    return null;
                return (DialogAskComboRet)combo.SelectedItem;
            }
        }

        public static string AskList(string prompt, string title, DataTable table)
        {
            return AskList(prompt, title, Globals.Langue.ToString(), "", null, table, false, false, false);
        }

        /// <summary>The value of the first column of the row chosen (its second column is shown); "" when cancelled.</summary>
        public static string AskList(string prompt, string title, string lang, string initial, object owner, DataTable table, bool multiSelect, bool sorted, bool autoSize)
        {
            using (PromptForm form = new PromptForm(prompt, title))
            {
                ListBox list = new ListBox { Height = 160, Sorted = sorted };
                int display = table.Columns.Count > 1 ? 1 : 0;
                foreach (DataRow row in table.Rows)
                {
                    DialogAskComboRet item = new DialogAskComboRet(row[0].ToString().TrimEnd(), row[display].ToString().TrimEnd());
                    list.Items.Add(item);
                    if (item.Id == initial)
                        list.SelectedItem = item;
                }
                if (list.SelectedIndex < 0 && list.Items.Count > 0)
                    list.SelectedIndex = 0;
                list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
                form.AddInput(list, 0);
                form.AddOkCancel(lang);
                if (form.ShowDialog(Globals.iw) != DialogResult.OK || list.SelectedItem == null)
                    return "";
                return ((DialogAskComboRet)list.SelectedItem).Id;
            }
        }

        /// <summary>A sequence (journal) code for the menu's document type, proposed as typed; "" when cancelled.</summary>
        public static string AskSeqForMenu(string prompt, string style, string lang, string code)
        {
            return AskString(prompt, "", lang, code, true, 10, false).Trim();
        }

        /// <summary>A sequence (journal) code of one type; "" when cancelled.</summary>
        public static string AskSeqOneType(string prompt, string type)
        {
            return AskString(prompt + Environment.NewLine + type, "", true, 10).Trim();
        }

        /// <summary>A range of two periods (from, to); null when cancelled.</summary>
        public static DialogAskComboRet[] AskPeriods(string prompt)
        {
            using (PromptForm form = new PromptForm(prompt, Caption))
            {
                TextBox first = new TextBox();
                TextBox second = new TextBox();
                form.AddInput(first, 0);
                form.AddInput(second, 0);
                form.AddOkCancel(Globals.Langue.ToString());
                if (form.ShowDialog(Globals.iw) != DialogResult.OK || first.Text.Trim() == "" || second.Text.Trim() == "")
                    return null;
                return new DialogAskComboRet[] { new DialogAskComboRet(first.Text.Trim(), first.Text.Trim()), new DialogAskComboRet(second.Text.Trim(), second.Text.Trim()) };
            }
        }

        public static DrivesEnum AskDriveType()
        {
            return Answer3Buttons(Text("Where is the file?", "Waar staat het bestand?", "Où se trouve le fichier ?"), Caption,
                Text("On this computer", "Op deze computer", "Sur cet ordinateur"), Text("On the server", "Op de server", "Sur le serveur"), null, false, false, false) == 2
                ? DrivesEnum.Network : DrivesEnum.Local;
        }

        /// <summary>A file chosen in an open-file dialog; "" when cancelled.</summary>
        public static string GetFile(string title, string filter, string extension, bool save, string lang, int version, string directory)
        {
            using (FileDialog dialog = save ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
            {
                dialog.Title = title;
                string ext = (extension ?? "").TrimStart('.');
                dialog.Filter = (string.IsNullOrEmpty(filter) ? ext : filter) + "|*." + (ext == "" ? "*" : ext);
                dialog.DefaultExt = ext;
                dialog.InitialDirectory = directory;
                return dialog.ShowDialog(Globals.iw) == DialogResult.OK ? dialog.FileName : "";
            }
        }

        /// <summary>A file of the dossier's SQL file store, by its path there; "" when cancelled.</summary>
        public static string GetSqlFile(string prompt, Api.SqlFilePathRoots root, string[] extensions)
        {
            return AskString(prompt + Environment.NewLine + root + " (" + string.Join(", ", extensions) + ")", "").Trim();
        }

        /// <summary>A folder chosen in a folder dialog; "" when cancelled.</summary>
        public static string GetDir(string start, string title)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = title;
                dialog.SelectedPath = start;
                return dialog.ShowDialog(Globals.iw) == DialogResult.OK ? dialog.SelectedPath : "";
            }
        }
    }
}

namespace TorlevikUi._Dialogs
{
    /// <summary>A row chosen in a list: its key and its text.</summary>
    public class DialogAskComboRet
    {
        public string Id;
        public string Text;

        public DialogAskComboRet(string id, string text)
        {
            Id = id;
            Text = text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>The small modal dialog behind the prompts: a message, input controls and a row of buttons.</summary>
    internal class PromptForm : Form
    {
        readonly Label label;
        readonly List<Control> inputs = new List<Control>();
        readonly List<Button> buttons = new List<Button>();
        internal int Answer;

        internal PromptForm(string message, string title)
        {
            Text = string.IsNullOrEmpty(title) ? "Torlevik" : title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            label = new Label { Text = message };
            Controls.Add(label);
        }

        internal void AddInput(Control control, int width)
        {
            control.Width = width > 0 ? width : 300;
            inputs.Add(control);
            Controls.Add(control);
        }

        internal Button AddButton(string text, DialogResult result)
        {
            Button button = new Button { Text = text, DialogResult = result, AutoSize = true, MinimumSize = new Size(80, 0) };
            buttons.Add(button);
            Controls.Add(button);
            return button;
        }

        internal void AddOkCancel(string lang)
        {
            AcceptButton = AddButton("OK", DialogResult.OK);
            CancelButton = AddButton(_Divers.Iif_langue(lang, "Cancel", "Annuleren", "Annuler"), DialogResult.Cancel);
        }

        /// <summary>Lays out top-down (Mono's nested auto-sized panels lose controls): the wrapped message, the inputs, the buttons centred in a row.</summary>
        protected override void OnLoad(EventArgs e)
        {
            label.Bounds = new Rectangle(new Point(12, 12), TextRenderer.MeasureText(label.Text, label.Font, new Size(460, 0), TextFormatFlags.WordBreak));
            int width = label.Width;
            int y = label.Bottom + 12;
            foreach (Control input in inputs)
            {
                input.Location = new Point(12, y);
                y += input.Height + 6;
                width = Math.Max(width, input.Width);
            }
            int row = -6;
            foreach (Button button in buttons)
                row += button.Width + 6;
            width = Math.Max(width, row);
            int x = 12 + (width - row) / 2;
            foreach (Button button in buttons)
            {
                button.Location = new Point(x, y + 4);
                x += button.Width + 6;
            }
            ClientSize = new Size(width + 24, y + 4 + buttons[0].Height + 12);
            base.OnLoad(e);
        }
    }

    /// <summary>An SQL error, in the user's words, with a button for its details.</summary>
    public class DialogSqlError : _BaseClasses.BaseForm2007
    {
        public DialogSqlError(string title, string exceptionMessage, string smartMessage, string localMessage)
        {
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(480, 200);
            TextBox box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Bounds = new Rectangle(10, 10, 460, 140) };
            box.Text = string.IsNullOrEmpty(smartMessage) ? exceptionMessage : smartMessage;
            if (!string.IsNullOrEmpty(localMessage))
                box.Text += Environment.NewLine + localMessage;
            Button details = new Button { Text = "Details", DialogResult = DialogResult.Yes, Bounds = new Rectangle(300, 160, 80, 28) };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(390, 160, 80, 28) };
            Controls.Add(box);
            Controls.Add(details);
            Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = ok;
        }
    }

    /// <summary>The whole of an SQL error: messages, exception and the command that failed.</summary>
    public class DialogSqlErrorDetails : _BaseClasses.BaseForm2007
    {
        public DialogSqlErrorDetails(string title, string exceptionMessage, string smartMessage, string localMessage, Exception exception, object command)
        {
            Text = title;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 420);
            TextBox box = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill };
            box.Text = string.Join(Environment.NewLine, new[] { smartMessage, localMessage, exceptionMessage, "", command is System.Data.SqlClient.SqlCommand ? ((System.Data.SqlClient.SqlCommand)command).CommandText : Convert.ToString(command), "", exception == null ? "" : exception.ToString() });
            Button close = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(box);
            Controls.Add(close);
            AcceptButton = close;
            CancelButton = close;
        }
    }
}
