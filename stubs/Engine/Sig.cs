// Stand-in for the "signatures" of the Torlevik ERP engine (TorlevikUi.dll, not available): the record types
// (clients, suppliers, stock, ...) and their list windows. Every module of the enum has one signature, named after
// the module in every language, with no fields; a list window is a plain window naming it.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;

namespace TorlevikUi.Sig
{
    public enum _SigEnum
    {
        None, GEN, FOU, CLI, STOCK, REP, PROSP, CONTACT, Contacts, _Aucun,
        Cli, Compta, Crm, Direction, Gescom, Gp, Gta, Imprimerie, ModBan, Rh,
        SigCash, SigHosto, SigOff, SigRest, SigUser, TMP_DISPO
    }

    public class Sig
    {
        public _SigEnum Module;
        public string Letter1;
        public Dictionary<ApiLangues, string> Caption = new Dictionary<ApiLangues, string>();
        public Dictionary<string, object> FieldList = new Dictionary<string, object>();
        public Image Image16;
        public eShortcut ShortCutKey = eShortcut.None;

        public Sig(_SigEnum module)
        {
            Module = module;
            Letter1 = module.ToString().Substring(0, 1);
            foreach (ApiLangues language in Enum.GetValues(typeof(ApiLangues)))
                Caption[language] = module.ToString();
        }

        public void OnMenuUpdated(BaseItem menu)
        {
        }

        public void ChangeCode()
        {
            EngineWindow.Show("ChangeCode", Module);
        }

        /// <summary>Closes the list windows of this signature; true when none is left open.</summary>
        public bool CloseAllSigForms()
        {
            Form[] forms = new Form[Application.OpenForms.Count];
            ((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
            foreach (Form form in forms)
                if (form is Forms.Sig.SigForm && ((Forms.Sig.SigForm)form).Sig == this)
                    form.Close();
            return true;
        }
    }

    public class SigImm : Sig
    {
        public SigImm(_SigEnum module) : base(module)
        {
        }

        public void periodes_imm(TorlevikSqlConnection connection)
        {
            EngineWindow.Show("periodes_imm", connection.Connection.Database);
        }
    }

    public static class _SigsStatic
    {
        public static readonly List<Sig> Sigs = new List<Sig>();

        static _SigsStatic()
        {
            foreach (_SigEnum module in Enum.GetValues(typeof(_SigEnum)))
                if (module != _SigEnum.None && module != _SigEnum._Aucun)
                    Sigs.Add(module == _SigEnum.TMP_DISPO ? new SigImm(module) : new Sig(module));
        }

        public static Sig SigByModule(_SigEnum module)
        {
            return Sigs.Find(s => s.Module == module);
        }
    }
}

namespace TorlevikUi.Forms.Sig.SigClasses
{
    public enum SigFormMode { Normal, Modification, ModeInsertion, Ajouter }
}

namespace TorlevikUi.Forms.Sig
{
    /// <summary>The list window of a signature.</summary>
    public class SigForm : EngineForm
    {
        public TorlevikUi.Sig.Sig Sig;
        public SigClasses.SigFormMode Mode = SigClasses.SigFormMode.Normal;
        public DataRow DataSourceRow;
        public string Filter = "";
        public readonly Button ButtonFiltrer = new Button();

        public void Export()
        {
            EngineWindow.Show("Export", Text);
        }

        public void Import()
        {
            EngineWindow.Show("Import", Text);
        }
    }
}
