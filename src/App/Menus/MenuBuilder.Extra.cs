namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        // The Extra menu, shown to the users who have the right to it (MenuBuilder.TouchesMajuro).
        private static TorlevikUi._BaseClasses.MenuElement BuildExtraMenu()
        {
            TorlevikUi._BaseClasses.MenuElement menu = new TorlevikUi._BaseClasses.MenuElement(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, "Extra", "Extra", "Extra"));
            return menu;
        }
    }
}
