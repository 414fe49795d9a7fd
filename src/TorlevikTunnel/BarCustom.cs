namespace TorlevikTunnel
{
    /// <summary>The base class of the ribbon plug-ins (RibbonCustomParam lists a DLL's classes derived from it).</summary>
    public class BarCustom : Torlevik.RibbonCustomContainer
    {
    }
}
