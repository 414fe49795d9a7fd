using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace App.Menus
{
    /// <summary>
    /// The program's pictures and default ribbon layouts. The artwork is not shipped: each picture is a blank,
    /// transparent placeholder of its size (made once, then shared: the splash screen draws its year into splash_new), and each default ribbon layout is the embedded XML file of its module and language.
    /// </summary>
    internal static class ImageResources
    {

        private static readonly Dictionary<string, Bitmap> images = new Dictionary<string, Bitmap>();

        // The default ribbon layout of a module in a language: the embedded Resources/Ribbons/<name>.xml
        private static string Ribbon([CallerMemberName] string name = "")
        {
            using (System.IO.Stream stream = typeof(ImageResources).Assembly.GetManifestResourceStream("Torlevik." + name + ".xml"))
            using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                return reader.ReadToEnd();
        }

        private static Bitmap Blank(int width, int height, [CallerMemberName] string name = "")
        {
            lock (images)
            {
                Bitmap image;
                if (!images.TryGetValue(name, out image))
                {
                    image = new Bitmap(width, height);
                    images[name] = image;
                }
                return image;
            }
        }

        internal static Bitmap Account24 { get { return Blank(24, 24); } }
        internal static Bitmap AccountBalance24 { get { return Blank(24, 24); } }
        internal static Bitmap AccountNew24 { get { return Blank(24, 24); } }
        internal static Bitmap AccountOpen24 { get { return Blank(24, 24); } }
        internal static Bitmap AccountSuspendClose24 { get { return Blank(24, 24); } }
        internal static Bitmap application24 { get { return Blank(24, 24); } }
        internal static Bitmap AppointmentDelete24 { get { return Blank(24, 24); } }
        internal static Bitmap AppointmentNew24 { get { return Blank(24, 24); } }
        internal static Bitmap archive24 { get { return Blank(24, 24); } }
        internal static Bitmap atoma24 { get { return Blank(24, 24); } }
        internal static Bitmap attachment24 { get { return Blank(24, 24); } }
        internal static Bitmap BarChart24 { get { return Blank(24, 24); } }
        internal static Bitmap BarCode24 { get { return Blank(24, 24); } }
        internal static Bitmap box24 { get { return Blank(24, 24); } }
        internal static Bitmap calculator24 { get { return Blank(24, 24); } }
        internal static Bitmap calendar24 { get { return Blank(24, 24); } }
        internal static Bitmap cancelclose32 { get { return Blank(32, 32); } }
        internal static Bitmap carte24 { get { return Blank(24, 24); } }
        internal static Bitmap cartes24 { get { return Blank(24, 24); } }
        internal static Bitmap cd24 { get { return Blank(24, 24); } }
        internal static Bitmap cd_rw24 { get { return Blank(24, 24); } }
        internal static Bitmap cdgreen24 { get { return Blank(24, 24); } }
        internal static Bitmap chart24 { get { return Blank(24, 24); } }
        internal static Bitmap clock24 { get { return Blank(24, 24); } }
        internal static Bitmap close32 { get { return Blank(32, 32); } }
        internal static Bitmap comment24 { get { return Blank(24, 24); } }
        internal static Bitmap commentedit16 { get { return Blank(16, 16); } }
        internal static Bitmap computer24 { get { return Blank(24, 24); } }
        internal static Bitmap computers24 { get { return Blank(24, 24); } }
        internal static Bitmap cust16 { get { return Blank(16, 16); } }
        internal static Bitmap database24 { get { return Blank(24, 24); } }
        internal static Bitmap Document24 { get { return Blank(24, 24); } }
        internal static Bitmap DocumentItalic24 { get { return Blank(24, 24); } }
        internal static Bitmap DocumentItalicNew24 { get { return Blank(24, 24); } }
        internal static Bitmap DocumentNew24 { get { return Blank(24, 24); } }
        internal static Bitmap error24 { get { return Blank(24, 24); } }
        internal static Bitmap expand { get { return Blank(32, 32); } }
        internal static Bitmap favorite24 { get { return Blank(24, 24); } }
        internal static Bitmap folder24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_add24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_edit24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_info24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_lock24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_next24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_process24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_remove24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_transf24 { get { return Blank(24, 24); } }
        internal static Bitmap folder_voucher24 { get { return Blank(24, 24); } }
        internal static Bitmap gen24 { get { return Blank(24, 24); } }
        internal static Bitmap globe24 { get { return Blank(24, 24); } }
        internal static Bitmap home24 { get { return Blank(24, 24); } }
        internal static Bitmap identif { get { return Blank(24, 24); } }
        internal static Bitmap image24 { get { return Blank(24, 24); } }
        internal static Bitmap image_bmp24 { get { return Blank(24, 24); } }
        internal static Bitmap Info24 { get { return Blank(24, 24); } }
        internal static Bitmap ipod24 { get { return Blank(24, 24); } }
        internal static Bitmap isabelGo24 { get { return Blank(24, 24); } }
        internal static Bitmap isabelPortal24 { get { return Blank(24, 24); } }
        internal static Bitmap Key24 { get { return Blank(24, 24); } }
        internal static Bitmap LineChart24 { get { return Blank(24, 24); } }
        internal static Bitmap lock24 { get { return Blank(24, 24); } }
        internal static Bitmap metro_notify64 { get { return Blank(64, 64); } }
        internal static Bitmap metrocalendar64 { get { return Blank(64, 64); } }
        internal static Bitmap metronom24 { get { return Blank(24, 24); } }
        internal static Bitmap metrotask64 { get { return Blank(64, 64); } }
        internal static Bitmap mobile_phone24 { get { return Blank(24, 24); } }
        internal static Bitmap moon32 { get { return Blank(32, 32); } }
        internal static Bitmap movie_track24 { get { return Blank(24, 24); } }
        internal static Bitmap nihil24 { get { return Blank(24, 24); } }
        internal static Bitmap notebook24 { get { return Blank(24, 24); } }
        internal static Bitmap openbox24 { get { return Blank(24, 24); } }
        internal static Bitmap pause16 { get { return Blank(16, 16); } }
        internal static Bitmap picture24 { get { return Blank(24, 24); } }
        internal static Bitmap PieChart24 { get { return Blank(24, 24); } }
        internal static Bitmap pimcalendar64 { get { return Blank(64, 64); } }
        internal static Bitmap pimtask64 { get { return Blank(64, 64); } }
        internal static Bitmap printer24 { get { return Blank(24, 24); } }
        internal static Bitmap process16 { get { return Blank(16, 16); } }
        internal static Bitmap process24 { get { return Blank(24, 24); } }
        internal static Bitmap Profile24 { get { return Blank(24, 24); } }
        internal static Bitmap Puzzle24 { get { return Blank(24, 24); } }
        internal static Bitmap quit32 { get { return Blank(32, 32); } }
        internal static Bitmap rubiks24 { get { return Blank(24, 24); } }
        internal static Bitmap rubiksmixed24 { get { return Blank(24, 24); } }
        internal static Bitmap saveclose32 { get { return Blank(32, 32); } }
        internal static Bitmap search24 { get { return Blank(24, 24); } }
        internal static Bitmap shield { get { return Blank(16, 16); } }
        internal static Bitmap shoppingcart24 { get { return Blank(24, 24); } }
        internal static Bitmap splash_new { get { return Blank(400, 300); } }
        internal static Bitmap start32 { get { return Blank(32, 32); } }
        internal static Bitmap stop16 { get { return Blank(16, 16); } }
        internal static Bitmap task24 { get { return Blank(24, 24); } }
        internal static Bitmap torlevik2013_24 { get { return Blank(24, 24); } }
        internal static Bitmap torlevik24 { get { return Blank(24, 24); } }
        internal static Bitmap usbkey16 { get { return Blank(16, 16); } }
        internal static Bitmap user24 { get { return Blank(24, 24); } }
        internal static Bitmap userblack24 { get { return Blank(24, 24); } }
        internal static Bitmap usergreen24 { get { return Blank(24, 24); } }
        internal static Bitmap users24 { get { return Blank(24, 24); } }
        internal static Bitmap voucher { get { return Blank(24, 24); } }
        internal static Bitmap wadd16 { get { return Blank(16, 16); } }
        internal static Bitmap wadd32 { get { return Blank(32, 32); } }
        internal static Bitmap Warning24 { get { return Blank(24, 24); } }
        internal static Bitmap wdel16 { get { return Blank(16, 16); } }
        internal static Bitmap wdel32 { get { return Blank(32, 32); } }
        internal static Bitmap window24 { get { return Blank(24, 24); } }
        internal static Bitmap wins16 { get { return Blank(16, 16); } }
        internal static Bitmap wins32 { get { return Blank(32, 32); } }
        internal static Bitmap wrem16 { get { return Blank(16, 16); } }
        internal static Bitmap wrem32 { get { return Blank(32, 32); } }
        internal static Bitmap yprest16 { get { return Blank(16, 16); } }

        internal static string RibbonCptaD { get { return Ribbon(); } }
        internal static string RibbonCptaE { get { return Ribbon(); } }
        internal static string RibbonCptaF { get { return Ribbon(); } }
        internal static string RibbonCptaN { get { return Ribbon(); } }
        internal static string RibbonCrmD { get { return Ribbon(); } }
        internal static string RibbonCrmE { get { return Ribbon(); } }
        internal static string RibbonCrmF { get { return Ribbon(); } }
        internal static string RibbonCrmN { get { return Ribbon(); } }
        internal static string RibbonGescomD { get { return Ribbon(); } }
        internal static string RibbonGescomE { get { return Ribbon(); } }
        internal static string RibbonGescomF { get { return Ribbon(); } }
        internal static string RibbonGescomN { get { return Ribbon(); } }
    }
}
