/*
 * Decides whether the application may run, either from a locally read license record or by talking
 * to a license server. CheckConnection reads the local license, sets up the status icon, tooltip
 * and context menu, and for a server address checks reachability with a ping. It then exchanges an
 * encrypted handshake over TCP, or through a database query in web mode. ReadLicenseResponse
 * parses a response string and validates it against an Azure licence file, the license server
 * (reusing and if needed reopening the socket left by CheckConnection) or a fresh local read. The
 * static fields carry this state between calls, so CheckConnection must run before
 * ReadLicenseResponse; ShowAlert can hold back one message instead of displaying it.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikCryptorEngine;
using TorlevikIni;
using TorlevikUi;
using Torlevik.Shield;
using Torlevik.Notify;

namespace App.Menus
{
    /// <summary>
    /// All state lives in static fields, so every caller in the process shares one license session,
    /// one socket and one deferral flag.
    /// </summary>
    internal static class LicenseGuard
    {
        #region Variables
        /// <summary>
        /// Key when the local license has an empty Link, Server once the server path has passed its
        /// ping; ReadLicenseResponse and OnStatusClick branch on it.
        /// </summary>
        internal  static TypeShield    shieldType;
        /// <summary>
        /// Record read by the latest CheckConnection; the local branch of ReadLicenseResponse
        /// compares its Title with a fresh read.
        /// </summary>
        private static ArticleInfo      licenseInfo;
        /// <summary>
        /// CheckConnection takes the host from "/" + address and the port from address + "/", each
        /// extracted between slash delimiters.
        /// </summary>
        internal  static string           serverAddress   = "";
        /// <summary>
        /// Set when the address ends with "/NONEXIST"; the ping and socket steps are then skipped
        /// and both the handshake and the request go through Api.Zselect with Api.IsWeb forced on.
        /// </summary>
        internal  static bool             useIniFile      = false;
        /// <summary>
        /// Null means no usable connection: every connect, send or handshake failure resets it, and
        /// ReadLicenseResponse reconnects when it finds it null.
        /// </summary>
        private static Socket             socket          = null;
        internal  static int              attemptCount    = 0;
        /// <summary>
        /// Set by ReadLicenseResponse when the response carries a marker; while true, the next
        /// ShowAlert stores its text in pendingMessage instead of showing it.
        /// </summary>
        internal  static bool             deferMessages   = false;
        internal  static string           pendingMessage  = "";
        #endregion
        #region Methods

        /// <summary>
        /// Returns false only on the local-key path, after initialization, when the MISENT table
        /// holds more than one row; every other outcome, including network failures, returns true
        /// and signals failure through alerts (suppressed when quiet) and a null socket.
        /// </summary>
        internal static bool CheckConnection(bool quiet)
        {
            // Reread on every call so the tooltip and later comparisons reflect the current
            // license.
            licenseInfo = LicenseReader.ReadLicense(GlobalSettings.Region);

            // An empty Link selects the local key path; any other value selects the server path
            // below.
            if (licenseInfo.Link == "")
            {
                GlobalSettings.ItemHost.logoBox.Image             = ImageResources.usbkey16;
                GlobalSettings.ItemHost.logoBox.Visible           = true;
                GlobalSettings.ItemHost.tipBalloon.SetBalloonCaption(GlobalSettings.ItemHost.logoBox, "Erreur");
                // The tooltip combines the translated heading with the license Summary, Publisher
                // and Published values.
                GlobalSettings.ItemHost.tipBalloon.SetBalloonText(GlobalSettings.ItemHost.logoBox, Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(606069), StringTable.Lookup(13632), "Pas de licence :").TrimEnd() + "\r\n" + licenseInfo.Summary + "\r\nVotre PC n'a pas les droits suffisants pour accéder à ce dossier.\r\n\r\n" + licenseInfo.Publisher + "\r\n\r\n Version de Flexnet : " + licenseInfo.Published.ToString());

                // Key mode makes ReadLicenseResponse validate against a fresh local license read
                // rather than the server.
                shieldType = TypeShield.Key;

                // The icon's menu offers the key update and slot registration handlers of
                // KeySyncHandlers.
                ContextMenu cm = new ContextMenu();
                cm.MenuItems.Add(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(606179), StringTable.Lookup(13954), "Lire paramètres version"), new EventHandler(KeySyncHandlers.OnUpdateKeyClick));
                cm.MenuItems.Add(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(606307), StringTable.Lookup(14186), "Enregistrer paramètres version"), new EventHandler(KeySyncHandlers.OnRegisterSlotClick));

                GlobalSettings.ItemHost.logoBox.ContextMenu = cm;
                // Before initialization the note is handed to ActivationTimer through its Tag and
                // the timer is enabled, instead of showing a dialog now.
                if (!GlobalSettings.IsInitialized)
                {
                    var expiredNote = "\r\n(Licence périmée)";
                    GlobalSettings.ItemHost.ActivationTimer.Tag = "Torlevik"+expiredNote;
                    GlobalSettings.ItemHost.ActivationTimer.Enabled    = true;	
                }
                else
                {
                    Api.ZstoperrorString1 = "Votre licence est périmée, vous devez contacter : ";
                    Api.ZstoperrorString1 += _Divers.Iif_langue(Globals.Langue, "Prinerio Technology", "Prinerio Technology", "Prinerio Technology").Replace("\r\n", "");
                    // COUNT(*) has no column name, so the single value is read from the default
                    // "Column1" column.
                    DataSet data = Api.Zselect(Globals.RepData, "SELECT COUNT(*) FROM MISENT");
                    if (data != null)
                    {
                        // More than one row stops with a dialog and returns false; a null result,
                        // zero or one row falls through to return true.
                        if ( Convert.ToInt32(data.Tables[0].Rows[0]["Column1"] ) > 1)
                        {
                            Dialogs.Stop("Votre licence est périmée, vous devez contacter : " + _Divers.Iif_langue(Globals.Langue, "Prinerio Technology", "Prinerio Technology", "Prinerio Technology") + ".\r\n\r\n" + _Divers.Iif_langue(Globals.Langue, "Some messages are waiting in your Inbox", "Des messages ont été déposés dans la boite aux lettres", "Des messages ont été déposés dans la boite aux lettres") + StringTable.Lookup(18317) + _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(606988), StringTable.Lookup(607089), StringTable.Lookup(607208)).ToLower());
                            return false;
                        }
                    }
                }
            }
            else
            {
                // On SQL Azure no network probe is made; only the licence file menu is built, and
                // ReadLicenseResponse checks the licence file later.
                if (Globals.IsSqlAzure)
                {
                    MenuBuilder.BuildLicenceFileMenu();
                    return true;
                }

                // This sentinel address means no server is needed, so the check succeeds at once.
                if (serverAddress == "nonexistent server")
                {
                    if (!quiet) ShowAlert("No network link necessary");
                    return (true);
                }

                // The "/NONEXIST" suffix switches to web mode; the address is shortened by four
                // characters and useIniFile is set.
                if (serverAddress.ToUpper().EndsWith("/NONEXIST"))
                {
                    if (serverAddress.Length > 4)
                    {
                        serverAddress = serverAddress.Substring(0, serverAddress.Length - 4);
                        useIniFile = true;
                    }
                }

                // Hop limit for the ping, defaulting to 1. The first lookup appends the key name
                // so a value at the very end of Comment still has a closing delimiter; the second
                // accepts "::" as delimiter. Example: "DB_HOST_TTL=3" gives 3; a non-numeric, zero
                // or negative value falls back to 1.
                int ttl = 1;
                string sttl = Api.StrExtract(GlobalSettings.Comment + "DB_HOST_TTL", "DB_HOST_TTL=", "DB_HOST_TTL");
                if (sttl == "")
                {
                    sttl = Api.StrExtract(GlobalSettings.Comment, "DB_HOST_TTL=", "::");
                }
                if (sttl != "")
                {
                    if (!Int32.TryParse(sttl, out ttl) || ttl <= 0)
                    {
                        ttl = 1;
                    }
                }

                // The tooltip shows the server address and, only when more than one hop is
                // allowed, the hop count.
                GlobalSettings.ItemHost.logoBox.Visible         = true;
                GlobalSettings.ItemHost.tipBalloon.SetBalloonCaption(GlobalSettings.ItemHost.logoBox, "Erreur");
                GlobalSettings.ItemHost.tipBalloon.SetBalloonText(GlobalSettings.ItemHost.logoBox, serverAddress + (ttl > 1 ? "\r\n G1nets: " + ttl.ToString() + "\r\n" : ""));
                ContextMenu cm = new ContextMenu();
                cm.MenuItems.Add(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(607507), StringTable.Lookup(13886), "Lire paramètres version"), new EventHandler(OnStatusClick));
                // The release-slot entry is offered only when the Link equals the demo-mode text.
                if (licenseInfo.Link == "\r\nMode démo")
                {
                    cm.MenuItems.Add(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(607666), StringTable.Lookup(14342), "Enregistrer paramètres version"), new EventHandler(KeySyncHandlers.OnReleaseSlotClick));
                }
                GlobalSettings.ItemHost.logoBox.ContextMenu = cm;

                // The DON data source gets a drawn glyph sized like the current image; any other
                // source uses the shield image.
                if (GlobalSettings.DataSourceName == "DON")
                {
                    GlobalSettings.ItemHost.logoBox.Image = Globals.MainResources.DrawGlyph((char)0xE667, GlyphFontsEnum.Glyph40, GlobalSettings.AccentColor, GlobalSettings.ItemHost.logoBox.Image.Size, 10);
                }
                else
                {
                    GlobalSettings.ItemHost.logoBox.Image = ImageResources.shield;
                }

                // Web mode skips the ping because no direct connection is made.
                if (!useIniFile)
                {
                    //Vérification de la présence du serveur à l'adresse indiquée
                    byte[] data = Encoding.ASCII.GetBytes("Ping x");
                    // Ttl limits how many hops the ping may cross, so a server beyond the
                    // configured distance counts as unreachable.
                    PingOptions po = new PingOptions();
                    po.Ttl = ttl;
                    po.DontFragment = true;

                    Ping p = new Ping();
                    PingReply pr = null;
                    try
                    {
                        // Pings only the host part, with a 2000 ms timeout and the small "Ping x"
                        // payload.
                        pr = p.Send(Api.StrExtract("/" + serverAddress, "/", "/"), 2000, data, po);
                    }
                    catch (Exception exc)
                    {
                        // A ping exception is reported but still returns true; shieldType stays
                        // unchanged and no socket is opened.
                        if (!quiet)
                        {
                            ShowAlert("\r\nNetwork link no found:\r\n"+Api.StrExtract("/" + serverAddress, "/", "/")+"\r\n"+exc.Message + (exc.InnerException != null? "\r\n" + exc.InnerException.Message : ""));
                        }
                        p.Dispose();
                        return true;
                    }
                    // Any non-success status, such as a timeout, is treated like an unreachable
                    // host.
                    if (pr == null || pr.Status != IPStatus.Success)
                    {
                        if (!quiet)
                        {
                            ShowAlert("\r\nNetwork link no found:\r\n" + Api.StrExtract("/" + serverAddress, "/", "/")+"\r\n\n Ping:"+pr.Status.ToString());
                        }
                        p.Dispose();
                        return true;
                    }
                    p.Dispose();
                }

                // Server mode is set only after the ping passed or was skipped for web mode.
                shieldType = TypeShield.Server;

                // Any socket from an earlier call is shut down and dropped, ignoring errors, so
                // each call starts a fresh connection.
                if (socket != null)
                {

                    try 
                    {
                        socket.Shutdown(SocketShutdown.Both);
                        socket.Close();
                        socket = null;
                    }
                    catch { }
                }

                // srv is the host part and ipr the port part of serverAddress.
                string srv = Api.StrExtract("/" + serverAddress, "/", "/");

                string ia;

                string ipr = Api.StrExtract(serverAddress + "/", "/", "/");

                IPAddress    ip                      = null;

                if (!useIniFile)
                {
                    // A literal IP is used as given; only a host name goes through DNS.
                    if (!IPAddress.TryParse(srv, out ip))
                    {
                        IPHostEntry host = Dns.GetHostEntry(srv);
                        
                        if (host.AddressList.Length == 0)
                        {
                            if (!quiet)
                            {
                                ShowAlert("Pas d'adresse IP");
                            }
                            return true;
                        }
                        ip = host.AddressList[0];
                        if (ip.ToString() == "::1")
                        {
                            bool result = IPAddress.TryParse("127.0.0.1",out ip);
                        }

                        int lip = 0;
                        while (host.AddressList[lip].AddressFamily != AddressFamily.InterNetwork && host.AddressList.Length > lip + 1)
                        {
                            ip = host.AddressList[lip + 1];
                            lip++;
                        }
                    }

                    int port = 0;
                    // The port text must parse as an integer, otherwise the check ends with an
                    // alert.
                    if (!Int32.TryParse(ipr,out port))
                    {
                        if (!quiet)
                        {
                            ShowAlert("Pas d'adresse de port décodable: " + ipr + StringTable.Lookup(608007));
                        }
                        return true;
                    }
                    IPEndPoint remoteEp = new IPEndPoint(ip, port);

                    // An IPv4 TCP stream socket, matching the address family chosen above.
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    try
                    {
                        socket.Connect(remoteEp);
                    }
                    catch (Exception exc)
                    {
                        // Clearing the socket makes ReadLicenseResponse treat the server as
                        // unreachable.
                        socket = null;
                        if (!quiet)
                        {
                            ShowAlert("Erreur connexion / " + exc.Message);
                        }
                        return true;
                    }
                }

                ia = "";

                if (!useIniFile)
                {
                    try 
                    {
                        // The handshake sends "PROBE" and reads a single Receive of up to 1024
                        // bytes as the server's answer.
                        byte[] msg = Encoding.Default.GetBytes("PROBE");

                        int bytesSent = socket.Send(msg);

                        byte[] bytes = new byte[1024];

                        int bytesRec = socket.Receive(bytes);

                        ia = Encoding.Default.GetString(bytes, 0, bytesRec);

                    }
                    catch (Exception exc)
                    {
                        socket = null;
                        if (!quiet)
                        {
                            ShowAlert("Erreur de communication / " + exc.Message);
                        }
                        return true;
                    }
                }
                else
                {
                    // Hébergement sur internet
                    bool ol = Api.IsWeb;
                    // Api.IsWeb is forced on for this query only and the saved value is put back
                    // afterwards.
                    Api.IsWeb = true;

                    // The query text and parameter names come from StringTable; the last parameter
                    // is a SHA-1 over the address, the options and fixed strings, so the remote
                    // side can check the first two.
                    DataSet WebData = Api.Zselect(Globals.RepData, StringTable.Lookup(608219),
                                            new TorlevikSqlParam(StringTable.Lookup(608367), serverAddress),
                                            new TorlevikSqlParam(StringTable.Lookup(608378), Globals.TorlevikOptions),
                                            new TorlevikSqlParam(StringTable.Lookup(608389), Api.Xsha1(StringTable.Lookup(608400) + serverAddress + StringTable.Lookup(608435) + Globals.TorlevikOptions + StringTable.Lookup(608440)))
                                          );
                    Api.IsWeb = ol;
                    if (WebData == null)
                    {
                        if (!quiet)
                        {
                            ShowAlert("n°Web0: " + Api.LastError);
                        }
                        return true;
                    }
                    // The answer is the "result" column of the first row.
                    ia = WebData.Tables[0].Rows[0]["result"].ToString();
                    
                    // An "ERR:" prefix marks a remote error; the text shown starts at index 6.
                    if (ia.StartsWith("ERR:"))
                    {
                        if (!quiet)
                        {
                            ShowAlert("Erreur de communication / " + ia.Substring(6));
                        }
                        return true;
                    }
                }

                // "NO" is the server's answer when its SQL component is missing.
                if (ia == "NO")
                {
                    socket = null;
                    if (!quiet)
                    {
                        ShowAlert("TORLEVIK_SQL absent du SQL Server");
                    }
                    return true;
                }

                // The decoded text only tells whether the answer is valid base64; Decrypt below
                // receives the original string.
                string iar = Api.DecodeFrom64(ia);
                if (iar == "")
                {
                    socket = null;
                    if (!quiet)
                    {
                        ShowAlert("Encodage base64 incorrect");
                    }
                    return true;
                }

                // The key is set only around the decryption and cleared afterwards, so later
                // CryptorEngine calls do not inherit it.
                CryptorEngine.SecurityKey = "TORLEVIK_ISA_FLEXNET_SECURITY_KEY";
                ia = CryptorEngine.Decrypt(ia,false);
                CryptorEngine.SecurityKey = "";
                
                // The decrypted handshake must equal this fixed value; any other answer drops the
                // socket.
                if (ia != "AZERTY1947")
                {
                    socket = null;
                    if (!quiet)
                    {
                        if (GlobalSettings.PrimaryText == "Boost")
                        {
                            ShowAlert("Clef de décodage incorrecte sur le serveur de Boost");
                        }
                        else
                        {
                            ShowAlert("Clef de décodage incorrecte envoyée par le serveur:");
                        }
                    }
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true when the license in the response is accepted. Fields are cut from the
        /// response between StringTable delimiters, the timestamp is parsed, and validation follows
        /// one of three paths: Azure licence file, license server, or local license comparison.
        /// </summary>
        internal static bool ReadLicenseResponse(string response)
        {
            // pendingMessage is cleared so it can only hold a message from this call.
            deferMessages = response.Contains(StringTable.Lookup(609058));
            pendingMessage = "";
            string product = Api.StrExtract(response, StringTable.Lookup(609097), StringTable.Lookup(609120));
            string serial = Api.StrExtract(response, StringTable.Lookup(609145), StringTable.Lookup(609168));
            string path = Api.GetUNCPath(Api.StrExtract(response, StringTable.Lookup(609193), StringTable.Lookup(609210)));
            // A timestamp that does not match the expected format rejects the response.
            DateTime stamp = DateTime.Now;
            try
            {
                stamp = DateTime.ParseExact(Api.StrExtract(response, StringTable.Lookup(609229), StringTable.Lookup(609242)), StringTable.Lookup(609257), DateTimeFormatInfo.InvariantInfo);
            }
            catch
            {
                ShowAlert(StringTable.Lookup(609290));
                return false;
            }

            // On SQL Azure the licence file must validate for this timestamp, its user must equal
            // the SHA-1 of "server/database", and its serial must match the response.
            if (Globals.IsSqlAzure)
            {
                string licenceFile = StringTable.Lookup(201769) + LicenceChecker.BuildLicenceFileName(Globals.TorlevikNomUtil, Globals.TorlevikNomSite, Globals.TorlevikAppl.ToString());
                if (licenceFile == "")
                {
                    ShowAlert(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(19613), StringTable.Lookup(19646), StringTable.Lookup(19693)) + StringTable.Lookup(18317) + licenceFile + StringTable.Lookup(19734));
                    return false;
                }
                if (!LicenceChecker.ValidateLicence(Api.FileToStr(licenceFile), StringTable.Lookup(201599), stamp))
                {
                    ShowAlert(StringTable.Lookup(609359) + LicenceChecker.CurrentStep + StringTable.Lookup(609426));
                    return false;
                }
                if (LicenceChecker.LicenceUser != Api.Xsha1(Globals.SqlServer + "/" + Globals.DatabaseName))
                {
                    ShowAlert(StringTable.Lookup(609359) + LicenceChecker.CurrentStep + StringTable.Lookup(609439));
                    return false;
                }
                if (LicenceChecker.LicenceSerial != serial)
                {
                    ShowAlert(StringTable.Lookup(609359) + LicenceChecker.CurrentStep + StringTable.Lookup(609452));
                    return false;
                }
                return true;
            }

            // The server path also runs in Key mode when the response asks for deferred messages.
            if (shieldType == TypeShield.Server || deferMessages)
            {
                // Reconnects when the socket is missing; CheckConnection runs with alerts shown,
                // and a still-null socket rejects the response.
                if (socket == null && !useIniFile)
                {
                    CheckConnection(false);
                    if (socket == null)
                    {
                        ShowAlert(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(609495), StringTable.Lookup(609635), StringTable.Lookup(16539)));
                        return false;
                    }
                }

                // The request signature is a SHA-1 over path, product and serial with fixed
                // separators.
                string signature = Api.Xsha1(path + StringTable.Lookup(609793) + product + StringTable.Lookup(609800) + serial);
                string request = StringTable.Lookup(609807);
                request = request + StringTable.Lookup(609145) + serial + StringTable.Lookup(609818) + product + StringTable.Lookup(609865) + path + StringTable.Lookup(609906) + stamp.ToString(StringTable.Lookup(609257), DateTimeFormatInfo.InvariantInfo) + StringTable.Lookup(609937) + signature + StringTable.Lookup(193254);
                if (useIniFile)
                {
                    // In web mode the request also carries two values from an INI file built from
                    // ServerAddress, plus the SQL server name.
                    IniFile ini = new IniFile(GlobalSettings.ServerAddress + StringTable.Lookup(90777));
                    request = request + StringTable.Lookup(609962) + ini.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(19404)).Trim() + StringTable.Lookup(609977) + ini.IniReadValue(StringTable.Lookup(18237), StringTable.Lookup(97082)).Trim() + StringTable.Lookup(610024) + Globals.SqlServer + StringTable.Lookup(610079);
                }
                if (deferMessages)
                {
                    request += StringTable.Lookup(609058);
                }

                // The request is encrypted with a key set only for this call and cleared
                // afterwards.
                CryptorEngine.SecurityKey = StringTable.Lookup(610104);
                request = CryptorEngine.Encrypt(request, false);
                CryptorEngine.SecurityKey = "";

                string reply = "";
                if (!useIniFile)
                {
                    // At most two attempts: a failure on the first quietly reopens the socket
                    // through CheckConnection(true) and retries; a failure on the second alerts
                    // and returns false.
                    for (int attempt = 1; attempt <= 2; attempt++)
                    {
                        bool failed = false;
                        try
                        {
                            byte[] msg = Encoding.Default.GetBytes(request + StringTable.Lookup(610153));
                            int bytesSent = socket.Send(msg);
                            byte[] bytes = new byte[1024];
                            int bytesRec = socket.Receive(bytes);
                            reply = Encoding.Default.GetString(bytes, 0, bytesRec);
                        }
                        catch (Exception exc)
                        {
                            if (attempt == 1)
                            {
                                CheckConnection(true);
                            }
                            else
                            {
                                ShowAlert(StringTable.Lookup(610164) + exc.Message);
                                return false;
                            }
                            failed = true;
                        }
                        if (!failed)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Web-mode counterpart of the socket exchange; it sends the encrypted request
                    // and includes it in the SHA-1 parameter.
                    bool ol = Api.IsWeb;
                    Api.IsWeb = true;
                    DataSet WebData = Api.Zselect(Globals.RepData, StringTable.Lookup(610243),
                                            new TorlevikSqlParam(StringTable.Lookup(608367), serverAddress),
                                            new TorlevikSqlParam(StringTable.Lookup(608378), Globals.TorlevikOptions),
                                            new TorlevikSqlParam(StringTable.Lookup(610389), request),
                                            new TorlevikSqlParam(StringTable.Lookup(608389), Api.Xsha1(StringTable.Lookup(610400) + serverAddress + StringTable.Lookup(608435) + Globals.TorlevikOptions + StringTable.Lookup(608440) + request))
                                          );
                    Api.IsWeb = ol;
                    if (WebData == null)
                    {
                        ShowAlert(StringTable.Lookup(610427) + Api.LastError);
                        return false;
                    }
                    reply = WebData.Tables[0].Rows[0]["result"].ToString();
                    if (reply.StartsWith("ERR:"))
                    {
                        ShowAlert(StringTable.Lookup(610512) + reply.Substring(6));
                        return false;
                    }
                }

                // As in the handshake, only the emptiness of the decoded text is checked;
                // decryption uses the raw reply.
                string decoded = Api.DecodeFrom64(reply);
                if (decoded == "")
                {
                    ShowAlert(StringTable.Lookup(610591));
                    return false;
                }

                CryptorEngine.SecurityKey = StringTable.Lookup(610676);
                reply = CryptorEngine.Decrypt(reply, false);
                CryptorEngine.SecurityKey = "";

                // status and validUntil must reproduce the signature sent with them, otherwise the
                // reply is rejected.
                string status = Api.StrExtract(reply, StringTable.Lookup(610725), StringTable.Lookup(610736));
                string validUntil = Api.StrExtract(reply, StringTable.Lookup(610749), StringTable.Lookup(610772));
                signature = Api.StrExtract(reply, StringTable.Lookup(193243), StringTable.Lookup(193254));
                if (Api.Xsha1(StringTable.Lookup(610797) + status + StringTable.Lookup(610812) + validUntil + StringTable.Lookup(610847)) != signature)
                {
                    ShowAlert(StringTable.Lookup(610876));
                    return false;
                }
                if (status.Length < 2)
                {
                    ShowAlert(StringTable.Lookup(610967));
                    return false;
                }

                // validUntil must parse in the expected format or the reply is rejected.
                DateTime expiry = DateTime.Now;
                try
                {
                    expiry = DateTime.ParseExact(validUntil, StringTable.Lookup(611034), DateTimeFormatInfo.InvariantInfo);
                }
                catch
                {
                    ShowAlert(StringTable.Lookup(611073));
                    return false;
                }

                // With deferral on, a warning status is localized and passed to ShowAlert, which
                // stores it in pendingMessage because the flag is still set, and the license is
                // accepted.
                if (deferMessages)
                {
                    if (status.StartsWith(StringTable.Lookup(611144)))
                    {
                        status = status.Replace(StringTable.Lookup(611144), Api.Iif_langue(Globals.Langue, IifLangueEnum.Attention) + "\r\n");
                        ShowAlert(status);
                        return true;
                    }
                }
                // With deferral on, the accepting status or a refusal prefix both reject with a
                // single message.
                if (deferMessages)
                {
                    if (status == StringTable.Lookup(84376) || status.StartsWith(StringTable.Lookup(611181)))
                    {
                        ShowAlert(StringTable.Lookup(611268));
                        return false;
                    }
                }
                // Any status other than the accepting value is refused; the first three characters
                // are dropped from the text shown.
                if (status != StringTable.Lookup(84376))
                {
                    ShowAlert(StringTable.Lookup(611351) + status.Substring(3, status.Length - 3));
                    return false;
                }
                // The server must return exactly the request time plus ten hours. Example: stamp
                // 08:00 requires validUntil 18:00 the same day; any other value rejects.
                if (expiry != stamp.AddHours(10d))
                {
                    ShowAlert(StringTable.Lookup(611398));
                    return false;
                }
            }
            else
            {
                // Key mode rereads the license: a non-empty Link stops with that text as a dialog,
                // a changed Title is refused, and a response stamped after the license's Published
                // date is refused.
                ArticleInfo localInfo = LicenseReader.ReadLicense(GlobalSettings.Region);
                if (localInfo.Link != "")
                {
                    Dialogs.Stop(localInfo.Link);
                    return false;
                }
                if (localInfo.Title != licenseInfo.Title)
                {
                    ShowAlert(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(611560), StringTable.Lookup(611667), StringTable.Lookup(14878)));
                    return false;
                }
                if (stamp > localInfo.Published)
                {
                    ShowAlert(string.Format(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(611788), StringTable.Lookup(611940), StringTable.Lookup(15117)), stamp, localInfo.Published));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// In Server mode with the application initialized and a non-zero KeyStatus, the status is
        /// reported as deferred and nothing else happens. Otherwise a note is queued through
        /// ActivationTimer when the export button is hidden and a key is present.
        /// </summary>
        internal static void OnStatusClick(object sender, EventArgs e)
        {
            if (shieldType == TypeShield.Server )
            {
                if (GlobalSettings.ItemHost.AppInfo != null)
                {
                    if (GlobalSettings.IsInitialized && GlobalSettings.ItemHost.AppInfo.KeyStatus != 0)
                    {
                        ReportLicenseStatus(DateTime.MinValue, true);
                        return;
                    }
                }
            }

            if (shieldType == TypeShield.Server )
            {
                if (!GlobalSettings.ItemHost.ExportButton.Visible && GlobalSettings.ItemHost.AppInfo != null && GlobalSettings.ItemHost.AppInfo.KeyStatus != 0 && GlobalSettings.ItemHost.AppInfo.KeyPresent)
                {
                    string msg = StringTable.Lookup(612104);
                    GlobalSettings.ItemHost.ActivationTimer.Tag      = "Torlevik" + msg;
                    GlobalSettings.ItemHost.ActivationTimer.Enabled  = true;
                }
            }
        }

        /// <summary>
        /// DateTime.MinValue stands for the current time. The status is formatted like a response
        /// with the same delimiters and passed to ProcessTorlevikMessage behind a "&lt;?" prefix.
        /// </summary>
        internal static void ReportLicenseStatus(DateTime stamp, bool deferred)
        {
            if (stamp == DateTime.MinValue)
            {
                stamp = DateTime.Now;
            }
            string st = StringTable.Lookup(609097) + Globals.TorlevikOptions + StringTable.Lookup(612223) + Globals.TorlevikLegacyVersion + StringTable.Lookup(612270) + GlobalSettings.ServerAddress + StringTable.Lookup(612311) + (deferred ? StringTable.Lookup(76100) : StringTable.Lookup(50523)) + StringTable.Lookup(612382) + stamp.ToString(StringTable.Lookup(609257), DateTimeFormatInfo.InvariantInfo) + StringTable.Lookup(609242);

            GlobalSettings.ItemHost.ProcessTorlevikMessage("<?" + st);
        }

        /// <summary>
        /// When deferral is on, the flag is cleared and the message stored, so only the first
        /// message is held back and later ones are shown normally.
        /// </summary>
        internal static void ShowAlert(string oMessage)
        {

            if (deferMessages)
            {
                deferMessages = false;
                pendingMessage = oMessage;
                return;
            }

            NotifyAlertInfo AlertInfo;
            // The alert uses the caption "Erreur" and 0 as its third argument.
            AlertInfo = new Torlevik.Notify.NotifyAlertInfo("Erreur", oMessage, 0);
            AlertInfo.Show();
       }

        #endregion
    }
}
