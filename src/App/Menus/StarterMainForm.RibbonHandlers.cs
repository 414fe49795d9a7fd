/*
 * Handles the ribbon and menu events of the main starter form. These events expand or collapse the
 * ribbon, flip check items and save some of them as settings, and enable ribbon buttons based on
 * the selected tab and customization rights. They also close or exit alongside a hosted external
 * application, run a background loop that keeps that application's window stacked next to this
 * form, and add timer panels chosen in a dialog. The handlers share several values:
 * MainRibbon.Expanded, which sets helpButton's text; AppInfo, which is cleared after shutdown;
 * StartupItem.Checked; and isUpdating. Boolean settings are stored as one of two looked-up strings
 * through Localizer.SaveSetting.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace App.Menus
{
    internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm
    {
        /// <summary>
        /// Sets helpButton's text for the state the ribbon is about to enter, then flips Expanded.
        /// When the ribbon goes from collapsed to expanded, it picks the same text pair that
        /// UpdateRibbonState shows for an expanded ribbon, so the two handlers always agree.
        /// </summary>
        private void ToggleExpanded
            (object sender,
            EventArgs e)
        {
            if (!MainRibbon.Expanded)
            {
                helpButton.Text =
                    Localizer.Translate
                    (GlobalSettings.PrimaryText,
                    StringTable.Lookup
                    (734339),
                    StringTable.Lookup
                    (733500),
                    StringTable.Lookup
                    (2000));
            }
            else
            {
                helpButton.Text =
                    Localizer.Translate
                    (GlobalSettings.PrimaryText,
                    StringTable.Lookup
                    (742546),
                    StringTable.Lookup
                    (733517),
                    StringTable.Lookup
                    (2040));
            }

            MainRibbon.Expanded = 
                !MainRibbon.Expanded;

            // A null sender flips the ribbon without writing the setting, so code can apply a
            // state without saving it back.
            if (sender != null)
            {
                // Iif picks the first looked-up string when the ribbon is now expanded and the
                // second when it is collapsed; ToggleCheckedSetting uses the same pair.
                Localizer.SaveSetting
                    (StringTable.Lookup
                    (742575),
                    TorlevikApi.Api.Iif
                    (MainRibbon.Expanded,
                    StringTable.Lookup
                    (76100),
                    StringTable.Lookup
                    (50523)));
            }
        }

        /// <summary>
        /// Each of the five SaveGroup handlers passes its own looked-up key and checkItem's current
        /// state to OpenWithErrorDialog. The keys match the ones ToggleSelectedDisplayOption uses
        /// for the sort, filter, group, view and settings buttons, in that order.
        /// </summary>
        private void SaveGroupOneChecked
            (object sender,
            EventArgs e)
        {
            OpenWithErrorDialog
                (StringTable.Lookup
                (738737), checkItem.Checked);
        }

        private void SaveGroupTwoChecked
            (object sender,
            EventArgs e)
        {
            OpenWithErrorDialog
                (StringTable.Lookup
                (732795), checkItem.Checked);
        }

        private void SaveGroupThreeChecked
            (object sender,
            EventArgs e)
        {
            OpenWithErrorDialog
                (StringTable.Lookup
                (738748), checkItem.Checked);
        }

        private void SaveGroupFourChecked
            (object sender,
            EventArgs e)
        {
            OpenWithErrorDialog
                (StringTable.Lookup
                (738764), checkItem.Checked);
        }

        private void SaveGroupFiveChecked
            (object sender,
            EventArgs e)
        {
            OpenWithErrorDialog
                (StringTable.Lookup
                (738726), checkItem.Checked);
        }

        /// <summary>
        /// Flips checkItem first, then forwards the new state under the key of the first checked
        /// button, tested in order: sort, filter, group, view, settings, then defaultStyleItem. At
        /// most one call is made. If none of them is checked, checkItem is still flipped but
        /// nothing is forwarded.
        /// </summary>
        private void ToggleSelectedDisplayOption
            (object sender,
            EventArgs e)
        {
            checkItem.Checked = !checkItem.Checked;

            if (sortButton.Checked)
            {
                OpenWithErrorDialog
                    (StringTable.Lookup
                    (738737), checkItem.Checked);
                return;
            }

            if (filterButton.Checked)
            {
                OpenWithErrorDialog
                    (StringTable.Lookup
                    (732795), checkItem.Checked);
                return;
            }

            if (groupButton.Checked)
            {
                OpenWithErrorDialog
                    (StringTable.Lookup
                    (738748), checkItem.Checked);
                return;
            }

            if (viewButton.Checked)
            {
                OpenWithErrorDialog
                    (StringTable.Lookup
                    (738764), checkItem.Checked);
                return;
            }

            if (settingsButton.Checked)
            {
                OpenWithErrorDialog
                    (StringTable.Lookup
                    (738726), checkItem.Checked);
                return;
            }

            if (defaultStyleItem.Checked)
            {
                OpenWithErrorDialog
                    (StringTable.Lookup
                    (20587), checkItem.Checked);
            }
        }

        private void UpdateRibbonState
            (object sender,
            EventArgs e)
        {
            // Customization buttons need three things: a cached menu table, a selected tab other
            // than ModuleMenu, and customization rights. For example, with a table present and
            // rights granted, a selected locked LocalizedTabItem leaves enabled true. An unlocked
            // one, or a tab of any other type, turns it false.
            bool enabled =
                RibbonMenuBuilder.CachedMenuTable != null
                &&
                MainRibbon.SelectedRibbonTabItem != 
                ModuleMenu
                &&
                GlobalSettings.CanCustomizeRibbon;

            if (enabled)
            {
                var selectedTab = MainRibbon.SelectedRibbonTabItem;

                if (selectedTab is LocalizedTabItem)
                {
                    var tabItem = (LocalizedTabItem) selectedTab;

                    if (!tabItem.IsLocked)
                    {
                        enabled = false;
                    }
                }
                else
                {
                    enabled = false;
                }
            }

            ConnectButton.Enabled = enabled;
            printButton.Enabled = enabled;

            // DisconnectButton ignores which tab is selected; it needs only the cached table and
            // customization rights.
            DisconnectButton.Enabled =
                RibbonMenuBuilder.CachedMenuTable != null
                && GlobalSettings.CanCustomizeRibbon;

            // Resyncs helpButton with the current Expanded value, using the same two text sets as
            // ToggleExpanded.
            if (MainRibbon.Expanded)
            {
                helpButton.Text =
                    Localizer.Translate
                    (GlobalSettings.PrimaryText,
                    StringTable.Lookup
                    (734339),
                    StringTable.Lookup
                    (733500),
                    StringTable.Lookup
                    (2000));
            }
            else
            {
                helpButton.Text =
                    Localizer.Translate
                    (GlobalSettings.PrimaryText,
                    StringTable.Lookup
                    (742546),
                    StringTable.Lookup
                    (733517),
                    StringTable.Lookup
                    (2040));
            }
        }

        /// <summary>
        /// Flips StartupItem and always saves it, whatever the sender. CloseRunningProcess later
        /// reads StartupItem.Checked to decide whether to start the activation timer.
        /// </summary>
        private void ToggleCheckedSetting
            (object sender,
            EventArgs e)
        {
            StartupItem.Checked = !StartupItem.Checked;

            Localizer.SaveSetting
                   (StringTable.Lookup
                   (742604),
                   TorlevikApi.Api.Iif
                   (StartupItem.Checked,
                   StringTable.Lookup
                   (76100),
                   StringTable.Lookup
                   (50523)));
        }

        /// <summary>
        /// Only flips the item; nothing is saved here.
        /// </summary>
        private void ToggleCheckBox
            (object sender,
            EventArgs e)
        {
            SaveLayoutItem.Checked = 
                !SaveLayoutItem.Checked;
        }

        private void ShowOwnerDialog
            (object sender,
            EventArgs e)
        {
            DocumentOpener.Open(this);
        }

        private void CloseRunningProcess
            (object sender,
            EventArgs e)
        {
            // A call from a control (non-null sender) drops any queued commands. A call from code
            // with a null sender keeps them.
            if (sender != null)
            {
                GlobalSettings.PendingCommands = null;
                GlobalSettings.CommandsOnReturn = null;
            }

            // Roaming branch: every form must close first. If Localizer.CloseAllForms reports
            // failure, the session is left running.
            if (AppInfo != null &&
                AppInfo.IsRoaming)
            {
                if (!Localizer.CloseAllForms())
                {
                    return;
                }

                ResetSession();
                logoBox.Visible = false;

                // The kind is captured before Shutdown because AppInfo is set to null right after,
                // and the checks below still need it.
                var kind = AppInfo.CurrentKind;

                AppInfo.EnableMenus();
                AppInfo.Shutdown();

                AppInfo = null;

                // The timer's Tag picks the follow-up action. A pending dossier takes precedence
                // and returns before the export-folder case is looked at.
                if (!string.IsNullOrEmpty(GlobalSettings.PendingDossier))
                {
                    ActivationTimer.Tag =
                        StringTable.Lookup
                        (742176);

                    ActivationTimer.Enabled = true;
                    return;
                }

                // For the Torlevik kind with an export folder set, the timer starts only when
                // StartupItem is checked. Otherwise the method ends with no follow-up.
                if (kind == ExternalAppHost.ZallarelApplEnum.Torlevik
                    &&
                    GlobalSettings.ExportFolder != null)
                {
                    if (StartupItem.Checked)
                    {
                        ActivationTimer.Tag =
                            StringTable.Lookup
                            (737238);

                        ActivationTimer.Enabled = true;
                        return;
                    }
                }
            }
            else if (AppInfo != null)
            {
                // Non-roaming branch: it does nothing while the process exists, the kind is not
                // Idle and the frame is shown.
                if (
                    AppInfo.AppProcess != null
                    &&
                    AppInfo.CurrentKind !=
                    ExternalAppHost.ZallarelApplEnum.Idle
                    &&
                    !AppInfo.IsRoaming
                    &&
                    !AppInfo.IsFrameHidden)
                {
                    return;
                }

                bool hasExited = false;

                // If reading HasExited throws, for instance when AppProcess is null or the process
                // cannot be queried, hasExited stays false. The message is then still attempted,
                // and any failure of that is also swallowed.
                try
                {
                    hasExited = AppInfo.AppProcess.HasExited;
                }
                catch
                {
                }

                if (!hasExited)
                {
                    try
                    {
                        AppInfo.RouteMessage
                            (StringTable.Lookup
                            (742623));
                    }
                    catch
                    {
                    }

                    logoBox.Visible = false;
                }
            }
        }

        private void ExitIfNoOwnedForms
            (object sender,
            EventArgs e)
        {
            // Clears isUpdating before exiting; ConfirmAndExit sets it to true before Close
            // instead.
            isUpdating = false;

            if (AppInfo != null)
            {
                // In roaming mode, all forms are closed first. If ItemHost still owns any form
                // afterwards, the exit is abandoned.
                if (AppInfo.IsRoaming)
                {
                    MenuBuilder.OnCloseAllFormsClick(null, null);

                    if (GlobalSettings.ItemHost.OwnedForms.Length > 0)
                    {
                        return;
                    }
                }
            }

            Application.Exit();
        }

        private void ConfirmAndExit
            (object sender,
            EventArgs e)
        {
            // The user must answer yes before anything is closed. The dialog text is translated
            // from three looked-up strings, and the caption is left empty.
            if (!TorlevikUi.Dialogs.AnswerYesNo
                 (
                 Localizer.Translate
                    (GlobalSettings.PrimaryText,
                    StringTable.Lookup
                    (742678),
                    StringTable.Lookup
                    (742757),
                    StringTable.Lookup
                    (305)), "", GlobalSettings.PrimaryText))
            {
                return;
            }

            // The same owned-forms check as ExitIfNoOwnedForms: if any roaming form stays open
            // after the close-all call, the form is not closed.
            if (AppInfo != null &&
                AppInfo.IsRoaming)
            {
                MenuBuilder.OnCloseAllFormsClick(null, null);

                if (GlobalSettings.ItemHost.OwnedForms.Length > 0)
                {
                    return;
                }
            }

            isUpdating = true;
            Close();
        }

        private void ShowPanel
            (object sender,
            EventArgs e)
        {
            CountdownBar.Visible = true;
        }

        private void RunStartupCheck
            (object sender,
            EventArgs e)
        {
            bool available = CryptorHelper.IsAvailable();
        }

        /// <summary>
        /// Runs on exportWorker and polls every 100 ms until cancellation is requested. e.Argument
        /// must be this form's window handle as an IntPtr, or the cast throws. The loop acts only
        /// when AppInfo has a caption window, its kind is not Idle, and neither window is
        /// minimized.
        /// </summary>
        private void TrackForegroundWindowOrder
            (object sender,
            DoWorkEventArgs e)
        {
            var ownHandle = (IntPtr) e.Argument;

            while (!exportWorker.CancellationPending)
            {
                Thread.Sleep(100);

                var foreground = TorlevikWM.WMdll.GetForegroundWindow();

                if (AppInfo != null)
                {
                    if (AppInfo.CaptionWindow !=
                        IntPtr.Zero
                        &&
                        AppInfo.CurrentKind !=
                        ExternalAppHost.ZallarelApplEnum.Idle)
                    {
                        if (!TorlevikWM.WMdll.IsIconic(ownHandle))
                        {
                            if (!TorlevikWM.WMdll.IsIconic
                                (AppInfo.CaptionWindow))
                            {
                                // Reordering happens only while the user is in this pair of
                                // windows. That means the foreground is this form, parentHandle,
                                // the caption window, or a direct child of the caption window.
                                if (foreground == ownHandle || foreground == parentHandle
                                    ||
                                    foreground == AppInfo.CaptionWindow
                                    ||
                                    TorlevikWM.WMdll.GetParent(foreground) ==
                                    AppInfo.CaptionWindow)
                                {
                                    // Walks from ownHandle with direction 2, and again below with
                                    // direction 3, skipping invisible windows until a visible one
                                    // or a zero handle is reached. This finds the nearest visible
                                    // neighbours on each side.
                                    var nextBelow = TorlevikWM.WMdll.GetNextWindow(ownHandle, 2);

                                    while (!TorlevikWM.WMdll.IsWindowVisible(nextBelow) && nextBelow != IntPtr.Zero)
                                    {
                                        nextBelow = TorlevikWM.WMdll.GetNextWindow(nextBelow, 2);
                                    }

                                    var nextAbove = TorlevikWM.WMdll.GetNextWindow(ownHandle, 3);

                                    while (!TorlevikWM.WMdll.IsWindowVisible(nextAbove) && nextAbove != IntPtr.Zero)
                                    {
                                        nextAbove = TorlevikWM.WMdll.GetNextWindow(nextAbove, 3);
                                    }

                                    // If the caption window is already one of those neighbours,
                                    // the two windows are adjacent and nothing moves. Otherwise
                                    // the window not in the foreground is placed against the one
                                    // that is.
                                    if (nextAbove != AppInfo.CaptionWindow &&
                                        nextBelow != AppInfo.CaptionWindow)
                                    {
                                        if (foreground == ownHandle || foreground == parentHandle)
                                        {
                                            // Both calls pass the same flag value 83u and zero
                                            // coordinates. Only the order of the two handles
                                            // differs, depending on which side has the focus.
                                            TorlevikWM.WMdll.SetWindowPos
                                                (AppInfo.CaptionWindow,
                                                ownHandle, 0, 0, 0, 0, 83u);
                                        }
                                        else if (foreground == AppInfo.CaptionWindow ||
                                            TorlevikWM.WMdll.GetParent(foreground) ==
                                            AppInfo.CaptionWindow)
                                        {
                                            bool moved = TorlevikWM.WMdll.SetWindowPos(ownHandle,
                                                AppInfo.CaptionWindow, 0,
                                                0, 0, 0,
                                                83u);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Marks the work as cancelled so the worker's completion reports cancellation rather
            // than a normal finish.
            if (exportWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        private void AddEntryFromDialog
            (object sender,
            EventArgs e)
        {
            // Adding entries needs a non-blank OverrideLabel; a null, empty or whitespace-only
            // label returns at once.
            if (Labels.OverrideLabel == null ||
                Labels.OverrideLabel.Trim() == "")
            {
                return;
            }

            // A throwaway TimerPanel supplies the panel width for the fit check and is disposed on
            // both paths. For example, with confirmButton at Left 100 and Width 80, a panel 120
            // wide and three existing children, the right edge is 100+80+5+3*125+120 = 680. A form
            // 650 wide would then show the stop dialog.
            var probe = new TimerPanel();

            if (confirmButton.Left + confirmButton.Width + 5 +
                Guard.CountChildItems()*(probe.Width + 5) +
                probe.Width > Width)
            {
                probe.Dispose();

                TorlevikUi.Dialogs.Stop
                    (Localizer.Translate
                    (GlobalSettings.PrimaryText,
                    StringTable.Lookup
                    (742816),
                    StringTable.Lookup
                    (742893),
                    StringTable.Lookup
                    (2080)));

                return;
            }

            probe.Dispose();

            var dialog = new ComboTextDialog
                (Localizer.Translate
                (GlobalSettings.PrimaryText,
                StringTable.Lookup
                (742986),
                StringTable.Lookup
                (743063),
                StringTable.Lookup
                (2262)));

            // Places the dialog 8 px right of and 113 px below the form's top-left corner, in
            // screen coordinates.
            dialog.Location = new Point
                (8 + Left, 113 + Top);

            dialog.ShowDialog();

            if (dialog.DialogResult != DialogResult.OK)
            {
                return;
            }

            // Both combos are read the same way: one looked-up column gives the id as text,
            // another gives the trimmed name.
            DataRowView row =
                (DataRowView) dialog.ItemCombo.SelectedItem;

            var firstId = row
                [StringTable.Lookup
                (20582)].ToString();

            var firstName = row
                [StringTable.Lookup
                (152796)].ToString().Trim();

            row =
                (DataRowView) dialog.SecondCombo.SelectedItem;

            var secondId = row
                [StringTable.Lookup
                (20582)].ToString();

            var secondName = row
                [StringTable.Lookup
                (152796)].ToString().Trim();

            var text = dialog.InputBox.Text.Trim();

            // Children are laid out again before FindInsertIndex, so the index and the x position
            // computed below match the current order.
            Guard.LayoutChildItems();

            int tabIndex = Guard.FindInsertIndex();

            var panel = new TimerPanel
                (firstId, firstName, secondId, secondName, text);

            panel.TabIndex = tabIndex;
            // The x position follows the fit check's spacing. Index 1 sits 5 px right of
            // confirmButton, and index 3 sits 2*(panel.Width+5) further right. The y position is
            // fixed at 4.
            panel.Location = new Point
                (
                confirmButton.Left + confirmButton.Width + 5 +
                (tabIndex - 1)*(panel.Width + 5),
                4);

            Guard.Controls.Add(panel);
        }

        private void UncheckPopupButtons
            (object sender,
            EventArgs e)
        {
            // Acts only when the ribbon is collapsed in popup mode, there is no parent handle,
            // LanguageButton is closed, and the cursor is more than 118 px below the form's client
            // top.
            if (!MainRibbon.Expanded)
            {
                if (parentHandle == IntPtr.Zero)
                {
                    if (MainRibbon.IsPopupMode)
                    {
                        if (!LanguageButton.Expanded)
                        {
                            var cursorY = PointToClient
                                (new Point(Cursor.Position.X, Cursor.Position.Y)).Y;

                            if (cursorY > 118)
                            {
                                // Only the first checked tab, in this order, gets its click raised
                                // and then its Checked cleared; any later ones are left as they
                                // are.
                                if (HomeTab.Checked)
                                {
                                    HomeTab.RaiseClick();
                                    HomeTab.Checked = false;
                                }
                                else if (ReportsTab.Checked)
                                {
                                    ReportsTab.RaiseClick();
                                    ReportsTab.Checked = false;
                                }
                                else if (ToolsTab.Checked)
                                {
                                    ToolsTab.RaiseClick();
                                    ToolsTab.Checked = false;
                                }
                                else if (ModuleMenu.Checked)
                                {
                                    ModuleMenu.RaiseClick();
                                    ModuleMenu.Checked = false;
                                }
                                else if (homeTab.Checked)
                                {
                                    homeTab.RaiseClick();
                                    homeTab.Checked = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void RefreshBothPanels
            (object sender,
            EventArgs e)
        {
            // Runs FinishStartup with both flags true.
            FinishStartup(true, true);
        }

        private void ToggleSidePanel
            (object sender,
            EventArgs e)
        {
            // Each call flips versionText between shown and hidden.
            versionText.Visible = 
                !versionText.Visible;
        }
    }
}
