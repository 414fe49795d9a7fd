namespace TorlevikXML
{
    // The product's XML library: LogoSplash.cs imports the namespace but uses none of its members.
    internal static class XmlLibrary
    {
    }
}
