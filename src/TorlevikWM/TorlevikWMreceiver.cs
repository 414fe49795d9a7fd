using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using App.Menus;

namespace TorlevikWM
{
    /// <summary>Reads the text of a WM_COPYDATA message that TorlevikWMsender (or the hosted application) sent.</summary>
    public class TorlevikWMreceiver
    {
        /// <summary>
        /// The text the message carries (the message is then answered), or the string table's text 735266 when
        /// it is not a WM_COPYDATA message.
        /// </summary>
        public string Receive(ref Message m)
        {
            if (m.Msg != TorlevikWMsender.WM_COPYDATA || m.LParam == IntPtr.Zero)
                return StringTable.Lookup(735266);
            CopyData data = (CopyData)Marshal.PtrToStructure(m.LParam, typeof(CopyData));
            byte[] bytes = new byte[data.cbData];
            if (data.cbData > 0)
                Marshal.Copy(data.lpData, bytes, 0, data.cbData);
            Encoding encoding = data.dwData == (IntPtr)TorlevikWMsender.UnicodeText ? Encoding.Unicode : Encoding.Default;
            m.Result = (IntPtr)1;
            return encoding.GetString(bytes).TrimEnd('\0');
        }
    }
}
