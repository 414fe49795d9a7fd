/*
 * Routes keystrokes for the main starter form and finishes its startup sequence. HandleKeyDown has
 * two separate paths, chosen by AppInfo. In roaming mode it runs actions found in two global key
 * tables. When the frame is hidden and not roaming, it forwards Ctrl, Alt and function keys as
 * text messages through AppInfo.RouteMessage. The FinishStartup overloads all end in the
 * three-argument version, which closes the splash or records a result code, restores the cursor
 * and may bring the application window forward; the SQL-ready handler and two ApplyStyle wrappers
 * feed into the same form.
 */
namespace App.Menus {
    using System;
    using System.Runtime;
    using System.Data.SqlClient;
    using System.Windows.Forms;
    using System.Windows;
    using TorlevikApi;
    using DevComponents.DotNetBar;
    using DevComponents.DotNetBar.SuperGrid;
    using TorlevikWM;
    using DevComponents.DotNetBar.Controls;
    using TorlevikComponents.dsConfigTableAdapters;
    using TorlevikUi;
    using TorlevikUi.Forms;
    using Torlevik;
    using TorlevikUi.UserControls.Buttons;
    using TorlevikUi.UserControls.Divers;
    using TorlevikUi.UserControls.PropUserControls;
    using TorlevikUi.UserControls.GridsGroupsUserControls;
    using System.Net.Mail;
    using TorlevikUi.Functions;
    internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm {
        /// <summary>
        /// The roaming block and the hidden-frame block test IsRoaming in opposite ways, so at most
        /// one of them runs for a key. Inside the roaming block both tables are checked, and a hit
        /// in the first does not stop the second from also firing.
        /// </summary>
        private void HandleKeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
            if (AppInfo != null && AppInfo.CurrentKind == ExternalAppHost.ZallarelApplEnum.Torlevik && AppInfo.IsRoaming) {
                if (TorlevikUi.Globals.FunctionKeysMajuro != null) {
                    // KeyData carries the modifiers too, so Ctrl+F5 and F5 are separate entries in
                    // this table.
                    if (TorlevikUi.Globals.FunctionKeysMajuro.ContainsKey(e.KeyData)) {
                        TorlevikUi.Globals.FunctionKeysMajuro[e.KeyData].Exec();
                        e.Handled = true;
                    }
                }
                if (TorlevikUi.Globals.TouchesMajuro != null) {
                    // The test passes when the modifiers are exactly Control, with any key, or for
                    // F1 to F20 whatever the modifiers are. Ctrl+Shift+A fails the test, while
                    // Shift+F5 passes. F21 to F24 never reach the second table.
                    if (e.Modifiers == System.Windows.Forms.Keys.Control || e.KeyCode == System.Windows.Forms.Keys.F1 || e.KeyCode == System.Windows.Forms.Keys.F2 || e.KeyCode == System.Windows.Forms.Keys.F3 || e.KeyCode == System.Windows.Forms.Keys.F4 || e.KeyCode == System.Windows.Forms.Keys.F5 || e.KeyCode == System.Windows.Forms.Keys.F6 || e.KeyCode == System.Windows.Forms.Keys.F7 || e.KeyCode == System.Windows.Forms.Keys.F8 || e.KeyCode == System.Windows.Forms.Keys.F9 || e.KeyCode == System.Windows.Forms.Keys.F10 || e.KeyCode == System.Windows.Forms.Keys.F11 || e.KeyCode == System.Windows.Forms.Keys.F12 || e.KeyCode == System.Windows.Forms.Keys.F13 || e.KeyCode == System.Windows.Forms.Keys.F14 || e.KeyCode == System.Windows.Forms.Keys.F15 || e.KeyCode == System.Windows.Forms.Keys.F16 || e.KeyCode == System.Windows.Forms.Keys.F17 || e.KeyCode == System.Windows.Forms.Keys.F18 || e.KeyCode == System.Windows.Forms.Keys.F19 || e.KeyCode == System.Windows.Forms.Keys.F20) {
                        // The shortcut name is the key name, with a looked-up prefix only when
                        // Control is the sole modifier. Shift+F5 therefore yields the same name as
                        // plain F5, while Ctrl+F5 gets the prefix. An unrecognised name gives None
                        // and is ignored.
                        DevComponents.DotNetBar.eShortcut b = TorlevikUi._Divers.ToShortcut((e.Modifiers == System.Windows.Forms.Keys.Control ? StringTable.Lookup(737580) : "") + e.KeyCode.ToString());
                        if (b != DevComponents.DotNetBar.eShortcut.None) {
                            if (TorlevikUi.Globals.TouchesMajuro.ContainsKey(b)) {
                                // Shortcuts registered without UseInMainForm are skipped here, so
                                // the key is left unhandled.
                                if (TorlevikUi.Globals.TouchesMajuro[b].UseInMainForm) {
                                    TorlevikUi.Globals.TouchesMajuro[b].InvokeByCode();
                                    e.Handled = true;
                                }
                            }
                        }
                    }
                }
            }
            // In this mode the keys are forwarded to the host rather than handled, and e.Handled
            // is never set. The key still continues through normal WinForms processing after the
            // message is sent.
            if (AppInfo != null && AppInfo.CurrentKind == ExternalAppHost.ZallarelApplEnum.Torlevik && AppInfo.IsFrameHidden && !AppInfo.IsRoaming) {
                // Control is tested before Alt, so Ctrl+Alt combinations go out as Ctrl messages.
                // The key name sits between a looked-up prefix and suffix; Ctrl+S sends prefix +
                // "S" + suffix.
                if (e.Control) {
                    AppInfo.RouteMessage(StringTable.Lookup(737591) + e.KeyCode.ToString() + StringTable.Lookup(737624));
                    return;
                } else if (e.Alt) {
                    // Alt+Tab, the Control key itself and Snapshot are not forwarded. They fall
                    // out of the method with no message.
                    if (!(e.KeyCode == System.Windows.Forms.Keys.Tab || e.KeyCode == System.Windows.Forms.Keys.ControlKey || e.KeyCode == System.Windows.Forms.Keys.Snapshot)) {
                        AppInfo.RouteMessage(StringTable.Lookup(737631) + e.KeyCode.ToString() + StringTable.Lookup(737624));
                        return;
                    }
                } else {
                    // Each plain function key F1 to F24 sends its own fixed looked-up message. Any
                    // other key without Ctrl or Alt sends nothing.
                    if (e.KeyCode == System.Windows.Forms.Keys.F1) {
                        AppInfo.RouteMessage(StringTable.Lookup(737662));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F2) {
                        AppInfo.RouteMessage(StringTable.Lookup(737705));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F3) {
                        AppInfo.RouteMessage(StringTable.Lookup(737748));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F4) {
                        AppInfo.RouteMessage(StringTable.Lookup(737791));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F5) {
                        AppInfo.RouteMessage(StringTable.Lookup(737834));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F6) {
                        AppInfo.RouteMessage(StringTable.Lookup(737877));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F7) {
                        AppInfo.RouteMessage(StringTable.Lookup(737920));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F8) {
                        AppInfo.RouteMessage(StringTable.Lookup(737963));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F9) {
                        AppInfo.RouteMessage(StringTable.Lookup(738006));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F10) {
                        AppInfo.RouteMessage(StringTable.Lookup(738049));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F11) {
                        AppInfo.RouteMessage(StringTable.Lookup(738094));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F12) {
                        AppInfo.RouteMessage(StringTable.Lookup(738139));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F13) {
                        AppInfo.RouteMessage(StringTable.Lookup(738184));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F14) {
                        AppInfo.RouteMessage(StringTable.Lookup(738229));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F15) {
                        AppInfo.RouteMessage(StringTable.Lookup(738276));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F16) {
                        AppInfo.RouteMessage(StringTable.Lookup(738321));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F17) {
                        AppInfo.RouteMessage(StringTable.Lookup(738366));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F18) {
                        AppInfo.RouteMessage(StringTable.Lookup(738411));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F19) {
                        AppInfo.RouteMessage(StringTable.Lookup(738456));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F20) {
                        AppInfo.RouteMessage(StringTable.Lookup(738501));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F21) {
                        AppInfo.RouteMessage(StringTable.Lookup(738546));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F22) {
                        AppInfo.RouteMessage(StringTable.Lookup(738591));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F23) {
                        AppInfo.RouteMessage(StringTable.Lookup(738636));
                        return;
                    } else if (e.KeyCode == System.Windows.Forms.Keys.F24) {
                        AppInfo.RouteMessage(StringTable.Lookup(738681));
                    }
                }
            }
        }
        /// <summary>
        /// Same as a normal startup finish, not triggered by a connection, that brings the window
        /// to the front.
        /// </summary>
        internal void FinishStartup() {
            FinishStartup(false);
        }
        /// <summary>
        /// Keeps the default of bringing the window forward.
        /// </summary>
        internal void FinishStartup(bool fromConnection) {
            FinishStartup(fromConnection, false);
        }
        /// <summary>
        /// When a splash window exists it is closed, disposed and cleared, so a second call will
        /// not touch it again, and ResultCode is left as it was. Only without a splash is
        /// ResultCode picked between 2 and 1 by fromConnection.
        /// </summary>
        internal void FinishStartup(bool fromConnection, bool stayInBackground) {
            if (SplashWindow != null) {
                SplashWindow.Close();
                SplashWindow.Dispose();
                SplashWindow = null;
            } else {
                ResultCode = TorlevikApi.Api.Iif(fromConnection, 2, 1);
            }
            // Not roaming, the cursor is reset directly. Roaming, ResetCursor is queued on
            // GlobalSettings.ItemHost with BeginInvoke and is not awaited, so the cursor may still
            // be busy when this method returns. With a null AppInfo the cursor is not touched.
            if (AppInfo != null && !AppInfo.IsRoaming) {
                this.Cursor = System.Windows.Forms.Cursors.Default;
            } else if (AppInfo != null && AppInfo.IsRoaming) {
                System.IAsyncResult n = GlobalSettings.ItemHost.BeginInvoke(new TorlevikUi.Delegates.GenericDelegateVoidNoParam(ResetCursor));
            }
            if (!stayInBackground) {
                // The application window is brought forward only when AppInfo exists and
                // CurrentKind is not the enum's zero value.
                if (AppInfo != null && (int)AppInfo.CurrentKind != 0) {
                    TorlevikWM.WMdll.SetForegroundWindow(AppInfo.AppWindow);
                }
            }
        }
        /// <summary>
        /// The BeforeRepairOrAskPassword hook is cleared before startup finishes. Startup then
        /// completes as connection-driven, giving ResultCode 2 when there is no splash, and stays
        /// in the background.
        /// </summary>
        private void OnSqlConnectionReady(object sender, System.EventArgs e) {
            TorlevikApi.TorlevikSqlConnection.BeforeRepairOrAskPassword = null;
            FinishStartup(true, true);
        }
        /// <summary>
        /// Used as the delegate target for the asynchronous cursor reset in roaming mode.
        /// </summary>
        private void ResetCursor() {
            this.Cursor = System.Windows.Forms.Cursors.Default;
        }
        /// <summary>
        /// Passes true as the third ApplyStyle argument and catches nothing, so any exception
        /// reaches the caller.
        /// </summary>
        private void OpenSilently(string name, bool option) {
            ApplyStyle(name, option, true);
        }
        /// <summary>
        /// Passes false as the third argument, and any exception from ApplyStyle is swallowed and
        /// replaced by a stop dialog.
        /// </summary>
        private void OpenWithErrorDialog(string name, bool option) {
            try {
                ApplyStyle(name, option, false);
            } catch {
                // Iif_langue chooses among three looked-up texts according to
                // GlobalSettings.PrimaryText.
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(732839), StringTable.Lookup(732956), StringTable.Lookup(733140)));
            }
        }
    }
}
