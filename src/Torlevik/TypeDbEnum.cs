/*
 * Lists three database kinds that a value can select.
 */
#region Using

using App.Menus;
using Torlevik.ProgressBarWin7;
using System.CodeDom.Compiler;
using System.Resources;
using System.Web.Services;
using System.Windows.Forms;

#endregion

namespace Torlevik {
    /// <summary>
    /// An unassigned value defaults to DBF, whose underlying value is zero.
    /// </summary>
    public enum TypeDbEnum {
        DBF,
        SQL,
        Mdb
    }
}
