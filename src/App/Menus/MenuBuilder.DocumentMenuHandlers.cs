/*
 * Click handlers that decode a menu item's Tag string: the first character is a kind code, the
 * second a one-digit slot, and the rest a text value. Both handlers remap one kind code before
 * calling ShowBillingNew on the main form. FormatSlotKey wraps a slot number in text chosen by
 * kind.
 */
namespace App.Menus
{
    internal static partial class MenuBuilder
    {
        private static string FormatSlotKey(string kind, int slot)
        {
            // Slots above 4 of this kind skip both branches and take the last prefix; for example,
            // slot 5 of this kind reaches the final return.
            if (kind == StringTable.Lookup(36541) && slot <= 4)
            {
                return StringTable.Lookup(36620) + slot.ToString() + StringTable.Lookup(36629);
            }
            if (kind == StringTable.Lookup(31721))
            {
                return StringTable.Lookup(36638) + slot.ToString() + StringTable.Lookup(36629);
            }
            return StringTable.Lookup(36645) + slot.ToString() + StringTable.Lookup(36629);
        }

        private static void HandlePromptedBillingClick(object sender, System.EventArgs args)
        {
            TorlevikUi._BaseClasses.MenuElement item = (TorlevikUi._BaseClasses.MenuElement)sender;
            // The prompt is passed the Tag text after its first two characters.
            string sequence = TorlevikUi.Dialogs.AskSeqForMenu(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(36652), StringTable.Lookup(36685), StringTable.Lookup(36720)), TorlevikUi.Globals.Style, GlobalSettings.PrimaryText, ((object)((DevComponents.DotNetBar.BaseItem)item).Tag).ToString().Substring(2));
            if (!string.IsNullOrEmpty(sequence))
            {
                string kind = item.Tag.ToString().Substring(0, 1);
                if (kind == StringTable.Lookup(36541))
                {
                    kind = StringTable.Lookup(31721);
                }
                // Parsing a single Tag character allows slots 0–9 only, and a non-digit there
                // throws. TrimEnd with an empty array strips trailing whitespace.
                GlobalSettings.MainForm.ShowBillingNew(kind, int.Parse(((object)((DevComponents.DotNetBar.BaseItem)item).Tag).ToString().Substring(1, 1)), sequence.TrimEnd(new char[0]));
            }
        }

        private static void HandleBillingClick(object sender, System.EventArgs args)
        {
            TorlevikUi._BaseClasses.MenuElement item = (TorlevikUi._BaseClasses.MenuElement)sender;
            string kind = item.Tag.ToString().Substring(0, 1);
            if (kind == StringTable.Lookup(36541))
            {
                kind = StringTable.Lookup(31721);
            }
            // The Tag remainder is used directly as the sequence, with no prompt.
            GlobalSettings.MainForm.ShowBillingNew(kind, int.Parse(((object)((DevComponents.DotNetBar.BaseItem)item).Tag).ToString().Substring(1, 1)), ((object)((DevComponents.DotNetBar.BaseItem)item).Tag).ToString().Substring(2));
        }
    }
}
