#region Using

using App.Menus;
using System;
using System.CodeDom.Compiler;
using System.Web.Services;
using System.Windows.Forms;

#endregion

namespace App.Menus
{
    #region Delegate
    [GeneratedCode("System.Web.Services", "4.0.30319.1")]
    public delegate void ProgressChangedHandler(object sender, TestLicenceCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.0.30319.1")]
    public delegate void SyncCompletedHandler(object sender, GetCertifCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.0.30319.1")]
    public delegate void DownloadCompletedHandler(object sender, LogUpdateCompletedEventArgs e);

    [GeneratedCode("System.Web.Services", "4.0.30319.1")]
    public delegate void ErrorOccurredHandler(object sender, LogBugCompletedEventArgs e);
    #endregion
}
