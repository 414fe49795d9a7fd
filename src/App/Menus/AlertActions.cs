/*
 * Handles alert requests that arrive as ServerEndpoint objects whose Owner string holds a
 * fixed-width payload after a fixed-length prefix. Most handlers cut that payload into fields,
 * fill a StringTable template, and pass the result to
 * GlobalSettings.ItemHost.AppInfo.RouteMessage. Any temporary files the routed command leaves
 * behind then go through SqlSvrTempFileSave, which stores each file in SQL Server and deletes it.
 * Two handlers show an accept alert that keeps the request in its Tag, and their click and closing
 * handlers share that Tag so at most one of them replies to the sender.
 */
#pragma warning disable 628

using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.IO;
using System;
using System.Data.SqlClient;
using DevComponents.DotNetBar;
using System.Data;
using TorlevikApi;
using Torlevik;
using Torlevik.Notify;
using LogicNP;

namespace App.Menus
{
    internal static class AlertActions
    {
        /// <summary>
        /// Skips a 17-character prefix of Owner and then reads a one-character style and a
        /// ten-character text from the rest. For example, an Owner of 30 characters leaves a
        /// 13-character message: index 0 is the style, indexes 1 to 10 are the text, and the last
        /// two characters are ignored. Returns either an error lookup string or the temp file name.
        /// When that name is returned, its file has already been stored and removed if the routed
        /// command created it.
        /// </summary>
        internal static string QueueFileDelivery(ServerEndpoint request)
        {
            string message = request.Owner.Substring(17, request.Owner.Length - 17);

            // Eleven characters is the minimum for the one-character style plus the ten-character
            // text read below. Shorter payloads return a fixed lookup string, and nothing is
            // routed.
            if (message.Length < 11)
            {
                return StringTable.Lookup(602300);
            }

            string displayStyle = message.Substring(0, 1);
            string messageToDisplay = message.Substring(1, 10);
            string tempFName = StringTable.Lookup(602454) + Api.GetGuid() + StringTable.Lookup(602479);
            string newCommand = string.Format(
                StringTable.Lookup(602488),
                tempFName,
                displayStyle,
                messageToDisplay);

            // The routed command is expected to write tempFName. SqlSvrTempFileSave returns at
            // once if the file does not exist, so this order matters: the save must come after the
            // route.
            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);
            SqlSvrTempFileSave(tempFName);

            return tempFName;
        }

        /// <summary>
        /// Works the same way as QueueFileDelivery, but the prefix is 20 characters and the error
        /// and command templates differ. The one-character style and ten-character text come from
        /// the same positions in the payload.
        /// </summary>
        internal static string QueueTaggedDelivery(ServerEndpoint request)
        {
            string message = request.Owner.Substring(20, request.Owner.Length - 20);

            if (message.Length < 11)
            {
                return StringTable.Lookup(602678);
            }

            string displayStyle = message.Substring(0, 1);
            string messageToDisplay = message.Substring(1, 10);
            string tempFName = StringTable.Lookup(602454) + Api.GetGuid() + StringTable.Lookup(602479);
            string newCommand = string.Format(
                StringTable.Lookup(602838),
                tempFName,
                displayStyle,
                messageToDisplay);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);
            SqlSvrTempFileSave(tempFName);

