using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;

namespace TorlevikUi
{
    /// <summary>The edition of the product a dossier runs under.</summary>
    public enum TorlevikAppl
    {
        Torlevik, Torlevik2, Compta, Hybride, Caisse, Facturation, Commande, Albatros, Dossier, Standard, Retail, Light,
        Lavenir, MDC, NewLook, BahriV1, Langues, EXPERT, PRO, MINI_STOCK, POINT_DE_VENTE, ALL_DOC, Both, Gescom,
        Imprimerie, Mag, Rh, Recherche1, Achat, _02_Torlevik_Individual_Billings, _04_Torlevik_Billing_Individuals
    }



    public enum PrintPrevEnum { Printer, Preview, PDF }

    /// <summary>The shared state of the library: the open dossier, its user, parameters and engines.</summary>
    public static partial class Globals
    {
        // Language, user and edition
        public static UserLanguage Langue;
        public static DataRow CurrentUser;
        public static string UserId = "";
        public static string TorlevikNomUtil = "";
        public static string TorlevikNomSite = "";
        public static TorlevikAppl TorlevikAppl = TorlevikAppl.Torlevik;
        public static string TorlevikOptions = "";
        public static int TorlevikVersion;
        public static string TorlevikLegacyVersion = "";
        public static bool IsMajuro;
        public static bool TorlevikComptaAvailable;
        public static bool McdAvailable;
        public static bool CliLivInLignesV;
        public static string Style = "";

        // Database of the dossier
        public static string MainDir = "";
        public static string RepData = "";
        public static string PathOnC = "";
        public static string SqlServer = "";
        public static string DatabaseName = "";
        public static Torlevik.TypeDbEnum TypeDb = Torlevik.TypeDbEnum.SQL;
        public static bool IsSqlAzure;
        public static int CurrentSpId;
        public static string CurrentSessionId = "";
        public static int TimeOutSqlCommands = 30;
        public static int LenUserCode = 10;
        public static string MultiDossiersID = "";
        public static object ListMultiDossiers;
        public static DateTime MomentFixed = DateTime.MinValue;

        // Parameters of the dossier
        public static Dictionary<string, string> Params = new Dictionary<string, string>();
        public static Dictionary<string, string> ParamPos = new Dictionary<string, string>();
        public static Dictionary<string, string> ParamIdentif = new Dictionary<string, string>();
        public static DataTable ParamCzamForMajuro;
        public static DataTable ParamCetrelForMajuro;
        public static DataTable ParamSeqrForMajuro;
        public static DataTable CptaComboExercices;
        public static DataTable Devices;
        public static string IdDevice = "";
        public static string IdTicketing = "";
        public static string JobsId = "";
        public static int DEC_DEV_B = 2;
        public static int DEC_DEV_C = 2;
        public static string PictCpta = "";
        public static int NrGamTyp;
        public static int CashDrawer;
        public static string CZAM_STOP = "";
        public static string CZAM_TPORT = "";
        public static string CTREL_STOP = "";
        public static string SEQR_STOP = "";
        public static string SmtpHost = "";
        public static int SmtpPort = 25;
        public static string SmtpFromMail = "";
        public static string SmtpFromName = "";
        public static List<string> ErrorsDuringStartup = new List<string>();

        // Windows and shortcuts
        public static IWin32Window iw;
        public static IntPtr LastActivatedFormHandle;
        public static Dictionary<eShortcut, _BaseClasses.MenuElement> TouchesMajuro;
        public static Dictionary<Keys, FunctionKey> FunctionKeysMajuro;

        /// <summary>Makes the window of this handle the owner of the library's dialogs.</summary>
        public static void PassHandleToIw(IntPtr handle)
        {
            iw = new NativeWindowOwner(handle);
        }

        class NativeWindowOwner : IWin32Window
        {
            readonly IntPtr handle;

            internal NativeWindowOwner(IntPtr handle)
            {
                this.handle = handle;
            }

            public IntPtr Handle
            {
                get { return handle; }
            }
        }
    }
}
