/*
 * Runs the main window's lifecycle events. Load shows a splash screen and either hands the rest of
 * startup to a timer or finishes it at once, then adjusts toolbar colours, the status label width
 * and the touch controls. Resize keeps the content panel below the ribbon and re-selects the
 * device. Closing passes through a chain of checks, any of which can cancel it, before the window
 * layout is saved or cleared. Closed may reset the session and start an updater, then exits the
 * application, while two host handlers keep an attached external window placed and raised unless
 * it is roaming.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikComponents;
using TorlevikUi;
using TorlevikUi.Interfaces;

namespace App.Menus
{
    internal partial class StarterMainForm : RibbonBaseForm, IStarterMainForm
    {
        /// <summary>
        /// Timer callback that runs Guard's child-item validation on every tick and changes nothing
        /// on the form.
        /// </summary>
        private void OnSessionGuardTick(object sender, EventArgs e)
        {
            bool valid = Guard.ValidateChildItems();
        }
        
        private void OnFormLoad(object sender, EventArgs e)
        {
            // The splash screen appears only on a screen deeper than 8 bits per pixel and only
            // while isInitialized is false. The same branch registers OnSqlConnectionReady to run
            // before the SQL connection repairs itself or asks for a password.
            if (Screen.PrimaryScreen != null && Screen.PrimaryScreen.BitsPerPixel > 8 && !isInitialized)
            {
                this.SplashWindow = new LogoSplash(false, base.Location, base.Size, isDragging, Torlevik.LogoVersion.Year2013, new Size(ImageResources.splash_new.Width, ImageResources.splash_new.Height));
                this.SplashWindow.DrawYearText(ImageResources.splash_new);
                this.SplashWindow.UpdateLayeredOpacity(255);
                this.SplashWindow.Show();
                TorlevikApi.TorlevikSqlConnection.BeforeRepairOrAskPassword = new EventHandler(this.OnSqlConnectionReady);
            }
            // When StartupItem is checked, the rest of startup is left to ActivationTimer, with a
            // looked-up string stored in its Tag. Otherwise the cursor is reset, the window is
            // brought to the foreground and FinishStartup runs right away.
            if (this.StartupItem.Checked)
            {
                this.ActivationTimer.Tag = StringTable.Lookup(737238);
                this.ActivationTimer.Enabled = true;
            }
            else
            {
                if (GlobalSettings.IsInitialized)
                {
                    this.Cursor = Cursors.Default;
                }
                bool activated = TorlevikWM.WMdll.SetForegroundWindow(this.Handle);
                this.FinishStartup();
            }
            // For data sources whose name starts with the looked-up prefix, the top and bottom
            // toolbar gradients are built from the two back colours of the metro status bar. The
            // two colours are swapped between top and bottom, so the bars shade in opposite
            // directions at a 90-degree angle.
            if (GlobalSettings.DataSourceName.StartsWith(StringTable.Lookup(20587)))
            {
                DevComponents.DotNetBar.Rendering.Office2007Renderer renderer = DevComponents.DotNetBar.Rendering.GlobalManager.Renderer as DevComponents.DotNetBar.Rendering.Office2007Renderer;
                DevComponents.DotNetBar.Rendering.Office2007ColorTable colorTable = renderer.ColorTable;
                DevComponents.DotNetBar.Metro.ColorTables.MetroColorTable metroTable = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
                colorTable.Bar.ToolbarBottomBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(metroTable.MetroStatusBar.BackgroundStyle.BackColor, metroTable.MetroStatusBar.BackgroundStyle.BackColor2, 90.0f);
                colorTable.Bar.ToolbarTopBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(metroTable.MetroStatusBar.BackgroundStyle.BackColor2, metroTable.MetroStatusBar.BackgroundStyle.BackColor, 90.0f);
            }
            // From version 860 on, the status label is resized whenever its text changes. The
            // direct call with null arguments sizes it once for the text it already has.
            if (TorlevikUi.Globals.TorlevikVersion >= 860)
            {
                this.StatusLabel.TextChanged += new EventHandler(this.ResizeTitleLabel);
                this.ResizeTitleLabel(null, null);
            }
            // Touch controls appear only when a VirtualUI object exists. The current MainBar font
            // is stored in defaultFont before a 12-point font may replace it. The ValueChanged
            // handler is attached after Value is set, so the initial assignment does not run
            // OnTouchSwitchChanged.
            if ((object)TorlevikUi.Globals.VirtualUI != null)
            {
                this.defaultFont = this.MainBar.Font;
                this.TouchSwitch.Visible = true;
                this.TouchSwitch.Value = TorlevikUi.Globals.VirtualUI.IsTouchDevice;
                this.TouchSwitch.ValueChanged += new EventHandler(this.OnTouchSwitchChanged);
                if (this.TouchSwitch.Value)
                {
                    this.MainBar.Font = new Font(StringTable.Lookup(737267), 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
                }
                this.ApplyTouchLayout(TorlevikUi.Globals.VirtualUI.IsTouchDevice);
            }
            else
            {
                this.TouchSwitch.Visible = false;
            }
        }
        
        private void ResizeTitleLabel(object sender, EventArgs e)
        {
            // For the one data source name matched here, the label keeps its width and its text is
            // copied into CaptionLabel instead.
            if (GlobalSettings.DataSourceName != StringTable.Lookup(20598))
            {
                // The Graphics object is disposed in finally, so it is released even if measuring
                // throws.
                Graphics graphics = base.CreateGraphics();
                try
                {
                    SizeF textSize = graphics.MeasureString(StatusLabel.Text, StatusLabel.Font);
                    // The measured width is truncated and 20 pixels of padding are added; for
                    // example, text measuring 143.7 pixels gives 143 + 20 = 163.
                    StatusLabel.Width = (int)Math.Truncate((double)textSize.Width) + 20;
                }
                finally
                {
                    if (graphics != null)
                    {
                        graphics.Dispose();
                    }
                }
            }
            else
            {
                CaptionLabel.Text = StatusLabel.Text;
            }
        }
        
        private void OnHostTick(object sender, EventArgs e)
        {
            // On each host tick an attached, non-roaming app window is repositioned; with no
            // AppInfo, or a roaming one, nothing happens.
            if (this.AppInfo != null)
            {
                if (!this.AppInfo.IsRoaming)
                {
                    this.AppInfo.PositionAppWindow();
                }
            }
        }
        
        private void OnHostPaint(object sender, PaintEventArgs e)
        {
            // Each paint raises the attached app window under the same conditions as the tick
            // handler.
            if (this.AppInfo != null)
            {
                if (!this.AppInfo.IsRoaming)
                {
                    this.AppInfo.RaiseAppWindow();
                }
            }
        }
        
        private void OnFormResize(object sender, EventArgs e)
        {
            // ContentPanel is kept 6 pixels from the left and 5 pixels below the ribbon. It spans
            // the client width minus 12 and reaches down to 26 pixels above the bottom. For
            // example, a 1000x700 client with a 120-pixel ribbon gives location (6,125) and size
            // 988x549. Each property is assigned only when it differs from that target.
            if (this.ContentPanel.Left != 6 || this.ContentPanel.Top != this.MainRibbon.Height + 5)
            {
                this.ContentPanel.Location = new Point(6, this.MainRibbon.Height + 5);
            }
            if (this.ContentPanel.Width != base.ClientSize.Width - 12 || this.ContentPanel.Height != base.ClientSize.Height - this.ContentPanel.Top - 26)
            {
                this.ContentPanel.Size = new Size(base.ClientSize.Width - 12, base.ClientSize.Height - this.ContentPanel.Top - 26);
            }
            if (TorlevikUi.Globals.Devices != null)
            {
                // With device rows present and VirtualUI set, the device id is selected again on
                // resize. The devices menu is rebuilt only if the chosen id changed.
                if (TorlevikUi.Globals.Devices.Rows.Count > 0 && (object)TorlevikUi.Globals.VirtualUI != null)
                {
                    string previousDevice = TorlevikUi.Globals.IdDevice;
                    this.SelectDeviceId();
                    if (previousDevice != TorlevikUi.Globals.IdDevice)
                    {
                        this.UpdateDevicesMenu();
                    }
                }
            }
        }
        
        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Each check below cancels the close through e.Cancel and returns at once, skipping
            // the later checks and the layout save. Without allowClose, every close request is
            // cancelled.
            if (!this.allowClose)
            {
                e.Cancel = true;
            }
            else
            {
                // A hosted app that is neither roaming nor virtual and still has a child window
                // blocks closing.
                if (this.AppInfo != null && !this.AppInfo.IsRoaming && this.AppInfo.CurrentKind != ExternalAppHost.ZallarelApplEnum.Virtual)
                {
                    if (this.AppInfo.ChildWindow != IntPtr.Zero)
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // While the module menu is visible, the child items must pass Guard validation.
                if (ModuleMenu.Visible)
                {
                    if (!Guard.ValidateChildItems())
                    {
                        e.Cancel = true;
                        return;
                    }
                }
                // canClose becomes true when refreshing, when there is no hosted app, or when the
                // hosted app is roaming or virtual. Only otherwise do the exit-item and process
                // checks below run.
                bool canClose = false;
                if (this.isRefreshing)
                {
                    canClose = true;
                }
                else if (this.AppInfo != null && this.AppInfo.IsRoaming)
                {
                    canClose = true;
                }
                else if (this.AppInfo == null)
                {
                    canClose = true;
                }
                else if (this.AppInfo != null && this.AppInfo.CurrentKind == ExternalAppHost.ZallarelApplEnum.Virtual)
                {
                    canClose = true;
                }
                if (!canClose)
                {
                    // A disabled ExitItem cancels the close.
                    if (!this.ExitItem.Enabled)
                    {
                        e.Cancel = true;
                        return;
                    }
                    if (this.AppInfo != null)
                    {
                        // A process that is not virtual and whose frame is visible cancels the
                        // close.
                        if (this.AppInfo.AppProcess != null && this.AppInfo.CurrentKind != ExternalAppHost.ZallarelApplEnum.Virtual && !this.AppInfo.IsFrameHidden)
                        {
                            e.Cancel = true;
                            return;
                        }
                        bool hasExited = false;
                        // Any exception while reading HasExited leaves hasExited false, so the
                        // close is then handled as if the process were still running.
                        try
                        {
                            hasExited = this.AppInfo.AppProcess.HasExited;
                        }
                        catch
                        {
                        }
                        // A running process is sent one of two looked-up messages, chosen by
                        // whether the host kind is Multi, and the close is cancelled.
                        if (!hasExited && this.AppInfo != null)
                        {
                            if (this.AppInfo.CurrentKind == ExternalAppHost.ZallarelApplEnum.Multi)
                            {
                                this.AppInfo.RouteMessage(StringTable.Lookup(737284));
                            }
                            else
                            {
                                this.AppInfo.RouteMessage(StringTable.Lookup(737345));
                            }
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                // The saved bounds are Left, Top, Width, Height and a maximized/normal flag,
                // joined by a looked-up separator, with the screen layout stored under a second
                // key. When the item is unchecked, both keys are overwritten with empty strings.
                if (this.SaveLayoutItem.Checked)
                {
                    Localizer.SaveSetting(StringTable.Lookup(737424), base.Left.ToString() + StringTable.Lookup(170535) + base.Top.ToString() + StringTable.Lookup(170535) + base.Width.ToString() + StringTable.Lookup(170535) + base.Height.ToString() + StringTable.Lookup(170535) + TorlevikApi.Api.Iif(base.WindowState == FormWindowState.Maximized, StringTable.Lookup(76100), StringTable.Lookup(50523)));
                    Localizer.SaveSetting(StringTable.Lookup(737449), Localizer.GetScreenLayout());
                    return;
                }
                Localizer.SaveSetting(StringTable.Lookup(737424), "");
                Localizer.SaveSetting(StringTable.Lookup(737449), "");
            }
        }
        
        private void ResetSession()
        {
            // From version 850 on, and only with a current user, that user's widgets are removed,
            // using two fields read from the user record.
            if (TorlevikUi.Globals.TorlevikVersion >= 850 && TorlevikUi.Globals.CurrentUser != null)
            {
                this.MajuroRemoveWidgets(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20582)].ToString(), TorlevikUi.Globals.CurrentUser[StringTable.Lookup(737478)].ToString());
            }
            GlobalSettings.MainForm.AfterClearEvents();
            MenuBuilder.ClearMenu(false);
            GlobalSettings.ItemHost.StatusLabel.Text = "";
            // The server connection is stopped and the mail, jobs and sync timers are disabled, so
            // no background work continues after the user id is cleared.
            ServerConnection.StopServer();
            MailTimer.Enabled = false;
            JobsTimer.Enabled = false;
            SyncTimer.Enabled = false;
            SecondaryLabel.Text = "";
            SecondaryLabel.Visible = false;
            Torlevik.RibbonCustomContainer.RibbonCustomRemove();
            GlobalSettings.UserId = "";
            RibbonMenuBuilder.CachedMenuTable = null;
            GlobalSettings.CanCustomizeRibbon = false;
            // Each module code names a ribbon control: a looked-up prefix plus the code. The cast
            // requires every such control to exist and to be a RibbonBarCleaner, whose ribbon bars
            // are then disposed.
            string[] array = RibbonMenuBuilder.ModuleCodes;
            for (int i = 0; i < array.Length; i++)
            {
                string code = array[i];
                RibbonBarCleaner cleaner = (RibbonBarCleaner)this.MainRibbon.Controls[StringTable.Lookup(736574) + code];
                cleaner.DisposeRibbonBars();
            }
            // The devices menu is hidden and its sub-items removed.
            this.DevicesMenuItem.Visible = false;
            this.DevicesMenuItem.SubItems.Clear();
        }
        
        private void OnFormClosed(object sender, FormClosedEventArgs e)
        {
            // Only a roaming hosted app of kind Torlevik leads to a session reset here.
            if (this.AppInfo != null && this.AppInfo.CurrentKind == ExternalAppHost.ZallarelApplEnum.Torlevik && this.AppInfo.IsRoaming)
            {
                this.ResetSession();
            }
            // When isUpdating is set and the updater file exists, it is started with fixed
            // arguments and a fixed working directory. The flag is then cleared and
            // Application.Exit ends the application.
            if (this.isUpdating && File.Exists(StringTable.Lookup(737493)))
            {
                ProcessStartInfo startInfo = new ProcessStartInfo(StringTable.Lookup(737493), StringTable.Lookup(737542));
                startInfo.WorkingDirectory = StringTable.Lookup(737555);
                Process process = new Process();
                process.StartInfo = startInfo;
                bool started = process.Start();
            }
            this.isUpdating = false;
            Application.Exit();
        }
    }
}
