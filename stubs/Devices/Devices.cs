// Stand-in for the device libraries of the Torlevik ERP: TorlevikPayTerm (payment terminals CZAM, Cetrel, Seqr),
// TorlevikPos (POS devices: printers, displays, drawers on USB) and TorlevikVirtualUI (the browser-session host).
// No device and no browser session is present here: terminals are created disabled, a POS device never
// initialises, no USB device is listed.
using System.Collections.Generic;
using System.Data;

namespace TorlevikPayTerm
{
    public class PayTerm
    {
        public string Name;
        public string Description;

        /// <summary>Whether the terminal answered: never here.</summary>
        public bool Enabled;

        public PayTerm(string name, string description)
        {
            Name = name;
            Description = description;
        }
    }

    public class PayTermCzam : PayTerm
    {
        public enum CzamTicketEnum { Short, Full }

        public PayTermCzam(string port, int speed, int dataBits, int stopBits, int parity, int timeout, int retries,
            CzamTicketEnum ticket, int terminal, string key) : base(port, "CZAM")
        {
        }
    }

    public class PayTermCetrel : PayTerm
    {
        public PayTermCetrel(string name, string description, string key) : base(name, description)
        {
        }
    }

    public class PayTermSeqr : PayTerm
    {
        public PayTermSeqr(string code, string label, string type, string terminal, string shop, string key) : base(code, label)
        {
        }
    }
}

namespace TorlevikPos
{
    public static class Pos
    {
        /// <summary>Opens the POS device of this name; false: none is attached.</summary>
        public static bool Init(string name, string configuration)
        {
            return false;
        }

        /// <summary>The USB devices attached: none (null).</summary>
        public static DataTable GetUsbDevices()
        {
            return null;
        }
    }
}

namespace TorlevikVirtualUI
{
    public enum BrowserOrientation { Portrait, Landscape }

    public interface IJSValue
    {
        string AsString { get; set; }
    }

    public class BrowserInfo
    {
        public string UserAgent = "";
        public BrowserOrientation Orientation;
        public int ScreenWidth;
        public int ScreenHeight;
    }

    public class JsObject
    {
        public Dictionary<string, IJSValue> Properties = new Dictionary<string, IJSValue>();
    }

    /// <summary>The browser session the program runs in; none here (Globals.VirtualUI stays null).</summary>
    public class VirtualUI
    {
        public BrowserInfo BrowserInfo = new BrowserInfo();
        public bool IsTouchDevice;
        public JsObject TorlevikJsRo = new JsObject();
    }
}
