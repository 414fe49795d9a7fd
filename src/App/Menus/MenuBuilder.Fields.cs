/*
 * Static state shared by the partial MenuBuilder class: references to several menu elements, a
 * list of IntPtr handles and a 64-bit tick counter.
 */
namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        static TorlevikUi._BaseClasses.MenuElement contextMenuItem;
        /// <summary>
        /// Starts as null, not as an empty list, because no initializer creates it.
        /// </summary>
        static System.Collections.Generic.List<System.IntPtr> menuHandles;
        static TorlevikUi._BaseClasses.MenuElement filterMenuItem = null;
        static TorlevikUi._BaseClasses.MenuElement contextMenu = null;
        static TorlevikUi._BaseClasses.MenuElement accountingMenuItem = null;
        static TorlevikUi._BaseClasses.MenuElement sideMenu = null;
        static System.Int64 updateTicks = 0;
    }
}
