/*
 * Shows a popup alert for a calendar or task entry, with a title, a body and three actions on the
 * record named by ObjectCode, OwnerCode and ClientCode. Snooze and dismiss run stored procedures
 * with those codes padded to ten characters, and close the popup only when the call reports
 * success. Open either hands the codes to the main form or routes a text command built from them,
 * then always closes. Each database call sets Api.IsWeb to true just before it runs and back to
 * false after.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi;
using Torlevik;
using App.Menus;
namespace Torlevik.Notify
{
	internal class NotifyAlertPim : NotifyAlertBase
	{
		internal class RepeatButtonItem : ButtonItem
		{
			internal TimeSpan Interval;
			public RepeatButtonItem(string text, TimeSpan interval)
			{
				GlobalItem = false;
				Text = text;
				Interval = interval;
			}
		}
		/// <summary>
		/// These three codes identify the alert's record in every action; snooze and dismiss send
		/// them as fixed-length Char values, and open sends them unpadded.
		/// </summary>
		internal string ObjectCode;
		internal string OwnerCode;
		internal string ClientCode;
		/// <summary>
		/// Used only in the command that open builds when the main form is not initialized.
		/// </summary>
		private string noteText;
		private IContainer components;
		private LabelX bodyLabel;
		private LabelX titleLabel;
		internal ButtonX repeatButton;
		internal ButtonX openButton;
		internal ButtonX dismissButton;
		public NotifyAlertPim(string title, string body, string objectCode, string ownerCode, string clientCode, string note, int kind)
		{
			ObjectCode = objectCode;
			OwnerCode = ownerCode;
			ClientCode = clientCode;
			noteText = note;
			InitializeComponent();
			titleLabel.Text = title;
			bodyLabel.Text = body;
			repeatButton.Text = _Divers.Iif_langue(Globals.Langue, "Update", "Mettre  jour", "Report");
			openButton.Text = _Divers.Iif_langue(Globals.Langue, "Listen", "Hr", "Ecouter");
			dismissButton.Text = _Divers.Iif_langue(Globals.Langue, "Delete", "Slett", "Effacer");
			// Labels pair with array2 by index, so "1 hour" at index 4 goes with TimeSpan(1,0,0);
			// both arrays must keep the same length and order.
			string[] array = new string[]
			{
				_Divers.Iif_langue(Globals.Langue, "5 minutes", "5 minutes", "5 minutes"),
				_Divers.Iif_langue(Globals.Langue, "10 minutes", "10 minutes", "10 minutes"),
				_Divers.Iif_langue(Globals.Langue, "15 minutes", "15 minutes", "15 minutes"),
				_Divers.Iif_langue(Globals.Langue, "30 minutes", "30 minutes", "30 minutes"),
				_Divers.Iif_langue(Globals.Langue, "1 hour", "1 tim", "1 heure"),
				_Divers.Iif_langue(Globals.Langue, "2 hours", "2 tim", "2 heures"),
				_Divers.Iif_langue(Globals.Langue, "4 hours", "4 tim", "4 heures"),
				_Divers.Iif_langue(Globals.Langue, "8 hours", "8 tim", "8 heures"),
				_Divers.Iif_langue(Globals.Langue, "12 hours", "12 tim", "12 heures"),
				_Divers.Iif_langue(Globals.Langue, "1 day", "1 dag", "1 jour"),
				_Divers.Iif_langue(Globals.Langue, "2 days", "2 dager", "2 jours"),
				_Divers.Iif_langue(Globals.Langue, "3 days", "3 dager", "3 jours"),
				_Divers.Iif_langue(Globals.Langue, "4 days", "4 dager", "4 jours"),
				_Divers.Iif_langue(Globals.Langue, "1 week", "1 week", "1 week"),
				_Divers.Iif_langue(Globals.Langue, "2 weeks", "2 week", "2 week")
			};
			TimeSpan[] array2 = new TimeSpan[]
			{
				new TimeSpan(0, 5, 0),
				new TimeSpan(0, 10, 0),
				new TimeSpan(0, 15, 0),
				new TimeSpan(0, 30, 0),
				new TimeSpan(1, 0, 0),
				new TimeSpan(2, 0, 0),
				new TimeSpan(4, 0, 0),
				new TimeSpan(8, 0, 0),
				new TimeSpan(12, 0, 0),
				new TimeSpan(1, 0, 0, 0),
				new TimeSpan(2, 0, 0, 0),
				new TimeSpan(3, 0, 0, 0),
				new TimeSpan(4, 0, 0, 0),
				new TimeSpan(7, 0, 0, 0),
				new TimeSpan(14, 0, 0, 0)
			};
			// num advances with i, so it picks the interval that matches each label.
			int num = 0;
			string[] array3 = array;
			for (int i = 0; i < array3.Length; i++)
			{
				string text = array3[i];
				NotifyAlertPim.RepeatButtonItem repeatButtonItem = new NotifyAlertPim.RepeatButtonItem(text, array2[num]);
				repeatButtonItem.Click += new EventHandler(RepeatItem_Click);
				repeatButton.SubItems.Add(repeatButtonItem);
				num++;
			}
			repeatButton.ShowSubItems = true;
			// Kind 2 gets a calendar icon and kind 3 a task icon, the metro variant when
			// DataSourceName is "0", the pim variant otherwise; any other kind keeps the base
			// icon.
			if (kind == 2)
			{
				if (GlobalSettings.DataSourceName == "0")
				{
					IconImage.Image = ImageResources.metrocalendar64;
					return;
				}
			}
			else if (kind == 3)
			{
				if (GlobalSettings.DataSourceName == "0")
				{
					IconImage.Image = ImageResources.metrotask64;
					return;
				}
			}
			if (kind == 2)
			{
				IconImage.Image = ImageResources.pimcalendar64;
				return;
			}
			if (kind == 3)
			{
				IconImage.Image = ImageResources.pimtask64;
			}
		}
		private void RepeatItem_Click(object sender, EventArgs e)
		{
			NotifyAlertPim.RepeatButtonItem item = (NotifyAlertPim.RepeatButtonItem)sender;
			Snooze(item.Interval);
		}
		/// <summary>
		/// A click on the button body, not on a menu entry, snoozes for a fixed five minutes.
		/// </summary>
		private void RepeatButton_Click(object sender, EventArgs e)
		{
			Snooze(new TimeSpan(0, 5, 0));
		}
		/// <summary>
		/// The interval goes to the procedure in whole minutes, so a choice of 2 days sends 2880.
		/// </summary>
		private void Snooze(TimeSpan interval)
		{
			string cmd = "exec plugin..sp_snooze_alert @user,@logkey,@logfile,@snooze";
			string dank = cmd.Replace("\"", "'+(Char(34))+'").Replace("'" + Api.Replicate("'+(Char(34))+'", 5), "'");
			using (SqlCommand deng = new SqlCommand(dank))
			{
				deng.Parameters.AddWithValue("@user", ObjectCode.PadRight(10)).SqlDbType = SqlDbType.Char;
				deng.Parameters.AddWithValue("@logkey", OwnerCode.PadRight(10)).SqlDbType = SqlDbType.Char;
				deng.Parameters.AddWithValue("@logfile", ClientCode.PadRight(10)).SqlDbType = SqlDbType.Char;
				deng.Parameters.AddWithValue("@now", DateTime.Now);
				deng.Parameters.AddWithValue("@snooze", interval.TotalMinutes).SqlDbType = SqlDbType.Int;
				// Close depends on SqlExec returning true, so a failed snooze leaves the alert on
				// screen.
				Api.IsWeb = true;
				if (Api.SqlExec(GlobalSettings.ServerAddress, deng))
				{
					base.Close();
				}
				Api.IsWeb = false;
			}
		}
		/// <summary>
		/// When GlobalSettings is initialized, the main form opens the entry. Otherwise a command
		/// string is built after passing each value through Api.UnquoteFox, and it is routed only
		/// while the main ribbon is expanded. The alert closes in every case.
		/// </summary>
		private void OpenButton_Click(object sender, EventArgs e)
		{
			if (GlobalSettings.IsInitialized)
			{
				GlobalSettings.MainForm.ShowActionExisting(ObjectCode, OwnerCode, ClientCode);
			}
			else
			{
				string format = "exec plugin..sp_display_note '{0}',{1},'{2}', \"{3}\"";
				string cmd = string.Format(format, Api.UnquoteFox(ObjectCode), OwnerCode, Api.UnquoteFox(ClientCode), Api.UnquoteFox(noteText));
				if (GlobalSettings.ItemHost.MainRibbon.Expanded)
				{
					GlobalSettings.ItemHost.AppInfo.RouteMessage(cmd);
				}
			}
			base.Close();
		}
		private void DismissButton_Click(object sender, EventArgs e)
		{
			// This calls the same procedure as the open command, with a literal 'X' as its fourth
			// argument.
			using (SqlCommand deng = new SqlCommand("exec plugin..sp_display_note @user,@logkey,@logfile,'X'"))
			{
				deng.Parameters.AddWithValue("@user", ObjectCode.PadRight(10)).SqlDbType = SqlDbType.Char;
				deng.Parameters.AddWithValue("@logkey", OwnerCode.PadRight(10)).SqlDbType = SqlDbType.Char;
				deng.Parameters.AddWithValue("@logfile", ClientCode.PadRight(10)).SqlDbType = SqlDbType.Char;
				Api.IsWeb = true;
				if (Api.SqlExec(GlobalSettings.ServerAddress, deng))
				{
					base.Close();
				}
				Api.IsWeb = false;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The three buttons sit on one row at y 103: repeat, open, then dismiss. Each
		/// SetChildIndex(…, 0) moves its control to the front, so repeatButton, set last, ends up
		/// on top. The texts given here are replaced by the constructor.
		/// </summary>
		private void InitializeComponent()
		{
			bodyLabel = new LabelX();
			titleLabel = new LabelX();
			repeatButton = new ButtonX();
			openButton = new ButtonX();
			dismissButton = new ButtonX();
			SuspendLayout();
			IconImage.BackgroundStyle.Class = "";
			IconImage.BackgroundStyle.CornerType = eCornerType.Square;
			bodyLabel.BackColor = Color.Transparent;
			bodyLabel.BackgroundStyle.Class = "";
			bodyLabel.BackgroundStyle.CornerType = eCornerType.Square;
			bodyLabel.Location = new Point(87, 57);
			bodyLabel.Name = "labelXbody";
			bodyLabel.Size = new Size(184, 68);
			bodyLabel.TabIndex = 5;
			bodyLabel.Text = "Account email";
			bodyLabel.TextLineAlignment = StringAlignment.Near;
			bodyLabel.WordWrap = true;
			titleLabel.BackColor = Color.Transparent;
			titleLabel.BackgroundStyle.Class = "";
			titleLabel.BackgroundStyle.CornerType = eCornerType.Square;
			titleLabel.Location = new Point(87, 33);
			titleLabel.Name = "labelXtitle";
			titleLabel.Size = new Size(184, 16);
			titleLabel.TabIndex = 4;
			titleLabel.Text = "Update report";
			repeatButton.AccessibleRole = AccessibleRole.PushButton;
			repeatButton.BackColor = Color.CornflowerBlue;
			repeatButton.ColorTable = eButtonColor.OrangeWithBackground;
			repeatButton.Location = new Point(5, 103);
			repeatButton.Name = "buttonX2";
			repeatButton.Size = new Size(87, 22);
			repeatButton.TabIndex = 6;
			repeatButton.Text = "Snooze";
			repeatButton.Click += new EventHandler(RepeatButton_Click);
			openButton.AccessibleRole = AccessibleRole.PushButton;
			openButton.BackColor = Color.CornflowerBlue;
			openButton.ColorTable = eButtonColor.OrangeWithBackground;
			openButton.Location = new Point(96, 103);
			openButton.Name = "buttonX3";
			openButton.Size = new Size(87, 22);
			openButton.TabIndex = 7;
			openButton.Text = "Listen";
			openButton.Click += new EventHandler(OpenButton_Click);
			dismissButton.AccessibleRole = AccessibleRole.PushButton;
			dismissButton.BackColor = Color.CornflowerBlue;
			dismissButton.ColorTable = eButtonColor.OrangeWithBackground;
			dismissButton.Location = new Point(187, 103);
			dismissButton.Name = "buttonXdelete";
			dismissButton.Size = new Size(87, 22);
			dismissButton.TabIndex = 8;
			dismissButton.Text = "Delete";
			dismissButton.Click += new EventHandler(DismissButton_Click);
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			ClientSize = new Size(280, 136);
			Controls.Add(repeatButton);
			Controls.Add(dismissButton);
			Controls.Add(openButton);
			Controls.Add(bodyLabel);
			Controls.Add(titleLabel);
			Name = "NotifyAlertPim";
			Opacity = 0.5;
			Controls.SetChildIndex(titleLabel, 0);
			Controls.SetChildIndex(bodyLabel, 0);
			Controls.SetChildIndex(openButton, 0);
			Controls.SetChildIndex(IconImage, 0);
			Controls.SetChildIndex(dismissButton, 0);
			Controls.SetChildIndex(repeatButton, 0);
			ResumeLayout(false);
		}
	}
}