            return tempFName;
        }

        /// <summary>
        /// Reads two trimmed fields at fixed offsets, so the payload after the 18-character prefix
        /// must be at least 26 characters long: 11 leading characters, then 5 characters, then 10
        /// characters. The alert shown holds the request in its Tag. That Tag is the only link
        /// btAccept_Click and Alert_Closing have back to the request.
        /// </summary>
        internal static void ShowAcceptAlert(ServerEndpoint request)
        {
            string message = request.Owner.Substring(18, request.Owner.Length - 18);

            string cursorFileName = message.Substring(11, 5).Trim();
            string contentFile = message.Substring(16, 10).Trim();
            string msgContent;

            // Only the translated template depends on the payload's leading text. Both branches
            // fill the template with the same two fields, joined by the same separator lookup.
            if (message.StartsWith(StringTable.Lookup(37113)))
            {
                msgContent = string.Format(
                    Localizer.Translate(
                        GlobalSettings.PrimaryText,
                        StringTable.Lookup(603040),
                        StringTable.Lookup(603117),
                        StringTable.Lookup(17333)),
                    cursorFileName + StringTable.Lookup(18317) + contentFile);
            }
            else
            {
                msgContent = string.Format(
                    Localizer.Translate(
                        GlobalSettings.PrimaryText,
                        StringTable.Lookup(603186),
                        StringTable.Lookup(603265),
                        StringTable.Lookup(17053)),
                    cursorFileName + StringTable.Lookup(18317) + contentFile);
            }

            // The alert is titled with request.Secret and request.Key joined by a separator. The
            // final argument is 0 here, while the info alerts below pass 30.
            var alert = new NotifyAlertAccept(
                request.Secret + StringTable.Lookup(201540) + request.Key,
                msgContent,
                0);
            // The Tag must be set before the handlers are attached and Show is called, because
            // both handlers cast it straight back to ServerEndpoint.
            alert.Tag = request;
            alert.AcceptButton.Click += new EventHandler(btAccept_Click);
            alert.FormClosing += new FormClosingEventHandler(Alert_Closing);
            alert.Show();
        }

        /// <summary>
        /// Recovers the alert from the button's Parent and the request from the alert's Tag. It
        /// then reparses the payload differently from ShowAcceptAlert: one character at index 0,
        /// then the 25 characters at indexes 1 to 25, so the payload must be at least 26
        /// characters.
        /// </summary>
        private static void btAccept_Click(object sender, EventArgs e)
        {
            ButtonX btAccept = (ButtonX)sender;
            NotifyAlertAccept alert = (NotifyAlertAccept)btAccept.Parent;
            ServerEndpoint request = (ServerEndpoint)alert.Tag;
            // Clearing Tag before Close makes Alert_Closing, which runs during Close, find null
            // and skip its own reply. Without this, accepting would send both replies.
            alert.Tag = null;
            alert.Close();

            string message = request.Owner.Substring(18, request.Owner.Length - 18);
            // Disposing is possible here because the request was copied into a local variable
            // before the alert was closed.
            alert.Dispose();
            string cursorFileName = message.Substring(0, 1);
            string contentFile = message.Substring(1, 25);
            string tempFname = StringTable.Lookup(602454) + Api.GetGuid() + StringTable.Lookup(602479);
            string newCommand = string.Format(
                StringTable.Lookup(603338),
                tempFname,
                cursorFileName,
                contentFile);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);
            SqlSvrTempFileSave(tempFname);

            // The reply joins tempFname and the one-character field between lookup strings. The
            // third SendReply argument is false, and its meaning is not visible here.
            string response = string.Concat(
                StringTable.Lookup(603532),
                tempFname,
                StringTable.Lookup(105064),
                cursorFileName,
                StringTable.Lookup(84284));
            ServerConnection.SendReply(request, response, false);
        }

        /// <summary>
        /// Runs on every close of the accept alert, including the Close inside btAccept_Click. A
        /// non-null Tag therefore means the alert was closed without Accept being clicked.
        /// </summary>
        private static void Alert_Closing(object sender, FormClosingEventArgs e)
        {
            var alert = (NotifyAlertAccept)sender;

            if (alert.Tag != null)
            {
                ServerEndpoint request = (ServerEndpoint)alert.Tag;
                alert.Tag = null;
                // Translates using request.Tag as the first argument, not
                // GlobalSettings.PrimaryText as the display templates do. The message then carries
                // the user identity and workstation name and is sent with SendToClient rather than
                // SendReply.
                string text = Localizer.Translate(
                    request.Tag,
                    StringTable.Lookup(603670),
                    StringTable.Lookup(603731),
                    StringTable.Lookup(17475));
                string newCommand = string.Concat(
                    StringTable.Lookup(603786),
                    GlobalSettings.UserIdent,
                    StringTable.Lookup(201540),
                    GlobalSettings.WorkstationName,
                    StringTable.Lookup(603821),
                    text,
                    StringTable.Lookup(603856));
                ServerConnection.SendToClient(request, newCommand);
            }
        }

        /// <summary>
        /// Moves one file into SQL Server: the parameter limited to 50 characters takes the file
        /// name from Api.JustFName, and the text parameter takes the file's contents. The call is a
        /// no-op when the file is missing, so callers can pass every name the routed command might
        /// have written.
        /// </summary>
        private static void SqlSvrTempFileSave(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return;
            }

            using (TorlevikSqlConnection connection = new TorlevikSqlConnection(GlobalSettings.ServerAddress))
            {
                using (SqlCommand command = new SqlCommand(StringTable.Lookup(603899), connection.Connection))
                {
                    command.Parameters.Add(StringTable.Lookup(163751), SqlDbType.Char, 50).Value = Api.JustFName(fileName);
                    command.Parameters.Add(StringTable.Lookup(604002), SqlDbType.Text).Value = Api.FileToStr(fileName);

                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch (SqlException ex)
                    {
                        Api.Zstoperror("", command, ex);
                    }

                    connection.Connection.Close();
                }
            }

            // Deletion failures are swallowed, so a locked or already-removed file never
            // interrupts the caller.
            try
            {
                File.Delete(fileName);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Accepts only payloads of exactly 41 or 26 characters after the 14-character prefix. In
        /// both forms the last character is compared with a lookup value to set flag. The
        /// 26-character form is cut to 25 characters before routing, while the 41-character form is
        /// routed whole, final character included.
        /// </summary>
        internal static string ShowInfoAlert(ServerEndpoint request)
        {
            string message = request.Owner.Substring(14, request.Owner.Length - 14);

            if (message.Length != 41)
            {
                if (message.Length != 26)
                {
                    return StringTable.Lookup(604013);
                }
            }

            // No extension is added to this name. Each output file checked and saved below is the
            // name plus a different suffix lookup.
            string tempFname = StringTable.Lookup(602454) + Api.GetGuid();
            bool flag = Api.Right(message, 1) == StringTable.Lookup(604161);

            if (message.Length == 26)
            {
                message = message.Substring(0, 25);
            }

            string newCommand = string.Format(
                StringTable.Lookup(604164),
                tempFname,
                message,
                Api.Iif(flag, StringTable.Lookup(604338), StringTable.Lookup(593535)));

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);

            // Must be computed before the saves below, because SqlSvrTempFileSave deletes the
            // files. Afterwards neither file can be tested. flag2 is true only when the first
            // suffix file is absent and the second is present.
            bool flag2 =
                !File.Exists(tempFname + StringTable.Lookup(604345)) &&
                File.Exists(tempFname + StringTable.Lookup(604358));

            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604345));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604358));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604371));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604384));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604397));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604410));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604423));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604438));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604453));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604468));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604483));

            // An alert appears only for the 41-character form when flag is false and flag2 is
            // true. It shows the trimmed 5-character field at index 25 and the trimmed
            // 10-character field at index 30, joined by the separator.
            if (flag2 &&
                !flag && message.Length == 41)
            {
                string message1 = string.Format(
                    Localizer.Translate(
                        GlobalSettings.PrimaryText,
                        StringTable.Lookup(603186),
                        StringTable.Lookup(603265),
                        StringTable.Lookup(17053)),
                    (message.Substring(25, 5).Trim() + (StringTable.Lookup(18317) + message.Substring(30, 10).Trim())));

                var alrt = new NotifyAlertInfo(
                    request.Secret + StringTable.Lookup(201540) + request.Key,
                    message1, 30);
                alrt.Show();
            }

            return tempFname;
        }

        /// <summary>
        /// Mirrors ShowInfoAlert with a 15-character prefix and its own templates. The routed
        /// command receives no third argument. The saved suffix set differs in its last two
        /// entries, and the alert text uses the template set that ShowAcceptAlert uses for its
        /// first branch.
        /// </summary>
        internal static string ShowShortInfoAlert(ServerEndpoint request)
        {
            string message = request.Owner.Substring(15, request.Owner.Length - 15);

            if (message.Length != 41 && message.Length != 26)
            {
                return StringTable.Lookup(604496);
            }

            string tempFname = StringTable.Lookup(602454) + Api.GetGuid();
            bool flag = Api.Right(message, 1) == StringTable.Lookup(604161);

            if (message.Length == 26)
            {
                message = message.Substring(0, 25);
            }

            string newCommand = string.Format(
                StringTable.Lookup(604646),
                tempFname,
                message);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);

            bool flag2 =
                !File.Exists(tempFname + StringTable.Lookup(604345)) &&
                File.Exists(tempFname + StringTable.Lookup(604358));

            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604345));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604358));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604371));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604384));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604397));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604410));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604423));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604438));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604453));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604468));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604816));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604829));

            if (flag2 &&
                !flag && message.Length == 41)
            {
                string message1 = string.Format(
                    Localizer.Translate(
                        GlobalSettings.PrimaryText,
                        StringTable.Lookup(603040),
                        StringTable.Lookup(603117),
                        StringTable.Lookup(17333)),
                    (message.Substring(25, 5).Trim() + (StringTable.Lookup(18317) + message.Substring(30, 10).Trim())));

                var alrt = new NotifyAlertInfo(
                    request.Secret + StringTable.Lookup(201540) + request.Key,
                    message1, 30);
                alrt.Show();
            }

            return tempFname;
        }

        /// <summary>
        /// Unlike the other handlers, this reads the routed command's output locally instead of
        /// storing it. Routing passes request.Tag as the third value. If no temp file appears, the
        /// method returns without an alert, and the request is never replied to.
        /// </summary>
        internal static void ShowFileAlert(ServerEndpoint request)
        {
            string message = request.Owner.Substring(21, request.Owner.Length - 21);
            string sqlFname = message.Substring(0, 25);
            string tempFname = StringTable.Lookup(602454) + Api.GetGuid() + StringTable.Lookup(602479);
            string newCommand = string.Format(
                StringTable.Lookup(604842),
                tempFname,
                sqlFname,
                request.Tag);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);

            if (!File.Exists(tempFname))
            {
                return;
            }

            string temp = Api.FileToStr(tempFname);
            string res;

            // Output that begins with a marker lookup is treated as XML: it is parsed into a
            // DataSet, and one column of the first row of the first table is shown. Any other
            // output is shown as raw text.
            if (temp.StartsWith(StringTable.Lookup(605056)))
            {
                res = Api.DataSetFromXmlString(temp).Tables[0].Rows[0][StringTable.Lookup(152796)].ToString();
            }
            else
            {
                res = temp;
            }

            string message1 = string.Format(
              Localizer.Translate(
                  GlobalSettings.PrimaryText,
                  StringTable.Lookup(605067),
                  StringTable.Lookup(605142),
                  StringTable.Lookup(17197)),
              res);
            // The temp file is removed here rather than through SqlSvrTempFileSave, so its
            // contents never reach the database.
            File.Delete(tempFname);

            var alert = new NotifyAlertAccept(
                request.Secret + StringTable.Lookup(201540) + request.Key,
                message1,
                0);
            alert.Tag = request;
            alert.AcceptButton.Click += new EventHandler(ua_Click);
            alert.FormClosing += new FormClosingEventHandler(ua_Closing);
            alert.Show();
        }

        /// <summary>
        /// Same ordering as btAccept_Click: the request is taken from Tag, Tag is cleared so
        /// ua_Closing stays silent, and the alert is closed and disposed. The same 25-character
        /// field at the start of the payload is then routed with a different template.
        /// </summary>
        private static void ua_Click(object sender, EventArgs e)
        {
            var ua = (ButtonX)sender;
            var alert = (NotifyAlertAccept)ua.Parent;
            ServerEndpoint request = (ServerEndpoint)alert.Tag;
            alert.Tag = null;
            alert.Close();
            string message = request.Owner.Substring(21, request.Owner.Length - 21);
            alert.Dispose();
            string sqlFname = message.Substring(0, 25);
            string tempFname = StringTable.Lookup(602454) + Api.GetGuid() + StringTable.Lookup(602479);
            string newCommand = string.Format(
                StringTable.Lookup(605207),
                tempFname,
                sqlFname,
                request.Tag);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);
            SqlSvrTempFileSave(tempFname);
            // Unlike btAccept_Click, the reply carries only the temp file name, with no extra
            // field.
            string response = StringTable.Lookup(605413) + tempFname + StringTable.Lookup(84284);
            ServerConnection.SendReply(request, response, false);
        }

        /// <summary>
        /// Same behaviour as Alert_Closing. A remaining Tag means Accept was not clicked, and the
        /// same client message is sent.
        /// </summary>
        private static void ua_Closing(object sender, FormClosingEventArgs e)
        {
            var ua = (NotifyAlertAccept)sender;

            if (ua.Tag != null)
            {
                ServerEndpoint request = (ServerEndpoint)ua.Tag;
                ua.Tag = null;
                string text = Localizer.Translate(
                    request.Tag,
                    StringTable.Lookup(603670),
                    StringTable.Lookup(603731),
                    StringTable.Lookup(17475));
                string newCommand = string.Concat(
                    StringTable.Lookup(603786),
                    GlobalSettings.UserIdent,
                    StringTable.Lookup(201540),
                    GlobalSettings.WorkstationName,
                    StringTable.Lookup(603821),
                    text,
                    StringTable.Lookup(603856));
                ServerConnection.SendToClient(request, newCommand);
            }
        }

        /// <summary>
        /// Accepts a payload of exactly 26 characters, or one of 42 or more characters, after the
        /// 17-character prefix. In the long form, the first 40 characters are routed, index 40 sets
        /// flag, and everything from index 41 onward is alert text. For example, a 50-character
        /// payload yields 9 characters of text.
        /// </summary>
        internal static string ShowReferenceAlert(ServerEndpoint request)
        {
            string message = request.Owner.Substring(17, request.Owner.Length - 17);

            if (message.Length < 42)
            {
                if (message.Length != 26)
                {
                    return StringTable.Lookup(605563);
                }
            }

            string tempFname = StringTable.Lookup(602454) + Api.GetGuid();
            bool flag;
            string message1;

            if (message.Length == 26)
            {
                flag = Api.Right(message, 1) == StringTable.Lookup(604161);
                message1 = message.Substring(0, 25);
            }
            else
            {
                flag = message.Substring(40, 1) == StringTable.Lookup(604161);
                message1 = message.Substring(0, 40);
            }

            string newCommand = string.Format(StringTable.Lookup(605717), tempFname, message1);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);

            // Evaluated before the saves for the same reason as in ShowInfoAlert: the saves delete
            // the files being tested.
            bool flag2 =
                !File.Exists(tempFname + StringTable.Lookup(604345)) &&
                File.Exists(tempFname + StringTable.Lookup(604358));

            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604345));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604358));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(604829));
            SqlSvrTempFileSave(tempFname + StringTable.Lookup(605895));

            // Only the long form can show an alert, since the short form has no text past index
            // 40.
            if (flag2 &&
                !flag && message.Length != 26)
            {
                string message2 = string.Format(
                    Localizer.Translate(
                        GlobalSettings.PrimaryText,
                        StringTable.Lookup(605067),
                        StringTable.Lookup(605142),
                        StringTable.Lookup(17197)),
                    message.Substring(41, message.Length - 41));
                var alrt = new NotifyAlertInfo(
                    request.Secret + StringTable.Lookup(201540) + request.Key,
                    message2, 30);
                alrt.Show();
            }

            return tempFname;
        }

        /// <summary>
        /// Routes the label, optionally preceded by a prefix lookup, and always returns the same
        /// fixed lookup string. The combined text is used as a format string with no arguments.
        /// Doubled braces in label therefore collapse to single ones, and a placeholder such as {0}
        /// makes string.Format throw.
        /// </summary>
        internal static string FormatLabel(string label, bool prefixed)
        {
            string newCommand = string.Format(
                Api.Iif(prefixed, StringTable.Lookup(605908), "") + StringTable.Lookup(605927) + label,
                new object[0]);

            GlobalSettings.ItemHost.AppInfo.RouteMessage(newCommand);
            return StringTable.Lookup(84376);
        }

        /// <summary>
        /// Unlike the other handlers, this one reads delimited fields anywhere in Owner instead of
        /// fixed offsets. Title, text and timeout are each taken between their own pair of lookup
        /// markers.
        /// </summary>
        internal static void ShowAlertFromTags(ServerEndpoint request)
        {
            string title = Api.StrExtract(request.Owner, StringTable.Lookup(605934), StringTable.Lookup(605949));
            string text = Api.StrExtract(request.Owner, StringTable.Lookup(605966), StringTable.Lookup(605985));
            string timeout = Api.StrExtract(request.Owner, StringTable.Lookup(606006), StringTable.Lookup(606015));
            // A missing or non-numeric timeout leaves seconds at 0, because int.TryParse also
            // writes 0 when it fails.
            int seconds = 0;

            if (timeout != "")
            {
                int.TryParse(timeout, out seconds);
            }

            var alert = new NotifyAlertInfo(title, text, seconds);
            alert.Show();
        }
    }
}
