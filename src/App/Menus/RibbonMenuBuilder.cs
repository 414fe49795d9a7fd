/*
 * Builds the three module tabs of the main ribbon from XML menu definitions, keeping only entries
 * that a menu catalogue allows for each module. LoadMenuTable or LoadMenuTableFromFile must run
 * first to fill CachedMenuTable; LoadMenuTable also drops catalogue rows whose condition fails for
 * the current user record, options and parameters. PopulateRibbon then walks ModuleCodes and
 * decides for each tab whether it shows an error link, is disabled, or gets bars of PluginButtons.
 * For a built tab it reads the menu XML from a database query, the user record or an embedded
 * per-language resource, and trims the rows with FilterMenuRows and BlankUnmatchedRows.
 * BuildMenuView rebuilds the static ItemsTable of named images, which FindImage searches when a
 * menu row refers to an image by code.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
namespace App.Menus
{
    /// <summary>
    /// Every member is static, so the tables cached here are shared by all callers and all forms
    /// that populate a ribbon.
    /// </summary>
    [DesignerCategory("")]
    internal static class RibbonMenuBuilder
    {
        /// <summary>
        /// Image catalogue keyed by code, replaced on every BuildMenuView call and searched by
        /// FindImage; it stays null until BuildMenuView has run once.
        /// </summary>
        internal static DataTable ItemsTable;
        /// <summary>
        /// PopulateRibbon walks these module codes in this order, and each one is appended to a
        /// fixed prefix to find that module's tab item and panel control by name.
        /// </summary>
        internal static string[] ModuleCodes = new string[]
            {
                StringTable.Lookup(742221),
                StringTable.Lookup(742360),
                StringTable.Lookup(742463)
            };
        /// <summary>
        /// Menu catalogue for all modules, filled by LoadMenuTable or LoadMenuTableFromFile and
        /// copied by FilterMenuRows, so one of those loaders must have run before any usable tab is
        /// built.
        /// </summary>
        internal static DataTable CachedMenuTable = null;
        /// <summary>
        /// Creates a fresh table with code, caption and bitmap columns, makes the code column the
        /// primary key, adds one row per built-in image and returns a view of it sorted by the
        /// view's sort expression. The table is also stored in ItemsTable, replacing any earlier
        /// one, and that stored table is what FindImage searches.
        /// </summary>
        internal static DataView BuildMenuView()
        {
            // Read once and passed to every Translate call below, so all captions in the table are
            // built from the same language value.
            string language = GlobalSettings.PrimaryText;
            ItemsTable = new DataTable(StringTable.Lookup(770604));
            ItemsTable.Columns.Add(new DataColumn(StringTable.Lookup(20582), typeof(string)));
            ItemsTable.Columns.Add(new DataColumn(StringTable.Lookup(29423), typeof(string)));
            ItemsTable.Columns.Add(new DataColumn(StringTable.Lookup(770621), typeof(Bitmap)));
            // The primary key makes codes unique: Rows.Add throws a ConstraintException for a
            // second row with a code already present, so each image added below needs a distinct
            // code.
            ItemsTable.PrimaryKey = new DataColumn[1]
                    {ItemsTable.Columns[StringTable.Lookup(20582)]};
            // The first row has an empty code and no bitmap; under the key no other row may use
            // the empty code.
            AddImageRow(ItemsTable, "", Localizer.Translate(language, StringTable.Lookup(770632), StringTable.Lookup(770643), StringTable.Lookup(8234)), null);
            AddImageRow(ItemsTable, StringTable.Lookup(770654), Localizer.Translate(language, StringTable.Lookup(8258), StringTable.Lookup(770677), StringTable.Lookup(8258)), ImageResources.application24);
            AddImageRow(ItemsTable, StringTable.Lookup(770698), Localizer.Translate(language, StringTable.Lookup(770703), StringTable.Lookup(770718), StringTable.Lookup(8300)), ImageResources.cd24);
            AddImageRow(ItemsTable, StringTable.Lookup(770735), Localizer.Translate(language, StringTable.Lookup(770746), StringTable.Lookup(770759), StringTable.Lookup(8330)), ImageResources.cd_rw24);
            AddImageRow(ItemsTable, StringTable.Lookup(770774), Localizer.Translate(language, StringTable.Lookup(770791), StringTable.Lookup(770808), StringTable.Lookup(8360)), ImageResources.cdgreen24);
            AddImageRow(ItemsTable, StringTable.Lookup(770825), Localizer.Translate(language, StringTable.Lookup(770836), StringTable.Lookup(770847), StringTable.Lookup(8390)), ImageResources.chart24);
            AddImageRow(ItemsTable, StringTable.Lookup(770862), Localizer.Translate(language, StringTable.Lookup(770877), StringTable.Lookup(770892), StringTable.Lookup(8412)), ImageResources.comment24);
            AddImageRow(ItemsTable, StringTable.Lookup(770913), Localizer.Translate(language, StringTable.Lookup(8475), StringTable.Lookup(8475), StringTable.Lookup(8454)), ImageResources.computer24);
            AddImageRow(ItemsTable, StringTable.Lookup(770930), Localizer.Translate(language, StringTable.Lookup(770949), StringTable.Lookup(770949), StringTable.Lookup(8492)), ImageResources.computers24);
            AddImageRow(ItemsTable, StringTable.Lookup(770968), Localizer.Translate(language, StringTable.Lookup(770985), StringTable.Lookup(770985), StringTable.Lookup(8515)), ImageResources.database24);
            AddImageRow(ItemsTable, StringTable.Lookup(771002), Localizer.Translate(language, StringTable.Lookup(771015), StringTable.Lookup(8565), StringTable.Lookup(8565)), ImageResources.folder24);
            AddImageRow(ItemsTable, StringTable.Lookup(771028), Localizer.Translate(language, StringTable.Lookup(8580), StringTable.Lookup(8580), StringTable.Lookup(8580)), ImageResources.globe24);
            AddImageRow(ItemsTable, StringTable.Lookup(771039), Localizer.Translate(language, StringTable.Lookup(771048), StringTable.Lookup(771059), StringTable.Lookup(8606)), ImageResources.home24);
            AddImageRow(ItemsTable, StringTable.Lookup(770621), Localizer.Translate(language, StringTable.Lookup(8628), StringTable.Lookup(771068), StringTable.Lookup(8628)), ImageResources.image24);
            AddImageRow(ItemsTable, StringTable.Lookup(771079), Localizer.Translate(language, StringTable.Lookup(8648), StringTable.Lookup(771098), StringTable.Lookup(8648)), ImageResources.image_bmp24);
            AddImageRow(ItemsTable, StringTable.Lookup(771117), Localizer.Translate(language, StringTable.Lookup(8684), StringTable.Lookup(8684), StringTable.Lookup(8684)), ImageResources.ipod24);
            AddImageRow(ItemsTable, StringTable.Lookup(771126), Localizer.Translate(language, StringTable.Lookup(771135), StringTable.Lookup(771144), StringTable.Lookup(8693)), ImageResources.lock24);
            AddImageRow(ItemsTable, StringTable.Lookup(771161), Localizer.Translate(language, StringTable.Lookup(771186), StringTable.Lookup(8733), StringTable.Lookup(8733)), ImageResources.mobile_phone24);
            AddImageRow(ItemsTable, StringTable.Lookup(771211), Localizer.Translate(language, StringTable.Lookup(771228), StringTable.Lookup(771228), StringTable.Lookup(8757)), ImageResources.notebook24);
            AddImageRow(ItemsTable, StringTable.Lookup(771245), Localizer.Translate(language, StringTable.Lookup(771260), StringTable.Lookup(771260), StringTable.Lookup(8819)), ImageResources.printer24);
            AddImageRow(ItemsTable, StringTable.Lookup(771275), Localizer.Translate(language, StringTable.Lookup(8855), StringTable.Lookup(8855), StringTable.Lookup(8855)), ImageResources.process24);
            AddImageRow(ItemsTable, StringTable.Lookup(771290), Localizer.Translate(language, StringTable.Lookup(730798), StringTable.Lookup(71573), StringTable.Lookup(8885)), ImageResources.search24);
            AddImageRow(ItemsTable, StringTable.Lookup(771303), Localizer.Translate(language, StringTable.Lookup(545404), StringTable.Lookup(545385), StringTable.Lookup(8915)), ImageResources.user24);
            AddImageRow(ItemsTable, StringTable.Lookup(771312), Localizer.Translate(language, StringTable.Lookup(37660), StringTable.Lookup(37671), StringTable.Lookup(8955)), ImageResources.users24);
            AddImageRow(ItemsTable, StringTable.Lookup(771323), Localizer.Translate(language, StringTable.Lookup(771336), StringTable.Lookup(771349), StringTable.Lookup(8980)), ImageResources.window24);
            AddImageRow(ItemsTable, StringTable.Lookup(771364), Localizer.Translate(language, StringTable.Lookup(771387), StringTable.Lookup(9010), StringTable.Lookup(9010)), ImageResources.movie_track24);
            AddImageRow(ItemsTable, StringTable.Lookup(771410), Localizer.Translate(language, StringTable.Lookup(9019), StringTable.Lookup(9019), StringTable.Lookup(9019)), ImageResources.archive24);
            AddImageRow(ItemsTable, StringTable.Lookup(771425), Localizer.Translate(language, StringTable.Lookup(771446), StringTable.Lookup(771467), StringTable.Lookup(9047)), ImageResources.attachment24);
            AddImageRow(ItemsTable, StringTable.Lookup(771482), Localizer.Translate(language, StringTable.Lookup(82303), StringTable.Lookup(82324), StringTable.Lookup(9085)), ImageResources.calculator24);
            AddImageRow(ItemsTable, StringTable.Lookup(771503), Localizer.Translate(language, StringTable.Lookup(771514), StringTable.Lookup(771525), StringTable.Lookup(9139)), ImageResources.clock24);
            AddImageRow(ItemsTable, StringTable.Lookup(771534), Localizer.Translate(language, StringTable.Lookup(771551), StringTable.Lookup(771560), StringTable.Lookup(9161)), ImageResources.favorite24);
            AddImageRow(ItemsTable, StringTable.Lookup(771569), Localizer.Translate(language, StringTable.Lookup(771336), StringTable.Lookup(771349), StringTable.Lookup(8980)), ImageResources.picture24);
            AddImageRow(ItemsTable, StringTable.Lookup(771584), Localizer.Translate(language, StringTable.Lookup(771599), StringTable.Lookup(771614), StringTable.Lookup(9187)), ImageResources.Account24);
            AddImageRow(ItemsTable, StringTable.Lookup(771631), Localizer.Translate(language, StringTable.Lookup(9211), StringTable.Lookup(771646), StringTable.Lookup(9211)), ImageResources.AccountBalance24);
            AddImageRow(ItemsTable, StringTable.Lookup(771659), Localizer.Translate(language, StringTable.Lookup(771682), StringTable.Lookup(771705), StringTable.Lookup(9239)), ImageResources.AccountNew24);
            AddImageRow(ItemsTable, StringTable.Lookup(771734), Localizer.Translate(language, StringTable.Lookup(771759), StringTable.Lookup(771784), StringTable.Lookup(9291)), ImageResources.AccountOpen24);
            AddImageRow(ItemsTable, StringTable.Lookup(771817), Localizer.Translate(language, StringTable.Lookup(771844), StringTable.Lookup(771871), StringTable.Lookup(9343)), ImageResources.AccountSuspendClose24);
            AddImageRow(ItemsTable, StringTable.Lookup(771904), Localizer.Translate(language, StringTable.Lookup(771941), StringTable.Lookup(771978), StringTable.Lookup(9403)), ImageResources.AppointmentDelete24);
            AddImageRow(ItemsTable, StringTable.Lookup(772015), Localizer.Translate(language, StringTable.Lookup(772046), StringTable.Lookup(772077), StringTable.Lookup(9471)), ImageResources.AppointmentNew24);
            AddImageRow(ItemsTable, StringTable.Lookup(772106), Localizer.Translate(language, StringTable.Lookup(772121), StringTable.Lookup(772121), StringTable.Lookup(9535)), ImageResources.BarCode24);
            AddImageRow(ItemsTable, StringTable.Lookup(772136), Localizer.Translate(language, StringTable.Lookup(9581), StringTable.Lookup(9581), StringTable.Lookup(9581)), ImageResources.Puzzle24);
            AddImageRow(ItemsTable, StringTable.Lookup(772149), Localizer.Translate(language, StringTable.Lookup(9594), StringTable.Lookup(9594), StringTable.Lookup(9594)), ImageResources.Document24);
            AddImageRow(ItemsTable, StringTable.Lookup(772166), Localizer.Translate(language, StringTable.Lookup(772191), StringTable.Lookup(772216), StringTable.Lookup(9628)), ImageResources.DocumentNew24);
            AddImageRow(ItemsTable, StringTable.Lookup(772245), Localizer.Translate(language, StringTable.Lookup(772276), StringTable.Lookup(772307), StringTable.Lookup(9690)), ImageResources.DocumentItalic24);
            AddImageRow(ItemsTable, StringTable.Lookup(772340), Localizer.Translate(language, StringTable.Lookup(772379), StringTable.Lookup(772418), StringTable.Lookup(9760)), ImageResources.DocumentItalicNew24);
            AddImageRow(ItemsTable, StringTable.Lookup(772463), Localizer.Translate(language, StringTable.Lookup(772470), StringTable.Lookup(772477), StringTable.Lookup(9858)), ImageResources.Key24);
            AddImageRow(ItemsTable, StringTable.Lookup(772492), Localizer.Translate(language, StringTable.Lookup(772517), StringTable.Lookup(9884), StringTable.Lookup(9884)), ImageResources.shoppingcart24);
            AddImageRow(ItemsTable, StringTable.Lookup(772544), Localizer.Translate(language, StringTable.Lookup(772565), StringTable.Lookup(772586), StringTable.Lookup(9924)), ImageResources.usergreen24);
            AddImageRow(ItemsTable, StringTable.Lookup(757106), Localizer.Translate(language, StringTable.Lookup(772617), StringTable.Lookup(772648), StringTable.Lookup(9984)), ImageResources.gen24);
            AddImageRow(ItemsTable, StringTable.Lookup(756117), Localizer.Translate(language, StringTable.Lookup(772683), StringTable.Lookup(772690), StringTable.Lookup(10048)), ImageResources.box24);
            AddImageRow(ItemsTable, StringTable.Lookup(772699), Localizer.Translate(language, StringTable.Lookup(772718), StringTable.Lookup(772735), StringTable.Lookup(10068)), ImageResources.openbox24);
            AddImageRow(ItemsTable, StringTable.Lookup(772754), Localizer.Translate(language, StringTable.Lookup(772763), StringTable.Lookup(772772), StringTable.Lookup(10124)), ImageResources.carte24);
            AddImageRow(ItemsTable, StringTable.Lookup(772783), Localizer.Translate(language, StringTable.Lookup(772794), StringTable.Lookup(10159), StringTable.Lookup(10146)), ImageResources.cartes24);
            AddImageRow(ItemsTable, StringTable.Lookup(772805), Localizer.Translate(language, StringTable.Lookup(772816), StringTable.Lookup(772837), StringTable.Lookup(10172)), ImageResources.atoma24);
            AddImageRow(ItemsTable, StringTable.Lookup(772858), Localizer.Translate(language, StringTable.Lookup(772875), StringTable.Lookup(772892), StringTable.Lookup(10206)), ImageResources.metronom24);
            AddImageRow(ItemsTable, StringTable.Lookup(772911), Localizer.Translate(language, StringTable.Lookup(10246), StringTable.Lookup(10246), StringTable.Lookup(10246)), ImageResources.rubiks24);
            AddImageRow(ItemsTable, StringTable.Lookup(772924), Localizer.Translate(language, StringTable.Lookup(772947), StringTable.Lookup(772947), StringTable.Lookup(10269)), ImageResources.rubiksmixed24);
            AddImageRow(ItemsTable, StringTable.Lookup(772982), Localizer.Translate(language, StringTable.Lookup(772999), StringTable.Lookup(773016), StringTable.Lookup(10349)), ImageResources.Profile24);
            AddImageRow(ItemsTable, StringTable.Lookup(773045), Localizer.Translate(language, StringTable.Lookup(773066), StringTable.Lookup(773087), StringTable.Lookup(10413)), ImageResources.userblack24);
            AddImageRow(ItemsTable, StringTable.Lookup(773118), Localizer.Translate(language, StringTable.Lookup(773137), StringTable.Lookup(773137), StringTable.Lookup(10485)), ImageResources.BarChart24);
            AddImageRow(ItemsTable, StringTable.Lookup(773156), Localizer.Translate(language, StringTable.Lookup(773177), StringTable.Lookup(773177), StringTable.Lookup(10533)), ImageResources.LineChart24);
            AddImageRow(ItemsTable, StringTable.Lookup(773198), Localizer.Translate(language, StringTable.Lookup(773217), StringTable.Lookup(773217), StringTable.Lookup(10581)), ImageResources.PieChart24);
            AddImageRow(ItemsTable, StringTable.Lookup(773236), Localizer.Translate(language, StringTable.Lookup(773251), StringTable.Lookup(773266), StringTable.Lookup(10625)), ImageResources.Warning24);
            AddImageRow(ItemsTable, StringTable.Lookup(773291), Localizer.Translate(language, StringTable.Lookup(10667), StringTable.Lookup(10667), StringTable.Lookup(10667)), ImageResources.Info24);
            AddImageRow(ItemsTable, StringTable.Lookup(773300), Localizer.Translate(language, StringTable.Lookup(27925), StringTable.Lookup(10697), StringTable.Lookup(10676)), ImageResources.calendar24);
            AddImageRow(ItemsTable, StringTable.Lookup(773317), Localizer.Translate(language, StringTable.Lookup(773326), StringTable.Lookup(773335), StringTable.Lookup(10714)), ImageResources.task24);
            // These two captions come straight from the string table and are not passed through
            // Localizer.Translate, unlike every row above.
            AddImageRow(ItemsTable, StringTable.Lookup(773344), StringTable.Lookup(24259), ImageResources.isabelGo24);
            AddImageRow(ItemsTable, StringTable.Lookup(773355), StringTable.Lookup(773374), ImageResources.isabelPortal24);
            // The view reads the table live, so callers get the rows in sorted order while
            // FindImage runs Select on the table itself.
            DataView dataView = new DataView(ItemsTable);
            dataView.Sort = StringTable.Lookup(773397);
            return dataView;
        }
        /// <summary>
        /// Appends one row, filling the code, caption and image columns by name. The names must
        /// match those created in BuildMenuView, and Rows.Add enforces the primary key on the code.
        /// </summary>
        private static void AddImageRow(DataTable table, string key, string caption, Bitmap image)
        {
            DataRow row;
            row = table.NewRow();
            row[StringTable.Lookup(20582)] = key;
            row[StringTable.Lookup(29423)] = caption;
            row[StringTable.Lookup(770621)] = image;
            table.Rows.Add(row);
        }
        /// <summary>
        /// Rebuilds every module panel; null as the only-panel argument means no panel is skipped
        /// by the filter in the main overload.
        /// </summary>
        internal static void PopulateRibbon(StarterMainForm mainForm)
        {
            PopulateRibbon(mainForm, null);
        }
        /// <summary>
        /// For each module code, sets the tab's lock and highlight flags, then rebuilds that tab's
        /// panel unless onlyPanel names a different one. A rebuilt panel ends in one of three
        /// states: a single error bar with a web link when not licensed, a disabled tab with no
        /// bars when the user lacks the module, or bars built from the menu XML. The ribbon is
        /// forced open while working and put back afterwards, and the first usable tab is selected
        /// at the end.
        /// </summary>
        internal static void PopulateRibbon(StarterMainForm mainForm, DevComponents.DotNetBar.RibbonPanel onlyPanel)
        {
            // Set as soon as a tab reaches the usable branch, before its menu is loaded, so a tab
            // whose query later fails can still be the one selected at the end.
            LocalizedTabItem firstEnabledTab = null;
            // Rebuilding ItemsTable here is what lets FindImage resolve image codes from menu rows
            // further down in this method.
            DataView imageView = BuildMenuView();
            // The expanded state is saved so it can be restored after the panels are filled; when
            // the ribbon was collapsed, SkipLayout is set and the ribbon opened, and both are
            // undone after the loop.
            bool wasExpanded = mainForm.MainRibbon.Expanded;
            if (wasExpanded == false)
            {
                mainForm.SkipLayout = true;
                mainForm.MainRibbon.Expanded = true;
            }
            foreach (string moduleCode in ModuleCodes)
            {
                // Tab and panel are found by name, a fixed prefix followed by the module code, so
                // each entry of ModuleCodes needs a matching tab item and panel control.
                LocalizedTabItem tab = (LocalizedTabItem)mainForm.MainRibbon.Items[StringTable.Lookup(773412) + moduleCode];
                // Each tab is selected in turn while its panel is handled; the last one stays
                // selected unless a usable tab is reselected after the loop.
                mainForm.MainRibbon.SelectedRibbonTabItem = tab;
                // These defaults apply when the code matches none of the three branches: not
                // licensed, not enabled and a generic info link, which leads to the error-bar
                // path.
                bool isLicensed = false;
                bool isEnabled = false;
                string infoUrl = StringTable.Lookup(773439);
                // The lock and highlight flags are set here for each module, before the onlyPanel
                // check, so even a call aimed at one panel refreshes the flags of all three tabs.
                if (moduleCode == StringTable.Lookup(742221))
                {
                    // isLicensed chooses between the error bar and the rest, isEnabled between a
                    // disabled tab and a built one; they come from separate settings and are
                    // checked in that order.
                    isLicensed = GlobalSettings.Notes != StringTable.Lookup(85131);
                    isEnabled = GlobalSettings.IsGescomUser;
                    mainForm.HomeTab.IsLocked = isLicensed;
                    mainForm.HomeTab.IsHighlighted = isEnabled;
                    // Iif_langue picks one of the three link strings according to the current UI
                    // language.
                    infoUrl = TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(773486), StringTable.Lookup(773607), StringTable.Lookup(773728));
                }
                else if (moduleCode == StringTable.Lookup(742360))
                {
                    // This module counts as licensed by a marker in the comment setting or by the
                    // same notes value that, in the first branch, makes the first module
                    // unlicensed.
                    isLicensed = GlobalSettings.Comment.Contains(StringTable.Lookup(85142)) || GlobalSettings.Notes == StringTable.Lookup(85131);
                    isEnabled = GlobalSettings.IsCptaUser;
                    mainForm.ReportsTab.IsLocked = isLicensed;
                    mainForm.ReportsTab.IsHighlighted = isEnabled;
                    infoUrl = TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(773849), StringTable.Lookup(773952), StringTable.Lookup(774059));
                }
                else if (moduleCode == StringTable.Lookup(742463))
                {
                    // The third module is licensed only through a marker in the comment setting;
                    // the notes value plays no part here.
                    isLicensed = GlobalSettings.Comment.Contains(StringTable.Lookup(27918));
                    isEnabled = GlobalSettings.IsExtUser;
                    mainForm.ToolsTab.IsLocked = isLicensed;
                    mainForm.ToolsTab.IsHighlighted = isEnabled;
                    infoUrl = TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(774166), StringTable.Lookup(774255), StringTable.Lookup(774346));
                }
                // Only the panel equal to onlyPanel is rebuilt when one is given; the comparison
                // is by reference, so the caller must pass the same control instance found here.
                RibbonBarCleaner panel = (RibbonBarCleaner)mainForm.MainRibbon.Controls[StringTable.Lookup(736574) + moduleCode];
                if (onlyPanel == null || onlyPanel == panel)
                {
                    // Texts are reapplied and all existing bars disposed first, so each branch
                    // below starts from an empty panel, and a disabled tab ends with no bars at
                    // all.
                    tab.ApplyLocalizedText();
                    panel.DisposeRibbonBars();
                    if (isLicensed == false)
                    {
                        // The link button is sized to the panel width less 31 pixels and 48 pixels
                        // high; a 600-pixel panel gives a 569 by 48 button.
                        WebLinkButton linkButton = new WebLinkButton(tab);
                        linkButton.Url = infoUrl;
                        linkButton.Text = Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(774435), StringTable.Lookup(774743), StringTable.Lookup(10740));
                        linkButton.Size = new Size(panel.Width - 31, 48);
                        linkButton.Image = ImageResources.error24;
                        linkButton.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
                        // The error bar has empty text and TabIndex 0; it is put on the panel
                        // first and then receives the link button as its only item.
                        DevComponents.DotNetBar.RibbonBar errorBar = new DevComponents.DotNetBar.RibbonBar();
                        errorBar.Text = "";
                        errorBar.AutoOverflowEnabled = true;
                        errorBar.TabIndex = 0;
                        panel.Controls.Add(errorBar);
                        errorBar.Items.Add(linkButton);
                    }
                    else if (isEnabled == false)
                    {
                        // Only Enabled is cleared: the bars were already disposed above and no
                        // menu is loaded for this module.
                        tab.Enabled = false;
                    }
                    else
                    {
                        if (firstEnabledTab == null)
                            firstEnabledTab = tab;
                        tab.Enabled = true;
                        // Both start empty; pluginTable is set only in the initialised path, so
                        // plugin assemblies are attached only after global initialisation.
                        string menuXml = null;
                        DataTable pluginTable = null;
                        // Before global initialisation the menu XML comes from a per-module query
                        // on the user id, against SQL or DBF data; afterwards it is read from the
                        // current user record.
                        if (GlobalSettings.IsInitialized == false)
                        {
                            DataSet dataSet = null;
                            if (GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL)
                            {
                                // With RibbonsInCentralDatabase set, the connection is opened on
                                // the export folder path with its last nine characters dropped;
                                // otherwise on the server address.
                                TorlevikApi.TorlevikSqlConnection sqlConnection = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.RibbonsInCentralDatabase ? GlobalSettings.ExportFolder.Substring(0, GlobalSettings.ExportFolder.Length - 9) : GlobalSettings.ServerAddress);
                                if (sqlConnection.Connection == null)
                                {
                                    // On connection failure the error is shown and continue skips
                                    // the rest of this module, leaving its panel empty while the
                                    // tab stays enabled and may already be firstEnabledTab.
                                    TorlevikUi.Dialogs.Stop(sqlConnection.LastError);
                                    continue;
                                }
                                // The query text is a fixed prefix, the module code and a fixed
                                // suffix, with the user id passed as a Char parameter; the
                                // connection is closed and disposed straight after the call.
                                dataSet = TorlevikApi.Api.Zselect(sqlConnection, StringTable.Lookup(775013) + moduleCode + StringTable.Lookup(775036), new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(601991), GlobalSettings.UserId, System.Data.SqlDbType.Char));
                                sqlConnection.Connection.Close();
                                sqlConnection.Dispose();
                            }
                            else
                            {
                                // DBF data is not read in a 64-bit process; the module is skipped
                                // and its panel stays empty while the tab stays enabled.
                                if (GlobalSettings.Is64BitProcess)
                                    continue;
                                TorlevikApi.TorlevikDbfConnection dbfConnection = new TorlevikApi.TorlevikDbfConnection(GlobalSettings.ServerAddress);
                                if (dbfConnection.Connection == null)
                                {
                                    TorlevikUi.Dialogs.Stop(dbfConnection.LastError);
                                    continue;
                                }
                                // Same query shape as the SQL branch with a different suffix; the
                                // user id goes in as an OLE DB Char parameter of length 10.
                                dataSet = TorlevikApi.Api.Zselect(dbfConnection, StringTable.Lookup(775013) + moduleCode + StringTable.Lookup(775145), new TorlevikApi.TorlevikDbParam(GlobalSettings.UserId, System.Data.OleDb.OleDbType.Char, 10));
                                dbfConnection.Connection.Close();
                                dbfConnection.Dispose();
                            }
                            // A null result or an empty first table skips the module the same way
                            // as a failed connection, with no message shown.
                            if (dataSet == null)
                                continue;
                            if (dataSet.Tables[0].Rows.Count == 0)
                                continue;
                            // CanCustomizeRibbon is one global overwritten for each module, so
                            // after the loop it holds the value from the last module that got this
                            // far. The XML is trimmed, so an all-blank stored value becomes the
                            // empty string that selects the built-in menu below.
                            GlobalSettings.CanCustomizeRibbon = !Convert.ToBoolean(dataSet.Tables[0].Rows[0][StringTable.Lookup(775222)]);
                            menuXml = dataSet.Tables[0].Rows[0][StringTable.Lookup(775239)].ToString().Trim();
                        }
                        else
                        {
                            // Here the XML column name is a prefix plus the module code, one
                            // column per module. A DBNull value turns into an empty string through
                            // ToString and so also selects the built-in menu, but the value is not
                            // trimmed, so a blank-but-not-empty string goes to the parser.
                            GlobalSettings.CanCustomizeRibbon = !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(775222)]);
                            menuXml = TorlevikUi.Globals.CurrentUser[StringTable.Lookup(731226) + moduleCode].ToString();
                            // The user's plugin rows are fetched through the server address; a
                            // null result leaves pluginTable null, which turns off plugin
                            // attachment further down.
                            DataSet pluginSet = TorlevikApi.Api.Zselect(GlobalSettings.ServerAddress, StringTable.Lookup(775246), new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(601991), GlobalSettings.UserId, System.Data.SqlDbType.Char));
                            if (pluginSet != null)
                                pluginTable = pluginSet.Tables[0];
                        }
                        // Three cases follow: empty XML loads the embedded definition for this
                        // module and language, one special marker value loads nothing, and any
                        // other string is parsed as the user's own menu.
                        DataSet menuSet = new DataSet(StringTable.Lookup(775424));
                        if (menuXml == "")
                        {
                            StringReader resourceReader = null;
                            // Iif_langue picks one of four resource strings by the language
                            // setting, and the module code decides which set of four is used.
                            if (moduleCode == StringTable.Lookup(742221))
                                resourceReader = new StringReader(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, ImageResources.RibbonGescomD, ImageResources.RibbonGescomE, ImageResources.RibbonGescomN, ImageResources.RibbonGescomF));
                            else if (moduleCode == StringTable.Lookup(742360))
                                resourceReader = new StringReader(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, ImageResources.RibbonCptaD, ImageResources.RibbonCptaE, ImageResources.RibbonCptaN, ImageResources.RibbonCptaF));
                            else if (moduleCode == StringTable.Lookup(742463))
                                resourceReader = new StringReader(TorlevikApi.Api.Iif_langue(GlobalSettings.PrimaryText, ImageResources.RibbonCrmD, ImageResources.RibbonCrmE, ImageResources.RibbonCrmN, ImageResources.RibbonCrmF));
                            menuSet.ReadXml(resourceReader);
                            resourceReader.Dispose();
                        }
                        else if (menuXml != StringTable.Lookup(731215))
                        {
                            StringReader xmlReader = new StringReader(menuXml);
                            try
                            {
                                // Prohibit makes any DTD raise an exception and the null resolver
                                // stops fetching external resources; every parse error is
                                // swallowed, and the code goes on with whatever menuSet holds at
                                // that point.
                                menuSet.ReadXml(XmlReader.Create(xmlReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                            }
                            catch
                            {
                            }
                            xmlReader.Dispose();
                        }
                        // Only the first table of the menu XML is used; with no table the panel
                        // gets a null ItemsTable and shows no bars.
                        if (menuSet.Tables.Count == 0)
                        {
                            panel.ItemsTable = null;
                        }
                        else
                        {
                            // The panel keeps a reference to this same table, so the code blanking
                            // done next is also visible through panel.ItemsTable.
                            panel.ItemsTable = menuSet.Tables[0];
                            panel.LookupTable = pluginTable;
                            // menuRows is this module's slice of the catalogue; BlankUnmatchedRows
                            // clears the code of each menu row not listed there, and the code test
                            // in the loop then skips those rows.
                            DataTable menuRows = FilterMenuRows(moduleCode);
                            BlankUnmatchedRows(menuSet.Tables[0], menuRows);
                            DataView menuView = new DataView(menuSet.Tables[0]);
                            // A new bar starts wherever the group text changes between consecutive
                            // rows of this sorted view, so a group forms one bar only when the
                            // sort keeps its rows together. Sorted groups A, A, B give two bars,
                            // the first with two buttons; A, B, A would give three.
                            menuView.Sort = StringTable.Lookup(775441);
                            DevComponents.DotNetBar.RibbonBar currentBar = null;
                            foreach (DataRowView rowView in menuView)
                            {
                                // Rows with a blank code, whether blank in the XML or blanked
                                // above, produce no button and never start a bar.
                                if (rowView[StringTable.Lookup(730945)].ToString().Trim() != "")
                                {
                                    if (currentBar == null || currentBar.Text != rowView[StringTable.Lookup(732186)].ToString())
                                    {
                                        // The previous bar is laid out once it is complete; the
                                        // new bar's TabIndex is the panel's control count before
                                        // adding, so bars are numbered in creation order after any
                                        // existing controls.
                                        if (currentBar != null)
                                            currentBar.RecalcLayout();
                                        currentBar = new DevComponents.DotNetBar.RibbonBar();
                                        currentBar.Text = rowView[StringTable.Lookup(732186)].ToString();
                                        currentBar.AutoOverflowEnabled = true;
                                        currentBar.LicenseKey = StringTable.Lookup(729963);
                                        currentBar.TabIndex = panel.Controls.Count;
                                        panel.Controls.Add(currentBar);
                                    }
                                    // Button text comes from the menu row, while the fallback
                                    // title and text come from the catalogue row with the same
                                    // code.
                                    PluginButton button = new PluginButton(tab);
                                    button.Text = rowView[StringTable.Lookup(732213)].ToString();
                                    // Rows that get here passed BlankUnmatchedRows, so a catalogue
                                    // match is expected; with none, both fallbacks are empty
                                    // strings and Replace on an empty title stays empty.
                                    string[] fallbackTexts = FindFallbackTexts(menuRows, rowView[StringTable.Lookup(730945)].ToString());
                                    // A placeholder inside the catalogue title is replaced by the
                                    // trimmed value of another column of this menu row.
                                    button.FallbackTitle = fallbackTexts[0].Replace(StringTable.Lookup(162571), rowView[StringTable.Lookup(731150)].ToString().Trim());
                                    button.FallbackText = fallbackTexts[1];
                                    // An assembly is attached only when this flag is set, plugin
                                    // rows were fetched, and the menu table has the plugin key
                                    // column; the first matching plugin row wins.
                                    if (TorlevikUi.Globals.IsMajuro && pluginTable != null)
                                    {
                                        if (menuSet.Tables[0].Columns.Contains(StringTable.Lookup(730971)))
                                        {
                                            // The menu row's key value goes through UnquoteSql
                                            // before being formatted into the Select filter on the
                                            // plugin table.
                                            DataRow[] pluginRows = pluginTable.Select(string.Format(StringTable.Lookup(575566), TorlevikApi.Api.UnquoteSql(rowView[StringTable.Lookup(730971)].ToString())));
                                            if (pluginRows.Length > 0)
                                            {
                                                // A DBNull or zero-length byte column leaves the
                                                // button with no assembly and no type name.
                                                if (pluginRows[0][StringTable.Lookup(731099)] != DBNull.Value)
                                                {
                                                    byte[] assemblyBytes = (byte[])pluginRows[0][StringTable.Lookup(731099)];
                                                    if (assemblyBytes.Length > 0)
                                                    {
                                                        button.AssemblyBytes = assemblyBytes;
                                                        button.TypeName = pluginRows[0][StringTable.Lookup(731090)].ToString();
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // A DBNull caption flag counts as false, so such a button
                                    // shows only its image and moves its text to the tooltip.
                                    bool showCaption = false;
                                    if (rowView[StringTable.Lookup(731180)] != DBNull.Value)
                                        showCaption = Convert.ToBoolean(rowView[StringTable.Lookup(731180)]);
                                    // The image source depends on the path value: a fixed
                                    // five-character prefix means a code looked up in ItemsTable,
                                    // a SQL file-view path means bytes read from the database, and
                                    // anything else is opened as a file.
                                    Image image = null;
                                    if (rowView[StringTable.Lookup(731116)] != null)
                                    {
                                        if (rowView[StringTable.Lookup(731116)].ToString().Trim() != "")
                                        {
                                            string imagePath = rowView[StringTable.Lookup(731116)].ToString().Trim();
                                            // A nine-character value that starts with the prefix
                                            // yields its last four characters as the code; a value
                                            // that is exactly the prefix fails the length test and
                                            // is tried by the other two branches.
                                            if (imagePath.Length > 5 && imagePath.Substring(0, 5) == StringTable.Lookup(731139))
                                            {
                                                // FindImage returns null for an unknown code, which
                                                // leaves the button without an image rather than
                                                // showing the placeholder.
                                                image = FindImage(imagePath.Substring(5, imagePath.Length - 5).ToString());
                                            }
                                            else if (TorlevikUi.Globals.TypeDb == Torlevik.TypeDbEnum.SQL && TorlevikApi.Api.IsPathForSqlFileView(imagePath))
                                            {
                                                try
                                                {
                                                    // A null byte array or any exception while reading
                                                    // gives the nihil24 placeholder, so a missing
                                                    // database file still shows an image.
                                                    byte[] imageBytes = TorlevikApi.Api.SqlFileToBytes(imagePath);
                                                    if (imageBytes != null)
                                                    {
                                                        image = TorlevikApi.Api.BytesToImage(imageBytes);
                                                    }
                                                    else
                                                        image = ImageResources.nihil24;
                                                }
                                                catch
                                                {
                                                    image = ImageResources.nihil24;
                                                }
                                            }
                                            else if (imagePath != "")
                                            {
                                                try
                                                {
                                                    // The Bitmap constructor throws for a missing or
                                                    // unreadable file, and that case also gets the
                                                    // placeholder.
                                                    image = new Bitmap(imagePath);
                                                }
                                                catch
                                                {
                                                    image = ImageResources.nihil24;
                                                }
                                            }
                                        }
                                    }
                                    // With an image, the caption flag picks image-and-text or
                                    // image-only with the text as tooltip; without an image no
                                    // style is set and the button keeps its defaults.
                                    if (image != null && showCaption == true)
                                    {
                                        button.Image = image;
                                        button.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.ImageAndText;
                                    }
                                    else if (image != null && showCaption == false)
                                    {
                                        button.Tooltip = rowView[StringTable.Lookup(732213)].ToString();
                                        button.Image = image;
                                        button.ButtonStyle = DevComponents.DotNetBar.eButtonStyle.Default;
                                    }
                                    // currentBar cannot be null here, because every row with a
                                    // non-blank code passes the bar-creation check above.
                                    currentBar.Items.Add(button);
                                }
                                if (currentBar != null)
                                    currentBar.RecalcLayout();
                            }
                            // Layout is requested once, after all bars of this panel have been
                            // added.
                            panel.PerformLayout();
                        }
                    }
                }
            }
            // RibbonCustomAdd runs only when AppVersion is at least 730, after all panels are
            // filled and while the ribbon is still forced open.
            if (GlobalSettings.AppVersion >= 730)
                Torlevik.RibbonCustomContainer.RibbonCustomAdd();
            // Expanded is put back only if it differs; SkipLayout is cleared in every case, even
            // when it was not set at the start.
            if (mainForm.MainRibbon.Expanded != wasExpanded)
                mainForm.MainRibbon.Expanded = wasExpanded;
            mainForm.SkipLayout = false;
            // If no tab reached the usable branch, the tab selected last in the loop stays
            // selected.
            if (firstEnabledTab != null)
                mainForm.MainRibbon.SelectedRibbonTabItem = firstEnabledTab;
        }
        /// <summary>
        /// Returns a copy of CachedMenuTable holding only rows whose module column equals
        /// moduleCode; the cache itself is not changed.
        /// </summary>
        internal static DataTable FilterMenuRows(string moduleCode)
        {
            // Copy brings the rows over with their row states, so the deletions below act only on
            // the copy.
            DataTable filtered = CachedMenuTable.Copy();
            // The backward walk keeps indices valid when Delete removes an added row outright;
            // rows only marked deleted are skipped by the default row-state filter of Select, so
            // callers see just this module's rows either way.
            for (int i = filtered.Rows.Count - 1; i >= 0; i--)
            {
                if (filtered.Rows[i][StringTable.Lookup(775478)].ToString() != moduleCode)
                    filtered.Rows[i].Delete();
            }
            return filtered;
        }
        /// <summary>
        /// For each menu row, looks up its code in filteredRows; with no match and a non-blank
        /// code, the code is set to the empty string. Menu codes X and Y with only X in the
        /// module's catalogue leave X as it is and turn Y into an empty code, which PopulateRibbon
        /// then skips.
        /// </summary>
        internal static void BlankUnmatchedRows(DataTable menuTable, DataTable filteredRows)
        {
            DataRow[] matches;
            foreach (DataRow row in menuTable.Rows)
            {
                // The Select filter is built by wrapping the row's code in two fixed strings from
                // the string table.
                matches = filteredRows.Select(StringTable.Lookup(729860) + row[StringTable.Lookup(730945)].ToString() + StringTable.Lookup(84284));
                if (matches.Length == 0)
                {
                    if (row[StringTable.Lookup(730945)].ToString().Trim() != "")
                    {
                        row[StringTable.Lookup(730945)] = "";
                        // AcceptChanges on the row leaves it unchanged rather than marked as
                        // modified after the code is cleared.
                        row.AcceptChanges();
                    }
                }
            }
        }
        /// <summary>
        /// Returns the bitmap of the first ItemsTable row whose code matches, or null when none
        /// does; ItemsTable must have been built by BuildMenuView first.
        /// </summary>
        private static Image FindImage(string code)
        {
            Image result;
            DataRow[] matches;
            matches = ItemsTable.Select(StringTable.Lookup(729860) + code + StringTable.Lookup(84284));
            result = ((matches.Length == 0) ? null : (Image)matches[0][StringTable.Lookup(770621)]);
            return result;
        }
        /// <summary>
        /// Returns a two-element array filled from two catalogue columns of the first row with the
        /// given code; with no match both elements are empty strings, never null.
        /// </summary>
        private static string[] FindFallbackTexts(DataTable filteredRows, string code)
        {
            DataRow[] matches;
            string[] result = new string[2];
            matches = filteredRows.Select(StringTable.Lookup(729860) + code + StringTable.Lookup(84284));
            if (matches.Length == 0)
            {
                result[0] = "";
                result[1] = "";
            }
            else
            {
                result[0] = matches[0][StringTable.Lookup(705921)].ToString();
                result[1] = matches[0][StringTable.Lookup(775489)].ToString();
            }
            return result;
        }
        /// <summary>
        /// Caches the first table of the XML file as the catalogue and then tries to delete the
        /// file, ignoring any failure to delete. Unlike LoadMenuTable, it evaluates no visibility
        /// conditions and adds no plugin rows, so the file's rows are used as they stand.
        /// </summary>
        internal static void LoadMenuTableFromFile(string path)
        {
            DataSet menuSet = new DataSet();
            menuSet.ReadXml(path);
            CachedMenuTable = menuSet.Tables[0];
            try
            {
                File.Delete(path);
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads the catalogue from an embedded resource, hides rows whose condition fails for the
        /// current user and setup, drops rows that match a removal filter, appends plugin rows and
        /// stores the result in CachedMenuTable.
        /// </summary>
        internal static void LoadMenuTable()
        {
            DataSet menuSet = new DataSet();
            // A missing resource gives a null stream; the read error is swallowed, and finally
            // disposes the stream only when one was returned.
            Stream resourceStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Lookup(775498));
            try
            {
                menuSet.ReadXml(resourceStream);
            }
            catch
            {
            }
            finally
            {
                if (resourceStream != null)
                    resourceStream.Dispose();
            }
            foreach (DataRow menuRow in menuSet.Tables[0].Rows)
            {
                bool visible = false;
                string condition;
                // Each catalogue row names a condition in one column; its outcome decides whether
                // the row survives the removal step below.
                condition = menuRow[StringTable.Lookup(775567)].ToString();
                // An empty condition always shows the row, and each named condition combines
                // user-record flags, option lists, parameters or installed modules. Conditions
                // that test a user column only if it exists treat a missing column as allowed. An
                // unknown name shows a stop message naming it and leaves visible false, so that
                // row is hidden too.
                if (condition == "")
                    visible = true;
                else if (condition == StringTable.Lookup(775586))
                    visible = TorlevikUi.Globals.ExternalGen != null && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(20935)]) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(775699))
                    visible = ((TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Imprimerie || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Caisse) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(535581))) || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Rh;
                else if (condition == StringTable.Lookup(775981))
                    visible = (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag) && TorlevikUi.Globals.Params[StringTable.Lookup(538434)] != "" && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34043)]) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(776187))
                    visible = (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(30717)]);
                else if (condition == StringTable.Lookup(776343))
                    visible = (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(31662)]);
                else if (condition == StringTable.Lookup(776499))
                    visible = TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)) && (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(33534)]) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(776711))
                    visible = TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)) && (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(776885))
                    visible = TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(776972))
                    visible = TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(33534)]) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(777097))
                    visible = TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(35128)) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(35109)]);
                else if (condition == StringTable.Lookup(777220))
                    visible = TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21581)]);
                else if (condition == StringTable.Lookup(777362))
                    visible = TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21581)]);
                else if (condition == StringTable.Lookup(777504))
                    visible = TorlevikUi.Globals.Params[StringTable.Lookup(777712)] != StringTable.Lookup(31724) && (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Gescom || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Mag) && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(33534)]);
                else if (condition == StringTable.Lookup(777729))
                    visible = TorlevikUi.Globals.Params[StringTable.Lookup(777712)] != StringTable.Lookup(31724) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(33237)]);
                else if (condition == StringTable.Lookup(777846))
                    visible = TorlevikUi.Globals.Params[StringTable.Lookup(777712)] != StringTable.Lookup(31724) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(33534)]);
                else if (condition == StringTable.Lookup(777963))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Gescom) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778054)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778054)]));
                else if (condition == StringTable.Lookup(778071))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Compta) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778162)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778162)]));
                else if (condition == StringTable.Lookup(778179))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Crm) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778270)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778270)]));
                else if (condition == StringTable.Lookup(778287))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Direction) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778378)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778378)]));
                else if (condition == StringTable.Lookup(778395))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Gta) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778486)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778486)]));
                else if (condition == StringTable.Lookup(778503))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Gp) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778602)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778602)]));
                else if (condition == StringTable.Lookup(778623))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Imprimerie) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778722)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778722)]));
                else if (condition == StringTable.Lookup(778743))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Rh) != null && (!TorlevikUi.Globals.CurrentUser.Table.Columns.Contains(StringTable.Lookup(778844)) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(778844)]));
                else if (condition == StringTable.Lookup(778865))
                    visible = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.Crm) != null && Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
                else if (condition == StringTable.Lookup(604338))
                    visible = true;
                else if (condition == StringTable.Lookup(778952))
                    visible = TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(37194));
                else if (condition == StringTable.Lookup(779001))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81406)]) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81427)]) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81448)]) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81469)]);
                else if (condition == StringTable.Lookup(779179))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]) || Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(81081)]);
                else if (condition == StringTable.Lookup(779266))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(32856)]);
                else if (condition == StringTable.Lookup(779293))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]);
                else if (condition == StringTable.Lookup(779320))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21218)]);
                else if (condition == StringTable.Lookup(779417))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(21581)]);
                else if (condition == StringTable.Lookup(779514))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23198)]);
                else if (condition == StringTable.Lookup(779611))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23198)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441));
                else if (condition == StringTable.Lookup(779771))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)) && (TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650) || TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582));
                else if (condition == StringTable.Lookup(780021))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)) && TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650);
                else if (condition == StringTable.Lookup(780225))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)) && TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650) && TorlevikUi.Globals.Main.IsModuleDotNet(StringTable.Lookup(85142)) && TorlevikUi.Globals.Main.IsIsabelInstalled();
                else if (condition == StringTable.Lookup(780651))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)) && TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(22582);
                else if (condition == StringTable.Lookup(780855))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(23845)]) && TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650);
                else if (condition == StringTable.Lookup(780997))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]);
                else if (condition == StringTable.Lookup(781094))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]) && TorlevikUi.Globals.Params[StringTable.Lookup(23053)] != StringTable.Lookup(21650);
                else if (condition == StringTable.Lookup(781238))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(26353)]) && TorlevikUi.Globals.Params[StringTable.Lookup(23053)] == StringTable.Lookup(21650);
                else if (condition == StringTable.Lookup(781380))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(25626)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(25554));
                else if (condition == StringTable.Lookup(781544))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(29918)]);
                else if (condition == StringTable.Lookup(781609))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34216)]);
                else if (condition == StringTable.Lookup(781676))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(34541)]);
                else if (condition == StringTable.Lookup(781743))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(77028)]);
                else if (condition == StringTable.Lookup(781842))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(30192)]);
                else if (condition == StringTable.Lookup(781907))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(30717)]);
                else if (condition == StringTable.Lookup(781972))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(31422)]);
                else if (condition == StringTable.Lookup(782037))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(31662)]);
                else if (condition == StringTable.Lookup(782102))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(32116)]);
                else if (condition == StringTable.Lookup(782167))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && !Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(32379)]);
                else if (condition == StringTable.Lookup(782232))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(27903)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(43578));
                else if (condition == StringTable.Lookup(782317))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(76211)]) && TorlevikUi.Globals.TorlevikOptions.Contains(StringTable.Lookup(35128));
                else if (condition == StringTable.Lookup(782398))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(32841)]);
                else if (condition == StringTable.Lookup(782425))
                    visible = Convert.ToBoolean(TorlevikUi.Globals.CurrentUser[StringTable.Lookup(80908)]);
                else
                    TorlevikUi.Dialogs.Stop(StringTable.Lookup(782454) + condition + StringTable.Lookup(782527));
                // Hidden rows are not removed here; only their key column is cleared, and the
                // removal filter below is applied to the whole table afterwards.
                if (!visible)
                    menuRow[StringTable.Lookup(20582)] = "";
            }
            // Select returns an array, so removing rows while looping over it does not disturb the
            // loop.
            foreach (DataRow emptyRow in menuSet.Tables[0].Select(StringTable.Lookup(782590)))
            {
                menuSet.Tables[0].Rows.Remove(emptyRow);
            }
            // Plugin rows are appended after the removal step, so the filter never drops them, and
            // the result replaces any earlier cache.
            AddPluginRows(menuSet.Tables[0]);
            CachedMenuTable = menuSet.Tables[0];
        }
        /// <summary>
        /// Only when the flag is set and the database is SQL, appends one catalogue row per module
        /// with fixed values in its other columns. The key is a fixed prefix plus the first three
        /// characters of the module code in upper case; a code of abcdef would give the prefix
        /// followed by ABC, so each code must be at least three characters long.
        /// </summary>
        private static void AddPluginRows(DataTable menuTable)
        {
            DataRow pluginRow;
            if (TorlevikUi.Globals.IsMajuro == true)
            {
                if (GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL)
                {
                    // The three codes are the same lookups as ModuleCodes, listed again here in
                    // the same order.
                    foreach (string moduleCode in new string[3]
                        {
                            StringTable.Lookup(742221),
                            StringTable.Lookup(742360),
                            StringTable.Lookup(742463)
                        })
                    {
                        pluginRow = menuTable.NewRow();
                        // DataRowResetContent runs first, so the values assigned after it win for
                        // the columns set here.
                        TorlevikApi.Api.DataRowResetContent(pluginRow);
                        pluginRow[StringTable.Lookup(20582)] = StringTable.Lookup(730956) + moduleCode.Substring(0, 3).ToUpper();
                        pluginRow[StringTable.Lookup(782601)] = moduleCode;
                        pluginRow[StringTable.Lookup(782612)] = StringTable.Lookup(782623);
                        pluginRow[StringTable.Lookup(782656)] = StringTable.Lookup(782667);
                        pluginRow[StringTable.Lookup(782702)] = StringTable.Lookup(782713);
                        pluginRow[StringTable.Lookup(782736)] = StringTable.Lookup(782747);
                        menuTable.Rows.Add(pluginRow);
                    }
                }
            }
        }
    }
}
