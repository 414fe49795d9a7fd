namespace App.Menus
{
    /// <summary>The program's ini files (Mercator.ini, the machine's dial-up settings): an ini file as TorlevikIni reads and writes it.</summary>
    internal class SettingsStore : TorlevikIni.IniFile
    {
        internal SettingsStore(string path)
            : base(path)
        {
        }
    }
}
