using System;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace TorlevikUi.BoutonsPro
{
    /// <summary>A button with its text in three languages (Text French, TextE English, TextN Dutch).</summary>
    public class ButtonXPro : ButtonX
    {
        public string TextE = "";
        public string TextN = "";

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            Text = _BaseClasses.LanguageText.Pick(Text, TextE, TextN);
        }
    }

    /// <summary>A menu or ribbon button with its text in three languages, a large image and an Execute event.</summary>
    public class ButtonItemPro : ButtonItem
    {
        public delegate void ExecuteHandler(object sender, EventArgs e);

        public event ExecuteHandler Execute;

        public string TextE = "";
        public string TextN = "";
        public Image Image32;

        public override string Text
        {
            get { return _BaseClasses.LanguageText.Pick(base.Text, TextE, TextN); }
            set { base.Text = value; }
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (Execute != null)
                Execute(this, EventArgs.Empty);
        }
    }

    /// <summary>The blue band at the bottom of the screens, which holds their buttons.</summary>
    public class BleuPro : Panel
    {
        public string PrefUserName;

        public BleuPro()
        {
            BackColor = Color.FromArgb(191, 219, 255);
        }
    }
}

namespace TorlevikUi.GridPro
{
    public delegate void CellSuperClickHandler(object sender, DataGridViewCellEventArgs e);

    /// <summary>
    /// A grid whose cells answer a click, or the Enter key in the column named by ColumnWhereEnterSimulatesClick,
    /// with CellSuperClick.
    /// </summary>
    public class DataGridViewXPro : DevComponents.DotNetBar.Controls.DataGridViewX
    {
        public event CellSuperClickHandler CellSuperClick;

        public string[] AutoEnterPressedIgnoredColumns;
        public string ColumnWhereEnterSimulatesClick;
        public string PrefUserName;

        public DataGridViewXPro()
        {
        }

        public DataGridViewXPro(System.ComponentModel.IContainer container)
        {
            container.Add(this);
        }

        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            base.OnCellClick(e);
            if (CellSuperClick != null)
                CellSuperClick(this, e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Enter && CurrentCell != null && CellSuperClick != null
                && Columns[CurrentCell.ColumnIndex].Name == ColumnWhereEnterSimulatesClick)
            {
                CellSuperClick(this, new DataGridViewCellEventArgs(CurrentCell.ColumnIndex, CurrentCell.RowIndex));
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
    }

    /// <summary>A column of image buttons; before each cell is drawn, BeforeCellPaint may disable (hide) its button.</summary>
    public class DataGridViewHidableButtonXColumn : DataGridViewButtonColumn
    {
        public event EventHandler<DevComponents.DotNetBar.Controls.BeforeCellPaintEventArgs> BeforeCellPaint;

        public Image Image;
        public bool Enabled = true;

        public DataGridViewHidableButtonXColumn()
        {
            CellTemplate = new HidableButtonCell();
        }

        class HidableButtonCell : DataGridViewButtonCell
        {
            protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState,
                object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
            {
                DataGridViewHidableButtonXColumn column = (DataGridViewHidableButtonXColumn)OwningColumn;
                if (column.BeforeCellPaint != null)
                    column.BeforeCellPaint(column, new DevComponents.DotNetBar.Controls.BeforeCellPaintEventArgs(rowIndex, ColumnIndex));
                if (!column.Enabled)
                {
                    base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle,
                        paintParts & ~(DataGridViewPaintParts.ContentForeground | DataGridViewPaintParts.ContentBackground));
                    return;
                }
                base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
                if (column.Image != null)
                    graphics.DrawImage(column.Image, cellBounds.X + (cellBounds.Width - column.Image.Width) / 2, cellBounds.Y + (cellBounds.Height - column.Image.Height) / 2);
            }
        }
    }
}
