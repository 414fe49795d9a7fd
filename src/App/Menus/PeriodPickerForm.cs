/*
 * Shows a modal dialog for choosing a date range, a period from a server-loaded list and a
 * threshold. The constructor builds the controls and then overrides their defaults with a title,
 * default dates and a threshold from global parameters. The Load handler fills the period list,
 * and OK closes the dialog only once a period is selected.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi._BaseClasses;

namespace App.Menus
{
	public class PeriodPickerForm : TorlevikUi._BaseClasses.BaseForm2007
	{
		// Fields
		private IContainer components;
		protected internal ButtonX CancelBtn;
		protected internal ButtonX OkButton;
		protected internal PanelEx HeaderPanel;
		private PictureBox iconPicture;
		internal TorlevikDateTimeInput StartDate;
		internal TorlevikDateTimeInput EndDate;
		internal ComboBoxEx PeriodCombo;
		private ListDates listDates;
		private TorlevikLabelX thresholdLabel;
		internal IntegerInputReadOnly ThresholdInput;
		private TorlevikLine separatorLine;
		private TransferValue transferValue;

		// Methods
		public PeriodPickerForm(string title)
		{
			// Must run first, since every control used below is created here and the later
			// assignments override the values set there.
			this.InitializeComponent();
			this.iconPicture.Image = _Divers.GetSystemImageQuestion();
			_Divers.ChangeForeColor(this.HeaderPanel);
			this.HeaderPanel.Text = title;
			this.CancelBtn.Text = Api.Iif_langue(GlobalSettings.PrimaryText, 1);
			this.StartDate.Value = new DateTime(0x76c, 1, 1);
			this.EndDate.Value = new DateTime(0x833, 12, 0x1f);
			// Multiplies the parameter by ten and caps it at 300: a parameter of 12 gives 120, and
			// 45 gives 300.
			this.ThresholdInput.Value = Api.Min(Api.ValSafeInt(Globals.Params[StringTable.Lookup(0x31ec8)]) * 10, 300);
		}

		private void PeriodPickerForm_Load(object sender, EventArgs e)
		{
			DataSet set = Api.Zselect(GlobalSettings.ServerAddress, StringTable.Lookup(0x31edd));
			if (set == null)
			{
				// With no result set, OK stays disabled, so the dialog can only be cancelled.
				this.OkButton.Enabled = false;
			}
			else
			{
				Api.TrimEndDataTable(set.Tables[0]);
				DataRowCollection rows = set.Tables[0].Rows;
				string[] values = new string[2];
				values[0] = "";
				values[1] = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(0x31f36), StringTable.Lookup(0x31f45), StringTable.Lookup(0x31f58));
				// Appends one extra row after the server rows, holding an empty string and a
				// localized label.
				rows.Add(values);
				this.PeriodCombo.DisplayMember = StringTable.Lookup(0x254dc);
				this.PeriodCombo.ValueMember = StringTable.Lookup(0x5066);
				this.PeriodCombo.DataSource = set.Tables[0];
				// Preselects any entry whose value is the empty string.
				this.PeriodCombo.SelectedValue = "";
			}
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			if (this.PeriodCombo.SelectedValue == null)
			{
				// With nothing selected, the dialog stays open and focus moves to the combo.
				_Divers.FocusError(this.PeriodCombo);
			}
			else
			{
				// Setting DialogResult closes a modal form; Cancel closes it through
				// CancelBtn.DialogResult instead.
				base.DialogResult = DialogResult.OK;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both transferValue and listDates are wired to StartDate and EndDate here, and Load later
		/// replaces the combo's DisplayMember.
		/// </summary>
		private void InitializeComponent()
		{
			this.HeaderPanel = new PanelEx();
			this.iconPicture = new PictureBox();
			this.CancelBtn = new ButtonX();
			this.OkButton = new ButtonX();
			this.transferValue = new TransferValue();
			this.StartDate = new TorlevikDateTimeInput();
			this.EndDate = new TorlevikDateTimeInput();
			this.listDates = new ListDates();
			this.separatorLine = new TorlevikLine();
			this.PeriodCombo = new ComboBoxEx();
			this.thresholdLabel = new TorlevikLabelX();
			this.ThresholdInput = new IntegerInputReadOnly();
			((ISupportInitialize) this.iconPicture).BeginInit();
			((ISupportInitialize) this.StartDate).BeginInit();
			((ISupportInitialize) this.EndDate).BeginInit();
			((ISupportInitialize) this.ThresholdInput).BeginInit();
			base.SuspendLayout();
			this.HeaderPanel.AntiAlias = false;
			this.HeaderPanel.CanvasColor = SystemColors.Control;
			this.HeaderPanel.Location = new Point(0x35, 0x11);
			this.HeaderPanel.Name = StringTable.Lookup(0x2e5d8);
			this.HeaderPanel.Size = new Size(0x1d7, 0x35);
			this.HeaderPanel.Style.Border = eBorderType.SingleLine;
			this.HeaderPanel.Style.BorderWidth = 0;
			this.HeaderPanel.Style.ForeColor.ColorSchemePart = eColorSchemePart.ItemText;
			this.HeaderPanel.Style.GradientAngle = 90;
			this.HeaderPanel.Style.LineAlignment = StringAlignment.Near;
			this.HeaderPanel.Style.WordWrap = true;
			this.HeaderPanel.TabIndex = 0;
			this.iconPicture.BackColor = Color.Transparent;
			this.iconPicture.Location = new Point(10, 10);
			this.iconPicture.Name = StringTable.Lookup(0x14954);
			this.iconPicture.Size = new Size(0x20, 0x20);
			this.iconPicture.TabIndex = 11;
			this.iconPicture.TabStop = false;
			this.CancelBtn.AccessibleRole = AccessibleRole.PushButton;
			this.CancelBtn.Anchor = AnchorStyles.Bottom;
			this.CancelBtn.ColorTable = eButtonColor.BlueWithBackground;
			this.CancelBtn.DialogResult = DialogResult.Cancel;
			this.CancelBtn.Location = new Point(0x117, 0x123);
			this.CancelBtn.Name = StringTable.Lookup(0x16064);
			this.CancelBtn.Size = new Size(0x4d, 0x18);
			this.CancelBtn.TabIndex = 10;
			this.CancelBtn.Text = StringTable.Lookup(0x1497a);
			this.OkButton.AccessibleRole = AccessibleRole.PushButton;
			this.OkButton.Anchor = AnchorStyles.Bottom;
			this.OkButton.ColorTable = eButtonColor.BlueWithBackground;
			this.OkButton.Location = new Point(0xc4, 0x123);
			this.OkButton.Name = StringTable.Lookup(0x1607d);
			this.OkButton.Size = new Size(0x4d, 0x18);
			this.OkButton.TabIndex = 9;
			this.OkButton.Text = StringTable.Lookup(0x14998);
			this.OkButton.Click += new EventHandler(this.OkButton_Click);
			this.transferValue.BackColor = SystemColors.Control;
			this.transferValue.Control1 = this.StartDate;
			this.transferValue.Control2 = this.EndDate;
			this.transferValue.Location = new Point(0xc2, 0x61);
			this.transferValue.Name = StringTable.Lookup(0x319fa);
			this.transferValue.Size = new Size(15, 0x10);
			this.transferValue.TabIndex = 2;
			this.transferValue.TabStop = false;
			this.StartDate.AutoAdvance = true;
			this.StartDate.BackgroundStyle.Class = StringTable.Lookup(0x31a17);
			this.StartDate.BackgroundStyle.CornerType = eCornerType.Square;
			this.StartDate.ButtonDropDown.Visible = true;
			this.StartDate.CustomFormat = StringTable.Lookup(0x2f335);
			this.StartDate.Format = DevComponents.Editors.eDateTimePickerFormat.Short;
			this.StartDate.IsPopupCalendarOpen = false;
			this.StartDate.Location = new Point(0x63, 0x5f);
			this.StartDate.MonthCalendar.AnnuallyMarkedDates = new DateTime[0];
			this.StartDate.MonthCalendar.BackgroundStyle.BackColor = SystemColors.Window;
			this.StartDate.MonthCalendar.BackgroundStyle.Class = "";
			this.StartDate.MonthCalendar.BackgroundStyle.CornerType = eCornerType.Square;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.BackColor2SchemePart = eColorSchemePart.BarBackground2;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.BackColorGradientAngle = 90;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.BackColorSchemePart = eColorSchemePart.BarBackground;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.BorderTop = eStyleBorderType.Solid;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.BorderTopColorSchemePart = eColorSchemePart.BarDockedBorder;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.BorderTopWidth = 1;
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.Class = "";
			this.StartDate.MonthCalendar.CommandsBackgroundStyle.CornerType = eCornerType.Square;
			this.StartDate.MonthCalendar.DisplayMonth = new DateTime(0x7d9, 2, 1, 0, 0, 0, 0);
			this.StartDate.MonthCalendar.FirstDayOfWeek = DayOfWeek.Monday;
			this.StartDate.MonthCalendar.MarkedDates = new DateTime[0];
			this.StartDate.MonthCalendar.MonthlyMarkedDates = new DateTime[0];
			this.StartDate.MonthCalendar.NavigationBackgroundStyle.BackColor2SchemePart = eColorSchemePart.PanelBackground2;
			this.StartDate.MonthCalendar.NavigationBackgroundStyle.BackColorGradientAngle = 90;
			this.StartDate.MonthCalendar.NavigationBackgroundStyle.BackColorSchemePart = eColorSchemePart.PanelBackground;
			this.StartDate.MonthCalendar.NavigationBackgroundStyle.Class = "";
			this.StartDate.MonthCalendar.NavigationBackgroundStyle.CornerType = eCornerType.Square;
			this.StartDate.MonthCalendar.WeeklyMarkedDays = new DayOfWeek[0];
			this.StartDate.Name = StringTable.Lookup(0x31a46);
			this.StartDate.Size = new Size(90, 20);
			this.StartDate.TabIndex = 1;
			this.StartDate.Value = new DateTime(0x833, 12, 0x1f, 0, 0, 0, 0);
			this.EndDate.AutoAdvance = true;
			this.EndDate.BackgroundStyle.Class = StringTable.Lookup(0x31a17);
			this.EndDate.BackgroundStyle.CornerType = eCornerType.Square;
			this.EndDate.ButtonDropDown.Visible = true;
			this.EndDate.CustomFormat = StringTable.Lookup(0x2f335);
			this.EndDate.Format = DevComponents.Editors.eDateTimePickerFormat.Short;
			this.EndDate.IsPopupCalendarOpen = false;
			this.EndDate.Location = new Point(0xd7, 0x5f);
			this.EndDate.MonthCalendar.AnnuallyMarkedDates = new DateTime[0];
			this.EndDate.MonthCalendar.BackgroundStyle.BackColor = SystemColors.Window;
			this.EndDate.MonthCalendar.BackgroundStyle.Class = "";
			this.EndDate.MonthCalendar.BackgroundStyle.CornerType = eCornerType.Square;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.BackColor2SchemePart = eColorSchemePart.BarBackground2;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.BackColorGradientAngle = 90;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.BackColorSchemePart = eColorSchemePart.BarBackground;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.BorderTop = eStyleBorderType.Solid;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.BorderTopColorSchemePart = eColorSchemePart.BarDockedBorder;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.BorderTopWidth = 1;
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.Class = "";
			this.EndDate.MonthCalendar.CommandsBackgroundStyle.CornerType = eCornerType.Square;
			this.EndDate.MonthCalendar.DisplayMonth = new DateTime(0x7d9, 2, 1, 0, 0, 0, 0);
			this.EndDate.MonthCalendar.FirstDayOfWeek = DayOfWeek.Monday;
			this.EndDate.MonthCalendar.MarkedDates = new DateTime[0];
			this.EndDate.MonthCalendar.MonthlyMarkedDates = new DateTime[0];
			this.EndDate.MonthCalendar.NavigationBackgroundStyle.BackColor2SchemePart = eColorSchemePart.PanelBackground2;
			this.EndDate.MonthCalendar.NavigationBackgroundStyle.BackColorGradientAngle = 90;
			this.EndDate.MonthCalendar.NavigationBackgroundStyle.BackColorSchemePart = eColorSchemePart.PanelBackground;
			this.EndDate.MonthCalendar.NavigationBackgroundStyle.Class = "";
			this.EndDate.MonthCalendar.NavigationBackgroundStyle.CornerType = eCornerType.Square;
			this.EndDate.MonthCalendar.WeeklyMarkedDays = new DayOfWeek[0];
			this.EndDate.Name = StringTable.Lookup(0x31a63);
			this.EndDate.Size = new Size(90, 20);
			this.EndDate.TabIndex = 3;
			this.EndDate.Value = new DateTime(0x833, 12, 0x1f, 0, 0, 0, 0);
			this.listDates.BackColor = Color.Transparent;
			this.listDates.Location = new Point(0x63, 0x8a);
			this.listDates.TorlevikDateTimeInput1 = this.StartDate;
			this.listDates.TorlevikDateTimeInput2 = this.EndDate;
			this.listDates.Name = StringTable.Lookup(0x31a80);
			this.listDates.Size = new Size(0xc1, 0x7c);
			this.listDates.TabIndex = 4;
			this.separatorLine.Anchor = (AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Bottom;
			this.separatorLine.BackColor = SystemColors.Control;
			this.separatorLine.LineColor = Color.Gray;
			this.separatorLine.Location = new Point(0x140, 0x52);
			this.separatorLine.Name = StringTable.Lookup(0x31c8c);
			this.separatorLine.Orientation = LineOrientation.Vertical;
			this.separatorLine.Size = new Size(10, 0xba);
			this.separatorLine.TabIndex = 5;
			this.separatorLine.TabStop = false;
			this.separatorLine.Text = StringTable.Lookup(0x31c8c);
			this.PeriodCombo.DisplayMember = StringTable.Lookup(0x2e443);
			this.PeriodCombo.DrawMode = DrawMode.OwnerDrawFixed;
			this.PeriodCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.PeriodCombo.FormattingEnabled = true;
			this.PeriodCombo.ItemHeight = 14;
			this.PeriodCombo.Location = new Point(0x160, 0x61);
			this.PeriodCombo.Name = StringTable.Lookup(0x31f69);
			this.PeriodCombo.Size = new Size(160, 20);
			this.PeriodCombo.Style = eDotNetBarStyle.Office2010;
			this.PeriodCombo.TabIndex = 6;
			this.thresholdLabel.BackgroundStyle.Class = "";
			this.thresholdLabel.BackgroundStyle.CornerType = eCornerType.Square;
			this.thresholdLabel.Location = new Point(0x150, 0xef);
			this.thresholdLabel.Name = StringTable.Lookup(0x160fd);
			this.thresholdLabel.Size = new Size(0x73, 0x17);
			this.thresholdLabel.TabIndex = 7;
			this.thresholdLabel.Text = StringTable.Lookup(0x31cce);
			this.thresholdLabel.Text0 = "";
			this.thresholdLabel.TextAlignment = StringAlignment.Far;
			this.thresholdLabel.TextE = StringTable.Lookup(0x31cce);
			this.thresholdLabel.TextN = StringTable.Lookup(0x31cce);
			this.ThresholdInput.BackgroundStyle.Class = StringTable.Lookup(0x31a17);
			this.ThresholdInput.BackgroundStyle.CornerType = eCornerType.Square;
			this.ThresholdInput.ButtonFreeText.Shortcut = eShortcut.F2;
			this.ThresholdInput.Increment = 0;
			this.ThresholdInput.Location = new Point(0x1ca, 0xf2);
			this.ThresholdInput.MinValue = 30;
			this.ThresholdInput.Name = StringTable.Lookup(0x31ca7);
			this.ThresholdInput.Size = new Size(0x43, 20);
			this.ThresholdInput.TabIndex = 8;
			this.ThresholdInput.Value = 30;
			base.AcceptButton = this.OkButton;
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = this.CancelBtn;
			base.ClientSize = new Size(0x229, 0x149);
			base.Controls.Add(this.ThresholdInput);
			base.Controls.Add(this.thresholdLabel);
			base.Controls.Add(this.PeriodCombo);
			base.Controls.Add(this.separatorLine);
			base.Controls.Add(this.transferValue);
			base.Controls.Add(this.EndDate);
			base.Controls.Add(this.StartDate);
			base.Controls.Add(this.listDates);
			base.Controls.Add(this.HeaderPanel);
			base.Controls.Add(this.iconPicture);
			base.Controls.Add(this.CancelBtn);
			base.Controls.Add(this.OkButton);
			this.DoubleBuffered = true;
			base.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = StringTable.Lookup(0x31f84);
			base.Load += new EventHandler(this.PeriodPickerForm_Load);
			((ISupportInitialize) this.iconPicture).EndInit();
			((ISupportInitialize) this.StartDate).EndInit();
			((ISupportInitialize) this.EndDate).EndInit();
			((ISupportInitialize) this.ThresholdInput).EndInit();
			base.ResumeLayout(false);
		}
	}
}
