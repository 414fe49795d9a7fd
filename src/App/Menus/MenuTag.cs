using System;
using TorlevikUi.Sig;

namespace App.Menus
{
    /// <summary>The command behind an item of a record list's side menu: the list, the expression run in it, and the list window.</summary>
    internal class MenuTag
    {
        internal Sig inv;
        internal string Expression;
        internal IntPtr Context;

        internal MenuTag(Sig sig, string expression, IntPtr context)
        {
            inv = sig;
            Expression = expression;
            Context = context;
        }
    }
}
