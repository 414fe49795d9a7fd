using System.ComponentModel;
using DevComponents.DotNetBar;

namespace App.Menus
{
    /// <summary>An application-menu item that carries its caption in the three languages.</summary>
    [DesignerCategory("")]
    internal class MenuEntry : ButtonItem
    {
        internal string FrenchText = "";
        internal string DutchText = "";
        internal string EnglishText = "";
    }
}
