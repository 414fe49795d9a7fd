using App.Menus;
using TorlevikApi;

namespace TorlevikUi
{
    /// <summary>
    /// The type of Globals.Langue: it compares and converts as an ApiLangues (Globals.Langue == ApiLangues.Francais,
    /// Iif_langue(Globals.Langue, ...), Caption[Globals.Langue]), and its text is the program's language code (299,
    /// 18200, 18203, 302): StarterMainForm.EngineCallbacks.cs copies Globals.Langue.ToString() into GlobalSettings.PrimaryText, which
    /// ApplyLanguage compares with those codes, and the series keys (SERIE{1}{0}{2}) and the Langue = '{0}' queries
    /// take it as one.
    /// </summary>
    public struct UserLanguage
    {
        readonly ApiLangues value;

        UserLanguage(ApiLangues value)
        {
            this.value = value;
        }

        public static implicit operator ApiLangues(UserLanguage language)
        {
            return language.value;
        }

        public static implicit operator UserLanguage(ApiLangues value)
        {
            return new UserLanguage(value);
        }

        public override string ToString()
        {
            switch (value)
            {
                case ApiLangues.Neerlandais:
                    return StringTable.Lookup(18200);
                case ApiLangues.Anglais:
                    return StringTable.Lookup(18203);
                case ApiLangues.Deutsch:
                    return StringTable.Lookup(302);
                default:
                    return StringTable.Lookup(299);
            }
        }
    }
}
