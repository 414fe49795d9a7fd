/*
 * Declares four ribbon event handler delegate types, each taking a sender and its own argument
 * class.
 */
#region Using

using Torlevik;
using Torlevik.ProgressBarWin7;
using Microsoft.Win32;
using System.Security;
using System.Timers;
using System.Windows.Forms;
#endregion

namespace Torlevik
{
    #region delegates
    /// <summary>
    /// Each argument type is distinct, so a handler written for one of these events cannot be
    /// attached to another.
    /// </summary>
    public delegate void RibbonCustomMessageHandler(object sender, RibbonCustomMessageArgs e);
    public delegate void RibbonCustomCreatedHandler(object sender, RibbonCustomCreatedArgs e);
    public delegate void RibbonCustomDestroyHandler(object sender, RibbonCustomDestroyArgs e);
    public delegate void RibbonCustomRoamingStartedHandler(object sender, RibbonCustomRoamingStartedArgs e);
    #endregion
}
