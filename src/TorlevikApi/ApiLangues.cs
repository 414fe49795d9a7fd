namespace TorlevikApi
{
    /// <summary>The languages of the product (their names also name the language tables _Langue&lt;name&gt;).</summary>
    public enum ApiLangues
    {
        Francais,
        Neerlandais,
        Anglais,
        Deutsch,
        Espagnol
    }
}

namespace TorlevikApi
{
    /// <summary>Named numbers of the library's fixed texts (Api.Iif_langue).</summary>
    public enum IifLangueEnum
    {
        Attention = 5
    }
}
