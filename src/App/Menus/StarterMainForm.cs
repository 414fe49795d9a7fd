/*
 * Runs the starter form's startup sequence. It reads a marker file and the command-line arguments,
 * resolves the application and export paths from ini files, and restores the saved window
 * placement. It then picks an application mode for terminal sessions and builds the ribbon with
 * the saved language, color scheme and theme menus. Last, it creates the TorlevikUi.Main form with
 * a hashed session password and wires the API wait events. Order matters because later steps read
 * GlobalSettings values set earlier: AppPath comes before AppFolder, PrimaryText before the tab
 * texts, ExportFolder before the menu enabling, and InitializeComponent before any control access.
 */
using System;
using System.IO;
using System.Web;
using System.Reflection.Emit;
using System.Windows.Forms;
using System.Drawing;
using System.Net.Mail;
using TorlevikApi;
using TorlevikUi.Interfaces;
using TorlevikUi;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Rendering;
using TorlevikTunnel;
using System.Security.Policy;
using System.Security;
using TorlevikIni;
namespace App.Menus {
internal partial class StarterMainForm : RibbonBaseForm, TorlevikUi.Interfaces.IStarterMainForm {
private DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme colorScheme = DevComponents.DotNetBar.Rendering.eOffice2007ColorScheme.VistaGlass;
internal IntPtr parentHandle = IntPtr.Zero;
internal string startupText = "";
private bool allowClose = true;
/// <summary>
/// args is kept in commandArgs, and assemblyResolver is only used near the end, where it is removed
/// from AssemblyResolve.
/// </summary>
public StarterMainForm(string[] args,System.ResolveEventHandler assemblyResolver) {
commandArgs = args;
GlobalSettings.FlagDefaultOn = false;
// IsDeveloperMachine becomes true only when the marker file's text contains all three looked-up
// strings; missing any one leaves it false.
string markerText = TorlevikApi.Api.FileToStr(StringTable.Lookup(753272));
if (markerText.Contains(StringTable.Lookup(753347)) && markerText.Contains(StringTable.Lookup(753374)) && markerText.Contains(StringTable.Lookup(753405))) {
GlobalSettings.IsDeveloperMachine = true;
} else {
GlobalSettings.IsDeveloperMachine = false;
}
// These API error and stop handlers are subscribed before any other setup, so they are already
// attached while the rest of the constructor runs.
TorlevikApi.Api.ZstoperrorEvent += new TorlevikApi.Api.ZstoperrorEventHandler(OnApiError);
TorlevikApi.Api.StopEvent += new TorlevikApi.Api.StopEventHandler(OnStopRequested);
Boolean forceSetParent = false;
Boolean useTransparency = false;
Boolean keepWritable = false;
Boolean forceInitialized = false;
var arguments = args;
// Each argument is upper-cased before the comparisons, so the argument's letter case does not
// matter. Three different values all force SetParent mode, and one forces isInitialized.
foreach (var arg in arguments) {
if (arg.ToUpper() == StringTable.Lookup(753490)) {
forceSetParent = true;
} else if (arg.ToUpper() == StringTable.Lookup(753495)) {
forceSetParent = true;
} else if (arg.ToUpper() == StringTable.Lookup(753504)) {
forceSetParent = true;
} else if (arg.ToUpper() == StringTable.Lookup(753515)) {
forceInitialized = true;
} else if (arg.StartsWith(StringTable.Lookup(753532)) && arg.Length>8) {
statusText=arg.Substring(8);
}
}
GlobalSettings.ItemHost=this;
this.Cursor = Cursors.WaitCursor;
// A per-machine local folder is read from the ini file in the startup folder, using the machine
// name as key, and trimmed.
if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + StringTable.Lookup(753549))) {
SettingsStore settingsStore = new SettingsStore(System.Windows.Forms.Application.StartupPath + StringTable.Lookup(753549));
GlobalSettings.LocalFolder = settingsStore.IniReadValue(StringTable.Lookup(18237), Environment.MachineName).Trim();
if (GlobalSettings.LocalFolder != "")
{
// The separator is appended at most once, so the later concatenation of a file name onto
// LocalFolder forms a valid path.
if (!GlobalSettings.LocalFolder.EndsWith(StringTable.Lookup(18099))) {
GlobalSettings.LocalFolder += StringTable.Lookup(18099);
}
}
}
// The presence of this file alone sets IsInitialized; nothing here sets it back to false.
if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + StringTable.Lookup(753578))) {
GlobalSettings.IsInitialized = true;
}
if (GlobalSettings.IsInitialized) {
GlobalSettings.AppPath = TorlevikApi.Api.AddBS(System.Windows.Forms.Application.StartupPath) + StringTable.Lookup(753611);
// The ini file is located by cutting the last six characters off AppPath and appending another
// name.
TorlevikIni.IniFile iniFile = new TorlevikIni.IniFile(GlobalSettings.AppPath.Substring(0, GlobalSettings.AppPath.Length - 6) + StringTable.Lookup(18206));
// ExportFolder is AppPath only when the ini value equals the looked-up value; any other value
// clears it to null.
if (iniFile.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(735344)).Trim() != StringTable.Lookup(76100)) {
GlobalSettings.ExportFolder = null;
} else {
GlobalSettings.ExportFolder = GlobalSettings.AppPath;
}
} else {
// Uses LocalFolder when one was read, otherwise the startup path passed through AddBS.
GlobalSettings.AppPath = TorlevikApi.Api.Iif(GlobalSettings.LocalFolder != "", GlobalSettings.LocalFolder, TorlevikApi.Api.AddBS(System.Windows.Forms.Application.StartupPath)) + StringTable.Lookup(753624);
GlobalSettings.ExportFolder = TorlevikApi.Api.AddBS(System.Windows.Forms.Application.StartupPath) + StringTable.Lookup(753661);
}
// AppFolder must follow the AppPath choice above, since it is derived from AppPath's directory.
GlobalSettings.AppFolder = TorlevikApi.Api.AddBS(TorlevikApi.Api.JustPath(GlobalSettings.AppPath));
GlobalSettings.Theme = TorlevikApi.Api.AddBS(System.Windows.Forms.Application.StartupPath);
var savedSize = new System.Drawing.Size(0, 0);
string placement = "";
// A saved placement is applied only without virtualUi and only when the current screen layout
// equals the stored one.
if (virtualUi == null) {
placement = Localizer.GetSetting(StringTable.Lookup(737424));
if (placement != "") {
if (Localizer.GetScreenLayout() == Localizer.GetSetting(StringTable.Lookup(737449))) {
var parts = placement.Split(',');
// The placement format is x,y,width,height with an optional fifth field. For "100,50,800,600" the
// fifth value defaults to 0, giving a Normal window at (100,50) sized 800x600; "100,50,800,600,1"
// gives Maximized. Fields past the fifth are ignored, and a non-numeric field counts as 0.
if (parts.Length >= 4) {
int[] values = new int[5];
for (int i = 0; i < 5; i++) {
if (parts.Length == 4 && i == 4) {
values[4] = 0;
continue;
}
bool parsed = Int32.TryParse(parts[i], out values[i]);
if (!parsed) {
values[i] = 0;
}
}
// A zero width or height discards the whole placement, so savedSize stays empty.
if (values[2] != 0 && values[3] != 0) {
if (values[4] == 0) {
WindowState = System.Windows.Forms.FormWindowState.Normal;
} else {
WindowState = System.Windows.Forms.FormWindowState.Maximized;
}
Location = new System.Drawing.Point(values[0], values[1]);
Size = new System.Drawing.Size(values[2], values[3]);
savedSize = this.Size;
// isDragging is set only when a saved placement was actually applied.
isDragging = true;
}
}
}
}
}
// Without a usable saved placement the form opens maximized.
if (savedSize.Width == 0) {
this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
}
isInitialized = forceInitialized || Localizer.GetSetting(StringTable.Lookup(753680), true) == StringTable.Lookup(76100);
// SetParent mode is used in any terminal session or when one of the three arguments asked for it.
if (System.Windows.Forms.SystemInformation.TerminalServerSession || forceSetParent) {
ApplMode = ApplModeEnum.WithSetParent;
}
if (System.Windows.Forms.SystemInformation.TerminalServerSession) {
if (useTransparency) {
ApplMode = ApplModeEnum.WithTransparency;
}
}
string sessionName;
sessionName = System.Environment.GetEnvironmentVariable(StringTable.Lookup(753697));
// In a terminal session without virtualUi, a session name with the looked-up prefix makes the
// application read-only and switches it to transparency mode, overriding the mode chosen above.
if (virtualUi == null && System.Windows.Forms.SystemInformation.TerminalServerSession) {
if (sessionName.StartsWith(StringTable.Lookup(753720)) && !keepWritable) {
GlobalSettings.IsReadOnly = true;
ApplMode = ApplModeEnum.WithTransparency;
}
}
GlobalSettings.PrimaryText = Localizer.GetLanguage();
if (!System.IO.Directory.Exists(StringTable.Lookup(753727))) {
System.IO.DirectoryInfo createdDirectory = System.IO.Directory.CreateDirectory(StringTable.Lookup(753727));
}
// On OS major version 6 or later, the question icon is written as a PNG once, only when the file
// is not there yet.
if (System.Environment.OSVersion.Version.Major >= 6) {
if (!System.IO.File.Exists(StringTable.Lookup(753750))) {
System.Drawing.Image iconImage = Localizer.GetIconImage(System.Windows.Forms.MessageBoxIcon.Question);
iconImage.Save(StringTable.Lookup(753750), System.Drawing.Imaging.ImageFormat.Png);
}
}
// Controls exist only after this call, so every control access must come after it.
this.InitializeComponent();
this.startButton.Image = this.GetLogoImage();
this.NoticePanel.AutoSize = true;
// Reapplies the restored size after the controls are built.
if (savedSize.Width > 0) {
this.Size = savedSize;
}
this.InitializeForm();
// Two languages use fixed tab texts and one goes through Translate; any other language keeps the
// designer texts.
if (GlobalSettings.PrimaryText == StringTable.Lookup(18200)) {
this.HomeTab.Text = HomeTab.DutchText;
this.ReportsTab.Text = ReportsTab.DutchText;
this.ToolsTab.Text = ToolsTab.DutchText;
this.versionText.Text = StringTable.Lookup(753799);
} else if (GlobalSettings.PrimaryText == StringTable.Lookup(18203)) {
this.HomeTab.Text = HomeTab.EnglishText;
this.ReportsTab.Text = ReportsTab.EnglishText;
this.ToolsTab.Text = ToolsTab.EnglishText;
this.versionText.Text = StringTable.Lookup(753852);
} else if (GlobalSettings.PrimaryText == StringTable.Lookup(302)) {
this.HomeTab.Text = Localizer.Translate(GlobalSettings.PrimaryText, HomeTab.FrenchText);
this.ReportsTab.Text = Localizer.Translate(GlobalSettings.PrimaryText, ReportsTab.FrenchText);
this.ToolsTab.Text = Localizer.Translate(GlobalSettings.PrimaryText, this.ToolsTab.Text);
this.versionText.Text = Localizer.Translate(GlobalSettings.PrimaryText, this.versionText.Text);
}
this.ExpandableItem.ShowSubItems = false;
this.MainRibbon.SelectedRibbonTabItem = this.HomeTab;
string colorSchemeName = Localizer.GetSetting(StringTable.Lookup(732804));
string schemeVersion = Localizer.GetSetting(StringTable.Lookup(753899));
// When the stored scheme version differs, the scheme is reset to the default and the version,
// scheme and animation settings are saved. This happens once per version change.
if (schemeVersion != StringTable.Lookup(753918))
{
colorSchemeName = StringTable.Lookup(753925);
Localizer.SaveSetting(StringTable.Lookup(753899), StringTable.Lookup(753918));
Localizer.SaveSetting(StringTable.Lookup(732804), StringTable.Lookup(753925));
Localizer.SaveSetting(StringTable.Lookup(738885), StringTable.Lookup(50523));
}
// An empty scheme name, or the one looked-up name, falls back to the default scheme.
if (colorSchemeName == "") {
colorSchemeName = StringTable.Lookup(753925);
}
if (colorSchemeName == StringTable.Lookup(20587)) {
colorSchemeName = StringTable.Lookup(753925);
}
string animationSetting;
animationSetting = Localizer.GetSetting(StringTable.Lookup(738885));
// With no stored animation setting, terminal sessions default to one value and other sessions to
// the other. The checkbox and OpenSilently both get whether it equals Lookup(76100).
if (animationSetting == "") {
if (System.Windows.Forms.SystemInformation.TerminalServerSession) {
animationSetting = StringTable.Lookup(50523);
} else {
animationSetting = StringTable.Lookup(76100);
}
}
this.checkItem.Checked = animationSetting == StringTable.Lookup(76100);
this.OpenSilently(colorSchemeName, animationSetting == StringTable.Lookup(76100));
this.filterButton.Checked = colorSchemeName == StringTable.Lookup(732795);
this.sortButton.Checked = colorSchemeName == StringTable.Lookup(738737);
this.groupButton.Checked = colorSchemeName == StringTable.Lookup(738748);
this.viewButton.Checked = colorSchemeName == StringTable.Lookup(738764);
this.settingsButton.Checked = colorSchemeName == StringTable.Lookup(738726);
// These two items are checked by prefix rather than exact name; closeButton is hidden but still
// receives the color submenu built below.
this.defaultStyleItem.Checked = colorSchemeName.StartsWith(StringTable.Lookup(20587));
this.closeButton.Checked = colorSchemeName.StartsWith(StringTable.Lookup(20598));
this.closeButton.Visible = false;
string startupSetting = Localizer.GetSetting(StringTable.Lookup(742604));
// The startup item is checked unless the setting equals Lookup(50523); the export checks below may
// override this.
if (startupSetting != StringTable.Lookup(50523)) {
this.StartupItem.Checked = true;
} else {
this.StartupItem.Checked = false;
}
this.StatusLabel.Text = "";
this.CountdownBar.MinimumSize = new System.Drawing.Size(0, 19);
// File.Exists returns false for null, so a null ExportFolder always takes this branch. An existing
// path, or one ending in the looked-up suffix, goes to the else branch.
if (!System.IO.File.Exists(GlobalSettings.ExportFolder) && (GlobalSettings.ExportFolder == null || !GlobalSettings.ExportFolder.EndsWith(StringTable.Lookup(753952)))) {
GlobalSettings.ExportFolder = null;
this.ExpandableItem.Enabled = false;
this.ToolButtonA.Enabled = false;
this.ToolButtonB.Enabled = false;
this.StartupItem.Enabled = false;
this.StartupItem.Checked = true;
} else {
// An uninitialized install probes ExportFolder minus its last three characters; an initialized one
// probes it minus six with a name appended. Only when the probed file exists are the search text
// and stored settings loaded; otherwise the startup item is disabled and unchecked.
if (!GlobalSettings.IsInitialized) {
if (System.IO.File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 3))) {
GlobalSettings.ReferenceDossierCode = Localizer.LoadSearchText();
Localizer.ApplyStoredSettings();
} else {
this.StartupItem.Enabled = false;
this.StartupItem.Checked = false;
}
} else if (System.IO.File.Exists(GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 6) + StringTable.Lookup(753967))) {
GlobalSettings.ReferenceDossierCode = Localizer.LoadSearchText();
Localizer.ApplyStoredSettings();
} else {
this.StartupItem.Enabled = false;
this.StartupItem.Checked = false;
}
// Exactly one of deleteAction and menuLoadDbf is shown. For example, MaxItems 725 shows
// deleteAction and hides menuLoadDbf and helpAction, while 730 shows helpAction too.
this.deleteAction.Visible = GlobalSettings.MaxItems >= 720;
this.menuLoadDbf.Visible = GlobalSettings.MaxItems < 720;
this.helpAction.Visible = GlobalSettings.MaxItems >= 730;
this.sortAction.Visible = false;
}
// The recent menu is rebuilt only after the paths and export state above are settled.
DatabaseMaintenance.RebuildRecentMenu(this);
ApplyLanguage(GlobalSettings.PrimaryText);
this.ExportButton.Enabled = System.IO.File.Exists(StringTable.Lookup(737493));
// A stored value of Lookup(50523) starts the form collapsed by calling ToggleExpanded with no
// sender.
if (Localizer.GetSetting(StringTable.Lookup(742575)) == StringTable.Lookup(50523)) {
ToggleExpanded(null, null);
}
// Builds one style menu item for each predefined theme, skipping the excluded prefixes and name.
foreach (var colors in DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters.GetAllPredefinedThemes()) {
if (!colors.ThemeName.StartsWith(StringTable.Lookup(738737)) && colors.ThemeName != StringTable.Lookup(754006) && !colors.ThemeName.StartsWith(StringTable.Lookup(20598))) {
StyleManager.MetroColorGeneratorParameters = colors;
DevComponents.DotNetBar.Metro.ColorTables.MetroColorTable mc = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
// The 16x16 swatch has a 2-pixel outline in the base color around (3,3)-(13,13), with an 8x8 fill
// in the canvas color.
System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(16, 16);
using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
using (var brush = new System.Drawing.SolidBrush(colors.CanvasColor))
using (var aPen2 = new System.Drawing.Pen(colors.BaseColor, 2)) {
g.DrawRectangle(aPen2, new System.Drawing.Rectangle(3, 3, 10, 10));
g.FillRectangle(brush, new System.Drawing.Rectangle(4, 4, 8, 8));
}
string Thename;
if (colors.ThemeName == StringTable.Lookup(744584))
{
Thename = TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(54241), StringTable.Lookup(34233), StringTable.Lookup(54268));
} else {
Thename = colors.ThemeName;
}
// The item's name is the theme name, which the checks below compare against; one theme gets
// localized display text instead.
DevComponents.DotNetBar.ButtonItem xyz = new DevComponents.DotNetBar.ButtonItem(colors.ThemeName, Thename);
xyz.Image = bmp;
xyz.Click += new System.EventHandler(OnThemeItemClick);
this.defaultStyleItem.SubItems.Add(xyz);
// When no theme is stored, or the stored one is that special theme, that theme's item is checked.
// Otherwise the item whose name equals MetroColorTheme is checked.
if (string.IsNullOrEmpty(GlobalSettings.MetroColorTheme) || GlobalSettings.MetroColorTheme == StringTable.Lookup(744584)) {
if (colors.ThemeName == StringTable.Lookup(744584)) {
xyz.Checked = true;
continue;
}
}
if (colors.ThemeName == GlobalSettings.MetroColorTheme) {
xyz.Checked = true;
}
}
}
// A second pass adds the themes with the other prefix as accent color items under closeButton.
// Their swatches have a black 3-pixel border around a 7x7 fill in the base color.
foreach (var colors in DevComponents.DotNetBar.Metro.ColorTables.MetroColorGeneratorParameters.GetAllPredefinedThemes()) {
if (colors.ThemeName.StartsWith(StringTable.Lookup(20598))) {
StyleManager.MetroColorGeneratorParameters = colors;
DevComponents.DotNetBar.Metro.ColorTables.MetroColorTable mc = DevComponents.DotNetBar.Metro.Rendering.MetroRender.GetColorTable();
System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(16, 16);
using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
using (var brush = new System.Drawing.SolidBrush(colors.BaseColor))
using (var aPen = new System.Drawing.Pen(System.Drawing.Color.Black, 3)) {
g.DrawRectangle(aPen, new System.Drawing.Rectangle(3, 3, 10, 10));
g.FillRectangle(brush, new System.Drawing.Rectangle(5, 5, 7, 7));
}
string Thename;
if (colors.ThemeName == StringTable.Lookup(754033)) {
Thename = TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(54241), StringTable.Lookup(34233), StringTable.Lookup(54268));
} else {
Thename = colors.ThemeName;
}
// The display text drops the first four characters of the theme name.
DevComponents.DotNetBar.ButtonItem xyz = new DevComponents.DotNetBar.ButtonItem(colors.ThemeName, Thename.Substring(4));
xyz.Image = bmp;
// The base color in Tag is what OnColorItemClick receives.
xyz.Tag = colors.BaseColor;
xyz.Click += new System.EventHandler(OnColorItemClick);
this.closeButton.SubItems.Add(xyz);
// An item is checked, and its color becomes AccentColor, when its name equals MetroColorTheme. The
// special theme is also checked when MetroColorTheme is empty or equals that theme.
if (!string.IsNullOrEmpty(GlobalSettings.MetroColorTheme) && !(GlobalSettings.MetroColorTheme == StringTable.Lookup(754033)) || !(colors.ThemeName == StringTable.Lookup(754033))) {
if (!(colors.ThemeName == GlobalSettings.MetroColorTheme)) {
continue;
}
}
xyz.Checked = true;
GlobalSettings.AccentColor = colors.BaseColor;
}
}
// the loops above made each theme current in turn: the chosen one again
StyleManager.MetroColorGeneratorParameters = TorlevikUi._Divers.MetroColorGeneratorParameterByName(GlobalSettings.MetroColorTheme);
// Layout saving shows as on exactly when a placement string was read; it is hidden under
// virtualUi.
this.SaveLayoutItem.Checked = placement != "";
if (virtualUi != null) {
this.SaveLayoutItem.Visible = false;
}
SentinelValues.UnsetMarker = 0;
string passwordSeed = StringTable.Lookup(754056);
string localFolder = GlobalSettings.Theme;
string passwordKey = StringTable.Lookup(36576);
// The session password is the Xsha1 of the seed, the startup path, the key and today's date in
// invariant format, so it differs per install folder and per day.
var sessionPassword = TorlevikApi.Api.Xsha1(passwordSeed+localFolder+passwordKey+System.DateTime.Today.ToString(StringTable.Lookup(754079), global::System.Globalization.DateTimeFormatInfo.InvariantInfo));
// When a theme is set, a separator and the theme name are appended to the data source name passed
// here.
GlobalSettings.MainForm = new TorlevikUi.Main(null,
sessionPassword,
GlobalSettings.PrimaryText,
GlobalSettings.Theme,
GlobalSettings.DataSourceName+(!string.IsNullOrEmpty(GlobalSettings.MetroColorTheme)?StringTable.Lookup(738761)+GlobalSettings.MetroColorTheme:""),
GlobalSettings.AnimationsEnabled,
0,
GlobalSettings.Theme,
9999,
0);
// The main form gets a reference back to this form only in an initialized install.
if (GlobalSettings.IsInitialized) {
GlobalSettings.MainForm.PassStarterMainForm(this);
}
// The main form receives the backdrop capture, paint and release handlers to use for its base
// forms.
GlobalSettings.MainForm.PassEventHandlersForBaseForm(new System.EventHandler(TransparentBackdropForm.CaptureBackdrop), new System.Windows.Forms.PaintEventHandler(TransparentBackdropForm.RefreshBackdrop), new System.Windows.Forms.FormClosedEventHandler(TransparentBackdropForm.ReleaseBackdrop));
// From here on, assembly resolution no longer goes through the handler the caller passed in.
AppDomain.CurrentDomain.AssemblyResolve -= assemblyResolver;
// Each wait handler is attached only if none is defined yet, which avoids a second subscription.
if (!TorlevikApi.Api.IsWaitMessageEventDefined()) {
TorlevikApi.Api.WaitMessageEvent += new TorlevikApi.Api.WaitMessageEventHandler(OnWaitMessage);
}
if (!TorlevikApi.Api.IsWaitClearEventDefined()) {
TorlevikApi.Api.WaitClearEvent += new TorlevikApi.Api.WaitClearEventHandler(OnWaitClear);
}
var osVersion = System.Environment.OSVersion;
this.progressBar.VisibleChanged += new System.EventHandler(OnProgressVisibleChanged);
// The value-changed handler is hooked only on Windows 6.1 or later; version 6.0 gets only the
// visibility handler.
if (osVersion.Version.Major == 6 && osVersion.Version.Minor >= 1 || osVersion.Version.Major > 6) {
this.progressBar.ValueChanged += new System.EventHandler(OnProgressValueChanged);
}
}
}
}
