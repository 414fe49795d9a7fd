namespace TorlevikCrypt
{
    // The product's encryption library: LogoSplash.cs imports the namespace but uses none of its members.
    internal static class CryptLibrary
    {
    }
}
