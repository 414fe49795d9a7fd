// Stand-in for the business screens and procedures of the Torlevik ERP engine (TorlevikUi.dll, not available) that
// the starter's menus open: each opens a plain window naming the screen or procedure and its arguments.
using System;
using TorlevikUi.Engine.Gescom.Billing;

namespace TorlevikUi.Engine.Gescom.Billing
{
    public enum TypeVAEnum { V, A, HT, TTC }
}

namespace TorlevikUi.Forms.Param
{
    public class ParamUsersForm : EngineForm
    {
        public ParamUsersForm(bool administration)
        {
        }
    }

    public class ParamGroupesForm : EngineForm
    {
    }

    public class ParamCurrenciesForm : EngineForm
    {
    }

    public static class ParamOptionsForm
    {
        /// <summary>The stem of this station's POS parameter keys: the machine name.</summary>
        public static string ParamPosStem()
        {
            return Environment.MachineName;
        }
    }
}

namespace TorlevikUi.Forms.Other
{
    /// <summary>A message of the internal mail.</summary>
    public class MMailForm : EngineForm
    {
        public MMailForm(string key, string userId, string[] mails, string actionInProgress, DateTime saveDate)
            : base(EngineWindow.Describe("MMailForm", new object[] { key, userId, string.Join(" ", mails), actionInProgress, saveDate }))
        {
        }
    }

    /// <summary>The files kept in the dossier's SQL database under one root.</summary>
    public class SqlFileViewForm : EngineForm
    {
        public SqlFileViewForm(TorlevikApi.Api.SqlFilePathRoots root)
            : base(EngineWindow.Describe("SqlFileViewForm", new object[] { root }))
        {
        }
    }

    public static class InfoFormStatic
    {
        public static void Show(string language, string user, string style, int left, int top, int width, int height, int first, int last)
        {
            EngineWindow.Show("InfoFormStatic.Show", language, user, style, left, top, width, height, first, last);
        }
    }
}

namespace TorlevikUi.Forms.Mcd
{
    public static class McdForm
    {
        public static string Hour(int hour)
        {
            return hour.ToString("00") + ":00";
        }

        public static void ShowStatic()
        {
            EngineWindow.Show("McdForm.ShowStatic");
        }

        public static void ShowStaticParam(int hour)
        {
            EngineWindow.Show("McdForm.ShowStaticParam", hour);
        }
    }
}

namespace TorlevikUi.Forms.Istat
{
    public static class IstatDataForm
    {
        public enum IntrastatEnum { Important, Expedition }

        public static void ShowStatic(IntrastatEnum mode)
        {
            EngineWindow.Show("IstatDataForm.ShowStatic", mode);
        }
    }
}

namespace TorlevikUi.Forms.Booking
{
    public static class BookingMatchingForm
    {
        public static void ShowStatic(int type, string sequence, object owner, int number)
        {
            EngineWindow.Show("BookingMatchingForm.ShowStatic", type, sequence, owner, number);
        }
    }
}

namespace TorlevikUi.Forms.Inventory
{
    public static class InventoryProcedures
    {
        public static class Procedures
        {
            public static void InventoryQuickReset()
            {
                EngineWindow.Show("InventoryProcedures.InventoryQuickReset");
            }
        }
    }
}

namespace TorlevikUi.Forms.Accounting
{
    public class AccountingBankVirementForm : EngineForm
    {
        public bool ForHistoric;
    }

    public class AccountingBankDomicilForm : EngineForm
    {
        public bool ForHistoric;
    }
}

namespace TorlevikUi.Forms.Accounting.AccountingIsaGo
{
    public static class IsaGo
    {
        /// <summary>Whether the Isabel banking software is installed: not here.</summary>
        public static bool IsIsabelInstalled
        {
            get { return false; }
        }
    }
}

namespace TorlevikUi.Forms.Gescom.GescomDialogs
{
    /// <summary>Asks an item, a depot and a serie.</summary>
    public class GescomToolsAskItemDepot : EngineForm
    {
        public string RetArt = "";
        public string RetDepot = "";
        public string RetSerie = "";

        // The item, the depot (when asked) and the series, taken on OK.
        public GescomToolsAskItemDepot(string message, bool withDepot)
        {
            Controls[0].Text = message;
            Controls[0].Dock = System.Windows.Forms.DockStyle.Top;
            System.Windows.Forms.TextBox article = new System.Windows.Forms.TextBox { Top = 40, Left = 10 };
            System.Windows.Forms.TextBox depot = new System.Windows.Forms.TextBox { Top = 70, Left = 10, Enabled = withDepot };
            System.Windows.Forms.TextBox serie = new System.Windows.Forms.TextBox { Top = 100, Left = 10 };
            System.Windows.Forms.Button ok = new System.Windows.Forms.Button { Text = "OK", DialogResult = System.Windows.Forms.DialogResult.OK, Top = 130, Left = 10 };
            System.Windows.Forms.Button cancel = new System.Windows.Forms.Button { Text = "Annuler", DialogResult = System.Windows.Forms.DialogResult.Cancel, Top = 130, Left = 100 };
            ok.Click += delegate
            {
                RetArt = article.Text;
                RetDepot = depot.Text;
                RetSerie = serie.Text;
            };
            Controls.AddRange(new System.Windows.Forms.Control[] { article, depot, serie, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }
    }
}

namespace TorlevikUi.Forms.Gescom
{
    public static class GescomCashStateForm
    {
        public static void ShowStatic() { EngineWindow.Show("GescomCashStateForm.ShowStatic"); }
    }

    public static class GescomCashStatusForm
    {
        public static void ShowStatic() { EngineWindow.Show("GescomCashStatusForm.ShowStatic"); }
    }

    public static class GescomRestockForm
    {
        public static void ShowStatic() { EngineWindow.Show("GescomRestockForm.ShowStatic"); }
    }

    public static class GescomAllowancesForm
    {
        public static void ShowStatic() { EngineWindow.Show("GescomAllowancesForm.ShowStatic"); }
    }

    public static class GescomAllowancesFootersForm
    {
        public static void ShowStatic(TypeVAEnum type) { EngineWindow.Show("GescomAllowancesFootersForm.ShowStatic", type); }
    }

    public static class GescomCashOpeningClosingForm
    {
        public enum GescomCashOpeningClosingEnum { Opening, Closing }

        public static void ShowStatic(GescomCashOpeningClosingEnum mode) { EngineWindow.Show("GescomCashOpeningClosingForm.ShowStatic", mode); }
    }

    public static class GescomProcedures
    {
        public static class Procedures
        {
            public static void EncashmentsFull() { EngineWindow.Show("GescomProcedures.EncashmentsFull"); }
            public static void EncashmentsSummary() { EngineWindow.Show("GescomProcedures.EncashmentsSummary"); }
            public static void CountermarksGeneration() { EngineWindow.Show("GescomProcedures.CountermarksGeneration"); }
            public static void DeliveriesInvoicing(TypeVAEnum type) { EngineWindow.Show("GescomProcedures.DeliveriesInvoicing", type); }
            public static void SubscriptionsGeneration(TypeVAEnum type) { EngineWindow.Show("GescomProcedures.SubscriptionsGeneration", type); }
            public static void SubscriptionsMaintenance(TypeVAEnum type) { EngineWindow.Show("GescomProcedures.SubscriptionsMaintenance", type); }
            public static void OrdersDelivery(TypeVAEnum type) { EngineWindow.Show("GescomProcedures.OrdersDelivery", type); }
            public static void PreparationsOrdering(TypeVAEnum type) { EngineWindow.Show("GescomProcedures.PreparationsOrdering", type); }
        }
    }
}
