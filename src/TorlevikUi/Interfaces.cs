using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace TorlevikUi.Interfaces
{
    /// <summary>The host window (App.Menus.StarterMainForm) as the engine sees it: the window itself and its callbacks.</summary>
    public interface IStarterMainForm
    {
        IAsyncResult BeginInvoke(Delegate method);
        Point PointToScreen(Point point);
        object Invoke(Delegate method);
        int Top { get; set; }
        int Left { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        Form[] OwnedForms { get; }
        Point Location { get; set; }
        Size Size { get; set; }
        FormWindowState WindowState { get; set; }

        Panel Hublot { get; }
        DevComponents.DotNetBar.PanelEx MemoTextPanel { get; }
        string[] Args { get; }
        TorlevikVirtualUI.VirtualUI VirtualUI { get; }
        string NomUtilText { get; }
        string PleaseLoginAuto { get; }
        bool FormClosable { set; }
        string UpdateCertifResult { get; }

        void ProcessKeyFromBaseForm(KeyEventArgs e);
        void UpdateSigMenu(Sig.Sig sig, string sigFormTri, IntPtr sigFormHandle);
        void MajuroUpdateGlobals(bool atStartUp);
        void MajuroCreateMenu(bool onlyMenu);
        void MajuroUpdateBackgroundLogo();
        void MajuroCreateRibbons();
        Image MajuroMenuImageFromName(string imageName);
        void MajuroCloseDossier();
        bool MajuroCloseAllForms();
        void CrmPimAlerts(DataTable dt);
        void RunCmdInDossier(string dossier, string[] cmds, string[] cmdsWhenBackInBaseDossier);
        void PassGlobalsParamsObjects(string key, object[] globalsParamsObjects);
        void FillMenuYears();
        void DisableEnableForExtAcc(bool enabled);
        void FillMenuMcd();
        void MajuroCreateWidgets();
        void MajuroRemoveWidgets(string currentUserId, string currentWidgets);
        string MJobsVoucher();
        void SetTimerMmailMajuroEnabled(bool enabled);
    }

    /// <summary>A screen whose text the program can fill (a title and a content).</summary>
    public interface IPromptEditorForm
    {
        void PassContent(string title, string text);
    }

    public interface IPrintableForm
    {
        void PrintPrev(PrintPrevEnum destination);
    }

    public interface IFileMenuImport
    {
        void FileMenuImport();
    }

    public interface IFileMenuExport
    {
        void FileMenuExport();
    }

    public interface IExchangeEmit
    {
        void ExchangeEmit();
    }

    public interface IEditMenuNew
    {
        void EditMenuNew();
    }

    public interface IEditMenuDelete
    {
        void EditMenuDelete();
    }

    public interface IEditMenuDuplicate
    {
        void EditMenuDuplicate();
    }
}

namespace TorlevikUi.ICustomizers
{
    /// <summary>A plug-in that rewrites a text (an SQL query) before it is used.</summary>
    public interface IStringUpdater
    {
        string StringUpdate(string text);
    }

    /// <summary>The moments at which the engine runs the customizers.</summary>
    public enum ExecAction { AfterCreateMainViewMenu }
}

namespace TorlevikUi.Delegates
{
    public delegate void GenericDelegateVoidNoParam();
}
