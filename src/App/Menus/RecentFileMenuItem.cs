using System.ComponentModel;
using DevComponents.DotNetBar;

namespace App.Menus
{
    /// <summary>A recently opened dossier in the application menu ("code padded to 10" + name); a click opens it.</summary>
    [DesignerCategory("")]
    internal class RecentFileMenuItem : ButtonItem
    {
        private readonly StarterMainForm mainForm;
        private readonly string code;

        internal RecentFileMenuItem(StarterMainForm mainForm, string recentFile)
        {
            this.mainForm = mainForm;
            code = recentFile.Substring(0, 10);
            Text = code.Trim() + " - " + recentFile.Substring(10).Trim();
        }

        protected override void OnClick()
        {
            base.OnClick();
            DocumentOpener.Open(mainForm, code);
        }
    }
}
