// Stand-in for LogicNP's FileView shell control (a vendor library, not served by any registry): a list of the
// files of a folder. Only the namespaces the files import and the control FileViewForm shows.
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace LogicNP.FileView { }

namespace LogicNP.CryptoLicensing { }

namespace LogicNP.FileViewControl
{
    /// <summary>Lists the files of CurrentFolder (at first the current directory).</summary>
    public class FileView : ListView
    {
        string currentFolder;

        public FileView(IContainer container)
        {
            container.Add(this);
            View = View.List;
            CurrentFolder = Directory.GetCurrentDirectory();
        }

        public string CurrentFolder
        {
            get { return currentFolder; }
            set
            {
                currentFolder = value;
                Items.Clear();
                foreach (string file in Directory.GetFiles(value))
                    Items.Add(Path.GetFileName(file));
            }
        }
    }
}
