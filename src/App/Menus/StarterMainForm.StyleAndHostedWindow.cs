/*
 * Applies a visual style to the starter main form and coordinates an externally hosted application
 * window with it. ApplyStyle matches the style string against StringTable entries to pick a
 * DotNetBar manager style. It then records the data source name and Metro colour theme in
 * GlobalSettings, adjusts the Office 2007 colour table, labels, start button and button shapes,
 * and notifies the hosted application through AppInfo. Unless called for the initial load, it also
 * persists the choice. The event handlers share AppInfo: depending on whether the hosted window is
 * roaming and which ZallarelAppl kind it is, they reposition, refocus or reparent it, toggle
 * RefreshTimer, or finish startup.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using TorlevikApi;
using TorlevikUi.Interfaces;
using ZallarelAppl = App.Menus.ExternalAppHost.ZallarelApplEnum;

namespace App.Menus
{
    internal partial class StarterMainForm : RibbonBaseForm, IStarterMainForm
    {
        // ReSharper disable once InconsistentNaming
        private void ApplyStyle(string Style, bool bRefreshList, bool bInitial)
        {
            // The main form is told about the change first, with the caller's bRefreshList, before
            // this method may overwrite that flag for the Metro-family styles below.
            GlobalSettings.MainForm?.ChangeStyle(Style, bRefreshList);

            // Menu check marks are only cleared on user-driven changes; during the initial load
            // the menus are left as they are.
            if (bInitial == false)
            {
                if (!Style.StartsWith(StringTable.Lookup(20587)))
                {
                    // Enleve coche ancien mode Metro
                    foreach (ButtonItem buttonItem in defaultStyleItem.SubItems)
                        buttonItem.Checked = false;
                }
            }

            if (bInitial == false)
            {
                // Same idea for the second prefix family: when the new style does not start with
                // lookup 20598, every sub-item under closeButton is unchecked.
                if (!Style.StartsWith(StringTable.Lookup(20598)))
                {
                    foreach (ButtonItem buttonItem in closeButton.SubItems)
                        buttonItem.Checked = false;
                }
            }

            // Stays true only for the Office 2007 branches; the lookup-738726 style and both
            // prefix families clear it, which hides checkItem further down.
            var mode2010 = true;

            if (Style == StringTable.Lookup(738726))
            {
                styleManager.ManagerStyle = eStyle.Office2010Black;
                mode2010 = false;
                // For this style bRefreshList is forced to true, so animations stay on and the
                // gradient flattening further down is skipped.
                bRefreshList = true;
            }
            else if (Style.StartsWith(StringTable.Lookup(20587)))
            {
                styleManager.ManagerStyle = eStyle.Metro;
                mode2010 = false;
                // Both prefix families force bRefreshList to false, which turns animations off and
                // makes the colour table get flattened later.
                bRefreshList = false;
            }
            else if (Style.StartsWith(StringTable.Lookup(20598)))
            {
                styleManager.ManagerStyle = eStyle.Metro;
                mode2010 = false;
                bRefreshList = false;
            }
            else if (Style == StringTable.Lookup(732795))
            {
                styleManager.ManagerStyle = eStyle.Office2007Blue;
            }
            else if (Style == StringTable.Lookup(738737))
            {
                styleManager.ManagerStyle = eStyle.Office2007Black;
            }
            else if (Style == StringTable.Lookup(738748))
            {
                styleManager.ManagerStyle = eStyle.Office2007Silver;
            }
            else
            {
                // Any style matching none of the tests above falls back to VistaGlass here, while
                // mode2010 stays true.
                styleManager.ManagerStyle = eStyle.Office2007VistaGlass;
            }

            // Prefix styles carry a colour theme name inside the style string; other styles store
            // the whole string as the data source name and clear the theme.
            if (Style.StartsWith(StringTable.Lookup(20587)))
            {
                GlobalSettings.DataSourceName = StringTable.Lookup(20587);
                // Style with the lookup-738761 string appended is passed to Api.StrExtract with
                // that same string as both delimiters; the result is the theme name later resolved
                // into Metro generator parameters.
                GlobalSettings.MetroColorTheme = Api.StrExtract(Style + StringTable.Lookup(738761), StringTable.Lookup(738761), StringTable.Lookup(738761));
            }
            else if (Style.StartsWith(StringTable.Lookup(20598)))
            {
                GlobalSettings.DataSourceName = StringTable.Lookup(20598);
                GlobalSettings.MetroColorTheme = Api.StrExtract(Style + StringTable.Lookup(738761), StringTable.Lookup(738761), StringTable.Lookup(738761));
            }
            else
            {
                GlobalSettings.DataSourceName = Style;
                GlobalSettings.MetroColorTheme = null;
            }

            // Reflects the possibly overridden flag, not necessarily the caller's value.
            GlobalSettings.AnimationsEnabled = bRefreshList;

            if (mode2010 == false)
            {
                checkItem.Visible = false;
                // Checked ends up true only for the lookup-738726 style and false for both prefix
                // families; this value is what gets saved at the end.
                checkItem.Checked = !Style.StartsWith(StringTable.Lookup(20587)) &&
                                !Style.StartsWith(StringTable.Lookup(20598));
            }
            else
            {
                checkItem.Visible = true;

                // For Office 2007 styles, a Style that is not a member name of
                // eOffice2007ColorScheme is replaced by the lookup-738764 string. That replacement
                // is what the colour-table, label and saved-setting steps below then see.
                try
                {
                    _ = Enum.Parse(typeof(DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme), Style);
                }
                catch
                {
                    Style = StringTable.Lookup(738764);
                }
            }

            var renderer = GlobalManager.Renderer as Office2007Renderer;
            var colorTable = renderer.ColorTable;

            // Builds two gradients from the same pair of HTML colours, reversed for the top panels
            // so bottom and top backgrounds mirror each other.
            if (Style == StringTable.Lookup(732795))
            {
                var panelbottombackground = ColorTranslator.FromHtml(StringTable.Lookup(738785));
                var panelbottombackground2 = ColorTranslator.FromHtml(StringTable.Lookup(738800));
                colorTable.RibbonControl.PanelBottomBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(panelbottombackground, panelbottombackground2);
                colorTable.RibbonControl.PanelTopBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(panelbottombackground2, panelbottombackground);
                colorTable.Bar.ToolbarBottomBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(panelbottombackground, panelbottombackground2);
                colorTable.Bar.ToolbarTopBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(panelbottombackground2, panelbottombackground);
            }
            else if (Style == StringTable.Lookup(738764))
            {
                colorTable.ListViewEx.SelectionBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(Color.LightGray, Color.LightGray);
            }

            // Runs for both prefix families, because they forced bRefreshList to false, and for
            // any caller passing false with an Office 2007 style.
            if (bRefreshList == false)
            {
                Office2007ThemeFixer.FlattenOffice2007Gradients(colorTable);
            }

            // Pushes the colour table, as edited above, onto this form.
            RibbonPredefinedColorSchemes.ApplyOffice2007ColorTable(this);

            if (Style == StringTable.Lookup(738748))
            {
                StatusLabel.ForeColor = Color.Black;
            }
            else if (Style.StartsWith(StringTable.Lookup(20587)))
            {
                // Resolves the stored theme name into generator parameters before reading the
                // Metro colour table, so mc reflects that theme.
                StyleManager.MetroColorGeneratorParameters = TorlevikUi._Divers.MetroColorGeneratorParameterByName(GlobalSettings.MetroColorTheme);
                var mc = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
                // Bottom and top toolbar gradients use the Metro status bar colours in opposite
                // order at a 90 degree angle.
                colorTable.Bar.ToolbarBottomBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(mc.MetroStatusBar.BackgroundStyle.BackColor2,
                                                                                                      mc.MetroStatusBar.BackgroundStyle.BackColor, 90);
                colorTable.Bar.ToolbarTopBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(mc.MetroStatusBar.BackgroundStyle.BackColor,
                                                                                                   mc.MetroStatusBar.BackgroundStyle.BackColor2, 90);
                StatusLabel.ForeColor = mc.CanvasColor;
            }
            else if (Style.StartsWith(StringTable.Lookup(20598)))
            {
                // The second prefix family squares the form corners, turns off glass, forces Metro
                // styling and paints the toolbars and ribbon black.
                base.TopLeftCornerSize = 0;
                base.TopRightCornerSize = 0;
                base.BottomLeftCornerSize = 0;
                base.BottomRightCornerSize = 0;
                EnableGlass = false;
                base.Flat = true;
                barManager.Style = eDotNetBarStyle.Metro;
                styleManager.ManagerStyle = eStyle.Metro;

                StyleManager.MetroColorGeneratorParameters = TorlevikUi._Divers.MetroColorGeneratorParameterByName(GlobalSettings.MetroColorTheme);
                var mc = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
                colorTable.Bar.ToolbarBottomBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(Color.Black, Color.Black, 90);
                colorTable.Bar.ToolbarTopBackground = new DevComponents.DotNetBar.Rendering.LinearGradientColorTable(Color.Black, Color.Black, 90);
                StatusLabel.ForeColor = mc.CanvasColor;

                // One 12 point font instance named by lookup 737267 is shared by the two labels
                // and MainBar.
                var font1 = new Font(StringTable.Lookup(737267), 12f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
                StatusLabel.Font = font1;
                TertiaryLabel.Font = font1;
                MainBar.Font = font1;
                MainBar.Style = eDotNetBarStyle.Metro;

                MainRibbon.BackgroundStyle.BackColor = Color.Black;
                MainRibbon.BackgroundStyle.BackColor2 = Color.Black;

                CountdownBar.Visible = false;
                // In this style the countdown bar is hidden and the content panel shown.
                contentPanel.Visible = true;
            }
            else
            {
                StatusLabel.ForeColor = Color.White;
            }

            // The secondary and tertiary labels always follow whatever colour StatusLabel received
            // above.
            SecondaryLabel.ForeColor = StatusLabel.ForeColor;
            TertiaryLabel.ForeColor = StatusLabel.ForeColor;

            if (Style.StartsWith(StringTable.Lookup(20587)))
            {
                // Images are compared by reference, so the button is only reassigned when it does
                // not already hold this exact image object.
                if (startButton.Image != ImageResources.expand)
                {
                    startButton.Image = ImageResources.expand;
                    startButton.Text = "";
                    startButton.ColorTable = eButtonColor.Flat;
                }
            }
            // ReSharper disable once InvertIf
            else if (!Style.StartsWith(StringTable.Lookup(20587)) && startButton.Image != GetLogoImage())
            {
                startButton.Text = StringTable.Lookup(18237);
                startButton.Image = GetLogoImage();
                startButton.ColorTable = eButtonColor.Blue;
            }

            if (Style.StartsWith(StringTable.Lookup(20587)))
            {
                // ToolButtonA's Shape acts as the marker for all five buttons, since they are
                // always set or cleared together.
                if (ToolButtonA.Shape == null)
                {
                    ToolButtonA.Shape = new RoundRectangleShapeDescriptor();
                    ToolButtonB.Shape = new RoundRectangleShapeDescriptor();
                    ExitItem.Shape = new RoundRectangleShapeDescriptor();
                    ExportButton.Shape = new RoundRectangleShapeDescriptor();
                    exitButton.Shape = new RoundRectangleShapeDescriptor();
                }
            }
            else if (Style.StartsWith(StringTable.Lookup(20587)) == false)
            {
                if (ToolButtonA.Shape != null)
                {
                    ToolButtonA.Shape = null;
                    ToolButtonB.Shape = null;
                    ExitItem.Shape = null;
                    ExportButton.Shape = null;
                    exitButton.Shape = null;
                }
            }

            // The hosted application only gets a message when one of a non-default kind is
            // attached. The message holds the style, one of two flag strings chosen by
            // bRefreshList, and the form's BackColor R, G and B joined by the lookup-170535
            // separator.
            if (AppInfo != null && AppInfo.CurrentKind != default(ZallarelAppl))
            {
                AppInfo.RouteMessage(
                    StringTable.Lookup(738815) + Style + Api.Iif(bRefreshList, StringTable.Lookup(76100), StringTable.Lookup(50523))
                    + StringTable.Lookup(738872) + BackColor.R + StringTable.Lookup(170535)
                    + BackColor.G + StringTable.Lookup(170535) + BackColor.B + StringTable.Lookup(19773));
            }

            Invalidate();

            // Nothing is written during the initial load, so applying the stored style at startup
            // does not save it again.
            if (bInitial == false)
            {
                Localizer.SaveSetting(StringTable.Lookup(732804), Style);
                Localizer.SaveSetting(StringTable.Lookup(738885),
                    Api.Iif(checkItem.Checked, StringTable.Lookup(76100), StringTable.Lookup(50523)));
            }
        }

        private Image GetLogoImage()
        {
            // Same image object each call, which lets the reference comparison in ApplyStyle
            // detect an unchanged start button.
            return ImageResources.torlevik2013_24;
        }
        // ReSharper disable once InconsistentNaming
        private void OnIdleUpdate(object Sender, EventArgs e)
        {
            // Re-runs the resize logic inside a suspended layout so the resulting control changes
            // are laid out once.
            if (SkipLayout == false)
            {
                SuspendLayout();

                OnFormResize(null, null);
                Invalidate();

                ResumeLayout();
            }

            // The refresh timer only runs while the ribbon is collapsed and a hosted application
            // of a non-default kind is present.
            if (MainRibbon.Expanded || AppInfo == null ||
                AppInfo.CurrentKind == default(ZallarelAppl))
            {
                RefreshTimer.Enabled = false;
            }
            else
            {
                RefreshTimer.Enabled = true;
            }
        }

        // ReSharper disable once InconsistentNaming
        private void OnSessionPing(object Sender, EventArgs e)
        {
            if (AppInfo != null)
            {
                // Roaming windows are left where they are; only a non-roaming hosted window is
                // snapped back into position on each ping.
                if (AppInfo.IsRoaming == false)
                {
                    AppInfo.PositionAppWindow();
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void OnMainFormResize(object Sender, EventArgs e)
        {
            if (AppInfo != null)
            {
                // A non-roaming window is repositioned and the handler ends here, so the clamping
                // below is reached only when AppInfo is null or roaming.
                if (AppInfo.IsRoaming == false)
                {
                    AppInfo.PositionAppWindow();
                    return;
                }
            }

            if (AppInfo != null)
            {
                if (AppInfo.IsRoaming)
                {
                    // Clamping needs TorlevikVersion at least 850 and a form that is not
                    // minimized.
                    if (TorlevikUi.Globals.TorlevikVersion >= 850)
                    {
                        if (WindowState != FormWindowState.Minimized)
                        {
                            ClampWidgetLocations();
                        }
                    }
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void OnForegroundCheck(object Sender, EventArgs e)
        {
            if (AppInfo != null)
            {
                if (AppInfo.IsRoaming == false)
                {
                    // Only for the Torlevik kind: if neither its caption window nor its app window
                    // is in the foreground, the app window is brought forward.
                    if (AppInfo.CurrentKind == ZallarelAppl.Torlevik)
                    {
                        if (TorlevikWM.WMdll.GetForegroundWindow() != AppInfo.CaptionWindow)
                        {
                            if (TorlevikWM.WMdll.GetForegroundWindow() != AppInfo.AppWindow)
                            {
                                _ = TorlevikWM.WMdll.SetForegroundWindow(AppInfo.AppWindow);
                            }
                        }
                    }
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void OnAttachWindow(object Sender, EventArgs e)
        {
            // Reparenting happens only in WithSetParent mode, for a non-roaming hosted window
            // whose caption handle is not zero; the caption window becomes a child of this form's
            // handle.
            if (ApplMode == RibbonBaseForm.ApplModeEnum.WithSetParent)
            {
                if (AppInfo != null)
                {
                    if (AppInfo.CaptionWindow != IntPtr.Zero)
                    {
                        if (AppInfo.IsRoaming == false)
                        {
                            _ = TorlevikWM.WMdll.SetParent(AppInfo.CaptionWindow, Handle);
                        }
                    }
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        private void OnFormLoad2(object Sender, EventArgs e)
        {
            // Startup is finished before the hosted kind is checked.
            FinishStartup(true, true);

            // Without a hosted application, or with any kind other than Multi, the multi document
            // is opened and ExpandableItem is left alone; only a Multi host gets it expanded.
            if (AppInfo == null ||
                AppInfo.CurrentKind != ZallarelAppl.Multi)
            {
                DocumentOpener.OpenMultiDocument(this);
                return;
            }
            ExpandableItem.Expanded = true;
        }
    }
}
