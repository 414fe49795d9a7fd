namespace TorlevikTunnel.eu.torlevik.webservice
{
    /// <summary>The TorlevikTunnel library's web reference to the same licence web service as the program's.</summary>
    public class ServiceTorlevik : Torlevik.eu.torlevik.webservice.ServiceTorlevik
    {
    }
}
