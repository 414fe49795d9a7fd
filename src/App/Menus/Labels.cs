/*
 * Shared label strings: the default is read from the string table when the class initializes, and
 * the other three start as null.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar.Controls;

namespace App.Menus
{
    internal static class Labels
    {
        public static string DefaultLabel = StringTable.Lookup(600971);
        public static string OverrideLabel = null;
        public static string FallbackLabel = null;
        public static string ExtraLabel = null;
    }

}
