/*
 * Handles a menu item click by passing the main form's GescomDo a looked-up string followed by the
 * item's tag.
 */
namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        private static void OnMenuItemClick2(object sender, System.EventArgs e)
        {
            TorlevikUi._BaseClasses.MenuElement menuElement = (TorlevikUi._BaseClasses.MenuElement)sender;
            // Tag must be set, or ToString throws.
            GlobalSettings.MainForm.GescomDo(StringTable.Lookup(71450) + ((DevComponents.DotNetBar.BaseItem)menuElement).Tag.ToString());
        }
    }
}
