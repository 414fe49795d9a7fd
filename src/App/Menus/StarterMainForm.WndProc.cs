/*
 * Routes each window message through a receiver, and hands any whose decoded string differs from a
 * table-looked-up string to ProcessTorlevikMessage instead of default handling.
 */
using System.Windows.Forms;
using TorlevikUi.Interfaces;

namespace App.Menus {
    internal partial class StarterMainForm : RibbonBaseForm, IStarterMainForm {
        protected override void WndProc(ref Message m) {
            TorlevikWM.TorlevikWMreceiver receiver = new TorlevikWM.TorlevikWMreceiver();
            string msg = receiver.Receive(ref m);
            // Diverted messages return early, so base.WndProc never processes them.
            if (msg != StringTable.Lookup(735266)) {
                ProcessTorlevikMessage(msg);
                return;
            }
            base.WndProc(ref m);
        }
    }
}
