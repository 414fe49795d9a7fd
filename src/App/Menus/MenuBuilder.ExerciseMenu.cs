/*
 * Rebuilds the filter menu's submenu from the exercise table and connects its items to two click
 * handlers. RebuildExerciseMenu clears the submenu and, only when the menu item is enabled, calls
 * Api.Zselect on Globals.RepData before it reads the exercise table. It then adds one item per
 * exercise row, or a single placeholder when there are no rows, followed by two booking items.
 * Exercise items keep a row value in Tag for OnExerciseClicked, and booking items keep a string in
 * Tag for OnBookingClicked.
 */
using DevComponents.DotNetBar;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web.Services;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi._BaseClasses;
namespace App.Menus
{
internal static partial class MenuBuilder
{
internal static void RebuildExerciseMenu()
{
// Clearing runs before the enabled check, so a disabled menu ends up with no subitems rather than
// stale ones.
filterMenuItem.SubItems.Clear();
if (filterMenuItem.Enabled)
{
TorlevikApi.Api.Zselect(TorlevikUi.Globals.RepData, StringTable.Lookup(29085));
// If the exercise table is null, nothing is added and the submenu stays empty.
if (TorlevikUi.Globals.CptaComboExercices != null)
{        
TorlevikUi._BaseClasses.MenuElement emptyItem;
if (TorlevikUi.Globals.CptaComboExercices.Rows.Count == 0)
{
emptyItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(29217), StringTable.Lookup(29276), StringTable.Lookup(29329)), StringTable.Lookup(29398), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OnExerciseClicked));
// With Tag 0, OnExerciseClicked opens the form with exercise id 0 for this placeholder.
emptyItem.Tag = 0;
filterMenuItem.SubItems.Add(emptyItem);
}
else
{
int rowIndex;
    // Walks from the last row down, so rows A, B, C appear as C, B, A.
    for (rowIndex = TorlevikUi.Globals.CptaComboExercices.Rows.Count - 1; rowIndex >= 0; rowIndex -= 1)
{
System.Data.DataRow row;
row = TorlevikUi.Globals.CptaComboExercices.Rows[rowIndex];
TorlevikUi._BaseClasses.MenuElement exerciseItem;
exerciseItem = new TorlevikUi._BaseClasses.MenuElement(row[StringTable.Lookup(29423)].ToString(), "", (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OnExerciseClicked));
// The raw column value is stored here, and OnExerciseClicked later converts it with
// Convert.ToInt32.
exerciseItem.Tag = row[StringTable.Lookup(29430)];
filterMenuItem.SubItems.Add(exerciseItem);
}
TorlevikUi._BaseClasses.MenuElement firstBookingItem;
firstBookingItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(29437), StringTable.Lookup(29476), StringTable.Lookup(29519)), StringTable.Lookup(29398), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OnBookingClicked));
firstBookingItem.Tag = StringTable.Lookup(29556);
// Starts a new group so the booking items sit apart from the exercise list.
firstBookingItem.BeginGroup = true;
   
TorlevikUi._BaseClasses.MenuElement secondBookingItem;
secondBookingItem = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(29575), StringTable.Lookup(29602), StringTable.Lookup(29647)), StringTable.Lookup(29684), (TorlevikUi._BaseClasses.IsMenuElementEnabled)null, new System.EventHandler(OnBookingClicked));
secondBookingItem.Tag = StringTable.Lookup(29709);

filterMenuItem.SubItems.AddRange(new DevComponents.DotNetBar.BaseItem[] {
firstBookingItem,
secondBookingItem});
}
}
}
}
private static void OnBookingClicked(object sender, System.EventArgs e)
{
TorlevikUi._BaseClasses.MenuElement menuElement;
menuElement = (TorlevikUi._BaseClasses.MenuElement)sender;
// The string Tag set in RebuildExerciseMenu tells BookingDo which booking action to run.
GlobalSettings.MainForm.BookingDo(((object)((DevComponents.DotNetBar.BaseItem)menuElement).Tag).ToString());
}
private static void OnExerciseClicked(object sender, System.EventArgs e)
{
TorlevikUi._BaseClasses.MenuElement menuElement;
menuElement = (TorlevikUi._BaseClasses.MenuElement)sender;
int exerciseId;
exerciseId = System.Convert.ToInt32(menuElement.Tag);
GlobalSettings.MainForm.ShowExternalModalForm("", StringTable.Lookup(29726), (object)exerciseId);
}
}
}
