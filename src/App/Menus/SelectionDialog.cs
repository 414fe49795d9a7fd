/*
 * A fixed-size dialog that collects a start and end date, a set of option check boxes and a day
 * count, and closes with OK only when at least one box is checked. The constructor builds the
 * controls, localizes the texts, then hides or disables boxes by application and site before
 * widening the date range.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevComponents.DotNetBar;

using TorlevikUi;
using TorlevikApi;
using TorlevikUi._BaseClasses;

namespace App.Menus
{
	public class SelectionDialog : BaseForm2007
	{

		private System.ComponentModel.IContainer components;

      protected internal PanelEx HeaderPanel;
		private PictureBox QuestionIcon;
      /// <summary>
      /// Hides the form's own CancelButton property; InitializeComponent assigns this button to
      /// base.CancelButton so Escape still cancels.
      /// </summary>
      protected internal new ButtonX CancelButton;
      protected internal ButtonX OkButton;
		private TransferValue DateTransfer;
		internal TorlevikDateTimeInput StartDate;
		internal TorlevikDateTimeInput EndDate;
		private ListDates DateRangeList;
		internal BindableCheckBox ConfirmCheckBox;
		internal BindableCheckBox DetailCheckBox;
		internal BindableCheckBox SummaryCheckBox;
		internal BindableCheckBox ArchiveCheckBox;
		internal BindableCheckBox ReportCheckBox;
		internal BindableCheckBox InvoiceCheckBox;
		internal BindableCheckBox ReceiptCheckBox;
		private TorlevikLine SeparatorLine;
      internal IntegerInputReadOnly DaysInput;
		private TorlevikLabelX DaysLabel;

		public SelectionDialog()
		{
			InitializeComponent();

			QuestionIcon.Image = _Divers.GetSystemImageQuestion();

			_Divers.ChangeForeColor(HeaderPanel);
			HeaderPanel.Text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(204062), StringTable.Lookup(204192), StringTable.Lookup(204340));
			CancelButton.Text = Api.Iif_langue(GlobalSettings.PrimaryText, 1);

			// Ten times the integer parameter, capped at 300: a value of 12 gives 120, while 40
			// gives 300.
			DaysInput.Value = Api.Min(Api.ValSafeInt(Globals.Params[StringTable.Lookup(204488)]) * 10, 300);

			// Keeps the receipt, invoice and report boxes only for the Recherche1 and Achat
			// applications.
			if (Globals.TorlevikAppl != TorlevikAppl.Recherche1 & Globals.TorlevikAppl != TorlevikAppl.Achat)
			{
				ReceiptCheckBox.Visible = false;
				InvoiceCheckBox.Visible = false;
				ReportCheckBox.Visible = false;
			}

			// The site check wins; the option check runs only when the site does not match.
			if (Globals.TorlevikNomSite == StringTable.Lookup(31724))
			{
				SummaryCheckBox.Enabled = false;
				ArchiveCheckBox.Enabled = false;
			}
			else if (Globals.TorlevikOptions.Contains(StringTable.Lookup(31735)))
			{
				DetailCheckBox.Enabled = false;
				SummaryCheckBox.Enabled = false;
			}

			// Replaces the designer value, which sets both dates to 2099-12-31.
			StartDate.Value = new DateTime(1900, 1, 1);
			EndDate.Value = new DateTime(2099, 12, 31);
		}

		private void ConfirmCheckBox_CheckedChangedEx(object sender, DevComponents.DotNetBar.Controls.CheckBoxXChangeEventArgs e)
		{
			// Checking shows a stop message, then asks yes or no; a No answer reverts the box to
			// unchecked. Unchecking asks nothing.
			if (e.NewChecked.Checked)
			{
				Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(202003), StringTable.Lookup(202363), StringTable.Lookup(202755)));

				if (!Dialogs.AnswerYesNo(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(203187), StringTable.Lookup(203208), StringTable.Lookup(203235))))
				{
					e.NewChecked.Checked = false;
				}
			}
		}

		private void OkButton_Click(object sender, EventArgs e)
		{
			// With every box unchecked, DialogResult stays unset and the dialog stays open.
			if (!DetailCheckBox.Checked & !SummaryCheckBox.Checked & !ArchiveCheckBox.Checked & !ReceiptCheckBox.Checked & !InvoiceCheckBox.Checked & !ReportCheckBox.Checked & !ConfirmCheckBox.Checked) return;
			DialogResult = DialogResult.OK;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// OkButton has no DialogResult, so OkButton_Click decides whether OK closes the dialog.
		/// DateTransfer and DateRangeList are both bound to StartDate and EndDate.
		/// </summary>
		void InitializeComponent()
		{
			HeaderPanel = new PanelEx();
			QuestionIcon = new PictureBox();
			CancelButton = new ButtonX();
			OkButton = new ButtonX();
			DateTransfer = new TransferValue();
			StartDate = new TorlevikDateTimeInput();
			EndDate = new TorlevikDateTimeInput();
			DateRangeList = new ListDates();
			ConfirmCheckBox = new BindableCheckBox();
			DetailCheckBox = new BindableCheckBox();
			SummaryCheckBox = new BindableCheckBox();
			ArchiveCheckBox = new BindableCheckBox();
			ReportCheckBox = new BindableCheckBox();
			InvoiceCheckBox = new BindableCheckBox();
			ReceiptCheckBox = new BindableCheckBox();
			SeparatorLine = new TorlevikLine();
			DaysInput = new IntegerInputReadOnly();
			DaysLabel = new TorlevikLabelX();
			((System.ComponentModel.ISupportInitialize)(QuestionIcon)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(StartDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(EndDate)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(DaysInput)).BeginInit();
			SuspendLayout();
			// HeaderPanel
			HeaderPanel.AntiAlias = false;
			HeaderPanel.CanvasColor = SystemColors.Control;
			HeaderPanel.Location = new Point(53, 17);
			HeaderPanel.Name = StringTable.Lookup(189912);
			HeaderPanel.Size = new Size(471, 53);
			HeaderPanel.Style.Border = DevComponents.DotNetBar.eBorderType.None;
			HeaderPanel.Style.BorderWidth = 0;
			HeaderPanel.Style.ForeColor.ColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelText;
			HeaderPanel.Style.GradientAngle = 90;
			HeaderPanel.Style.LineAlignment = StringAlignment.Near;
			HeaderPanel.Style.WordWrap = true;
			HeaderPanel.TabIndex = 0;
			// QuestionIcon
			QuestionIcon.BackColor = Color.Transparent;
			QuestionIcon.Location = new Point(10, 10);
			QuestionIcon.Name = StringTable.Lookup(84308);
			QuestionIcon.Size = new Size(32, 32);
			QuestionIcon.TabIndex = 11;
			QuestionIcon.TabStop = false;
			// CancelButton
			CancelButton.AccessibleRole = AccessibleRole.PushButton;
			CancelButton.Anchor = AnchorStyles.Bottom;
			CancelButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			CancelButton.DialogResult = DialogResult.Cancel;
			CancelButton.Location = new Point(279, 291);
			CancelButton.Name = StringTable.Lookup(90212);
			CancelButton.Size = new Size(77, 24);
			CancelButton.TabIndex = 15;
			CancelButton.Text = StringTable.Lookup(84346);
			// OkButton
			OkButton.AccessibleRole = AccessibleRole.PushButton;
			OkButton.Anchor = AnchorStyles.Bottom;
			OkButton.ColorTable = DevComponents.DotNetBar.eButtonColor.Flat;
			OkButton.Location = new Point(196, 291);
			OkButton.Name = StringTable.Lookup(90237);
			OkButton.Size = new Size(77, 24);
			OkButton.TabIndex = 14;
			OkButton.Text = StringTable.Lookup(84376);
			OkButton.Click += OkButton_Click;
			// DateTransfer
			DateTransfer.BackColor = SystemColors.Control;
			DateTransfer.Control1 = StartDate;
			DateTransfer.Control2 = EndDate;
			DateTransfer.Location = new Point(194, 97);
			DateTransfer.Name = StringTable.Lookup(203258);
			DateTransfer.Size = new Size(15, 16);
			DateTransfer.TabIndex = 2;
			DateTransfer.TabStop = false;
			// StartDate
			StartDate.AutoAdvance = true;
			StartDate.BackgroundStyle.Class = StringTable.Lookup(203287);
			StartDate.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			StartDate.ButtonDropDown.Visible = true;
			StartDate.CustomFormat = StringTable.Lookup(193333);
			StartDate.Format = DevComponents.Editors.eDateTimePickerFormat.Short;
			StartDate.IsPopupCalendarOpen = false;
			StartDate.Location = new Point(99, 95);
			StartDate.MonthCalendar.AnnuallyMarkedDates = new DateTime[0];
			StartDate.MonthCalendar.BackgroundStyle.BackColor = SystemColors.Window;
			StartDate.MonthCalendar.BackgroundStyle.Class = "";
			StartDate.MonthCalendar.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			StartDate.MonthCalendar.CommandsBackgroundStyle.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
			StartDate.MonthCalendar.CommandsBackgroundStyle.BackColorGradientAngle = 90;
			StartDate.MonthCalendar.CommandsBackgroundStyle.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
			StartDate.MonthCalendar.CommandsBackgroundStyle.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
			StartDate.MonthCalendar.CommandsBackgroundStyle.BorderTopColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
			StartDate.MonthCalendar.CommandsBackgroundStyle.BorderTopWidth = 1;
			StartDate.MonthCalendar.CommandsBackgroundStyle.Class = "";
			StartDate.MonthCalendar.CommandsBackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			StartDate.MonthCalendar.DisplayMonth = new DateTime(2009, 2, 1, 0, 0, 0, 0);
			StartDate.MonthCalendar.FirstDayOfWeek = DayOfWeek.Monday;
			StartDate.MonthCalendar.MarkedDates = new DateTime[0];
			StartDate.MonthCalendar.MonthlyMarkedDates = new DateTime[0];
			StartDate.MonthCalendar.NavigationBackgroundStyle.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
			StartDate.MonthCalendar.NavigationBackgroundStyle.BackColorGradientAngle = 90;
			StartDate.MonthCalendar.NavigationBackgroundStyle.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
			StartDate.MonthCalendar.NavigationBackgroundStyle.Class = "";
			StartDate.MonthCalendar.NavigationBackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			StartDate.MonthCalendar.WeeklyMarkedDays = new DayOfWeek[0];
			StartDate.Name = StringTable.Lookup(203334);
			StartDate.Size = new Size(90, 20);
			StartDate.TabIndex = 1;
			StartDate.Value = new DateTime(2099, 12, 31, 0, 0, 0, 0);
			// EndDate
			EndDate.AutoAdvance = true;
			EndDate.BackgroundStyle.Class = StringTable.Lookup(203287);
			EndDate.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			EndDate.ButtonDropDown.Visible = true;
			EndDate.CustomFormat = StringTable.Lookup(193333);
			EndDate.Format = DevComponents.Editors.eDateTimePickerFormat.Short;
			EndDate.IsPopupCalendarOpen = false;
			EndDate.Location = new Point(215, 95);
			EndDate.MonthCalendar.AnnuallyMarkedDates = new DateTime[0];
			EndDate.MonthCalendar.BackgroundStyle.BackColor = SystemColors.Window;
			EndDate.MonthCalendar.BackgroundStyle.Class = "";
			EndDate.MonthCalendar.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			EndDate.MonthCalendar.CommandsBackgroundStyle.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground2;
			EndDate.MonthCalendar.CommandsBackgroundStyle.BackColorGradientAngle = 90;
			EndDate.MonthCalendar.CommandsBackgroundStyle.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarBackground;
			EndDate.MonthCalendar.CommandsBackgroundStyle.BorderTop = DevComponents.DotNetBar.eStyleBorderType.Solid;
			EndDate.MonthCalendar.CommandsBackgroundStyle.BorderTopColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.BarDockedBorder;
			EndDate.MonthCalendar.CommandsBackgroundStyle.BorderTopWidth = 1;
			EndDate.MonthCalendar.CommandsBackgroundStyle.Class = "";
			EndDate.MonthCalendar.CommandsBackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			EndDate.MonthCalendar.DisplayMonth = new DateTime(2009, 2, 1, 0, 0, 0, 0);
			EndDate.MonthCalendar.FirstDayOfWeek = DayOfWeek.Monday;
			EndDate.MonthCalendar.MarkedDates = new DateTime[0];
			EndDate.MonthCalendar.MonthlyMarkedDates = new DateTime[0];
			EndDate.MonthCalendar.NavigationBackgroundStyle.BackColor2SchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground2;
			EndDate.MonthCalendar.NavigationBackgroundStyle.BackColorGradientAngle = 90;
			EndDate.MonthCalendar.NavigationBackgroundStyle.BackColorSchemePart = DevComponents.DotNetBar.eColorSchemePart.PanelBackground;
			EndDate.MonthCalendar.NavigationBackgroundStyle.Class = "";
			EndDate.MonthCalendar.NavigationBackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			EndDate.MonthCalendar.WeeklyMarkedDays = new DayOfWeek[0];
			EndDate.Name = StringTable.Lookup(203363);
			EndDate.Size = new Size(90, 20);
			EndDate.TabIndex = 3;
			EndDate.Value = new DateTime(2099, 12, 31, 0, 0, 0, 0);
			// DateRangeList
			DateRangeList.BackColor = Color.Transparent;
			DateRangeList.Location = new Point(99, 138);
			DateRangeList.TorlevikDateTimeInput1 = StartDate;
			DateRangeList.TorlevikDateTimeInput2 = EndDate;
			DateRangeList.Name = StringTable.Lookup(203392);
			DateRangeList.Size = new Size(193, 124);
			DateRangeList.TabIndex = 4;
			// ConfirmCheckBox
			ConfirmCheckBox.BackgroundStyle.Class = "";
			ConfirmCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			ConfirmCheckBox.Location = new Point(348, 97);
			ConfirmCheckBox.Name = StringTable.Lookup(203413);
			ConfirmCheckBox.Size = new Size(97, 23);
			ConfirmCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			ConfirmCheckBox.TabIndex = 5;
			ConfirmCheckBox.Text = StringTable.Lookup(203440);
			ConfirmCheckBox.TextE = StringTable.Lookup(203440);
			ConfirmCheckBox.TextN = StringTable.Lookup(203451);
			ConfirmCheckBox.CheckedChangedEx += ConfirmCheckBox_CheckedChangedEx;
			// DetailCheckBox
			DetailCheckBox.BackgroundStyle.Class = "";
			DetailCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			DetailCheckBox.Location = new Point(348, 126);
			DetailCheckBox.Name = StringTable.Lookup(203468);
			DetailCheckBox.Size = new Size(97, 23);
			DetailCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			DetailCheckBox.TabIndex = 6;
			DetailCheckBox.Text = StringTable.Lookup(203495);
			DetailCheckBox.TextE = StringTable.Lookup(203506);
			DetailCheckBox.TextN = StringTable.Lookup(203523);
			// SummaryCheckBox
			SummaryCheckBox.BackgroundStyle.Class = "";
			SummaryCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			SummaryCheckBox.Location = new Point(348, 155);
			SummaryCheckBox.Name = StringTable.Lookup(203540);
			SummaryCheckBox.Size = new Size(97, 23);
			SummaryCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			SummaryCheckBox.TabIndex = 7;
			SummaryCheckBox.Text = StringTable.Lookup(203567);
			SummaryCheckBox.TextE = StringTable.Lookup(203580);
			SummaryCheckBox.TextN = StringTable.Lookup(203599);
			// ArchiveCheckBox
			ArchiveCheckBox.BackgroundStyle.Class = "";
			ArchiveCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			ArchiveCheckBox.Location = new Point(348, 184);
			ArchiveCheckBox.Name = StringTable.Lookup(203618);
			ArchiveCheckBox.Size = new Size(97, 23);
			ArchiveCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			ArchiveCheckBox.TabIndex = 8;
			ArchiveCheckBox.Text = StringTable.Lookup(203645);
			ArchiveCheckBox.TextE = StringTable.Lookup(203660);
			ArchiveCheckBox.TextN = StringTable.Lookup(203677);
			// ReportCheckBox
			ReportCheckBox.BackgroundStyle.Class = "";
			ReportCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			ReportCheckBox.Location = new Point(451, 184);
			ReportCheckBox.Name = StringTable.Lookup(203694);
			ReportCheckBox.Size = new Size(97, 23);
			ReportCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			ReportCheckBox.TabIndex = 11;
			ReportCheckBox.Text = StringTable.Lookup(203721);
			ReportCheckBox.TextE = StringTable.Lookup(203738);
			ReportCheckBox.TextN = StringTable.Lookup(203753);
			// InvoiceCheckBox
			InvoiceCheckBox.BackgroundStyle.Class = "";
			InvoiceCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			InvoiceCheckBox.Location = new Point(451, 155);
			InvoiceCheckBox.Name = StringTable.Lookup(203768);
			InvoiceCheckBox.Size = new Size(97, 23);
			InvoiceCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			InvoiceCheckBox.TabIndex = 10;
			InvoiceCheckBox.Text = StringTable.Lookup(203795);
			InvoiceCheckBox.TextE = StringTable.Lookup(203808);
			InvoiceCheckBox.TextN = StringTable.Lookup(203825);
			// ReceiptCheckBox
			ReceiptCheckBox.BackgroundStyle.Class = "";
			ReceiptCheckBox.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			ReceiptCheckBox.Location = new Point(451, 126);
			ReceiptCheckBox.Name = StringTable.Lookup(203842);
			ReceiptCheckBox.Size = new Size(97, 23);
			ReceiptCheckBox.Style = DevComponents.DotNetBar.eDotNetBarStyle.Office2007;
			ReceiptCheckBox.TabIndex = 9;
			ReceiptCheckBox.Text = StringTable.Lookup(203869);
			ReceiptCheckBox.TextE = StringTable.Lookup(203882);
			ReceiptCheckBox.TextN = StringTable.Lookup(203901);
			// SeparatorLine
			SeparatorLine.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
			SeparatorLine.BackColor = SystemColors.Control;
			SeparatorLine.LineColor = Color.Gray;
			SeparatorLine.Location = new Point(320, 82);
			SeparatorLine.Name = StringTable.Lookup(203916);
			SeparatorLine.Orientation = LineOrientation.Vertical;
			SeparatorLine.Size = new Size(10, 186);
			SeparatorLine.TabIndex = 16;
			SeparatorLine.TabStop = false;
			SeparatorLine.Text = StringTable.Lookup(203916);
			// DaysInput
			DaysInput.BackgroundStyle.Class = StringTable.Lookup(203287);
			DaysInput.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			DaysInput.ButtonFreeText.Shortcut = DevComponents.DotNetBar.eShortcut.F2;
			DaysInput.Increment = 0;
			DaysInput.Location = new Point(458, 242);
			DaysInput.MinValue = 30;
			DaysInput.Name = StringTable.Lookup(203943);
			DaysInput.Size = new Size(67, 20);
			DaysInput.TabIndex = 13;
			DaysInput.Value = 30;
			// DaysLabel
			DaysLabel.BackgroundStyle.Class = "";
			DaysLabel.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			DaysLabel.Location = new Point(336, 239);
			DaysLabel.Name = StringTable.Lookup(90365);
			DaysLabel.Size = new Size(115, 23);
			DaysLabel.TabIndex = 12;
			DaysLabel.Text = StringTable.Lookup(203982);
			DaysLabel.Text0 = "";
			DaysLabel.TextAlignment = StringAlignment.Far;
			DaysLabel.TextE = StringTable.Lookup(203982);
			DaysLabel.TextN = StringTable.Lookup(203982);
			// SelectionDialog
			AcceptButton = OkButton;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			base.CancelButton = CancelButton;
			ClientSize = new Size(553, 329);
			Controls.Add(DaysInput);
			Controls.Add(DaysLabel);
			Controls.Add(SeparatorLine);
			Controls.Add(ReportCheckBox);
			Controls.Add(InvoiceCheckBox);
			Controls.Add(ReceiptCheckBox);
			Controls.Add(ArchiveCheckBox);
			Controls.Add(SummaryCheckBox);
			Controls.Add(DetailCheckBox);
			Controls.Add(ConfirmCheckBox);
			Controls.Add(DateTransfer);
			Controls.Add(EndDate);
			Controls.Add(StartDate);
			Controls.Add(DateRangeList);
			Controls.Add(HeaderPanel);
			Controls.Add(QuestionIcon);
			Controls.Add(CancelButton);
			Controls.Add(OkButton);
			DoubleBuffered = true;
			FormBorderStyle = FormBorderStyle.FixedToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = StringTable.Lookup(204027);
			((System.ComponentModel.ISupportInitialize)(QuestionIcon)).EndInit();
			((System.ComponentModel.ISupportInitialize)(StartDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(EndDate)).EndInit();
			((System.ComponentModel.ISupportInitialize)(DaysInput)).EndInit();
			ResumeLayout(false);
		}
	}

}
