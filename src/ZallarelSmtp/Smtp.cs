using System;
using System.Net;
using System.Net.Mail;

namespace ZallarelSmtp
{
    /// <summary>Sends one mail through an SMTP server; Error holds the reason when SendMail fails.</summary>
    public class Smtp
    {
        public string MailServer = "";
        public int ServerPort = 25;
        public string Recipient = "";
        public string SenderEmail = "";
        public string SenderName = "";
        public string Subject = "";
        public string Message = "";
        public string Username = "";
        public string Password = "";
        public string Error = "";

        public bool SendMail()
        {
            try
            {
                using (SmtpClient client = new SmtpClient(MailServer, ServerPort))
                using (MailMessage mail = new MailMessage(new MailAddress(SenderEmail, SenderName), new MailAddress(Recipient)))
                {
                    mail.Subject = Subject;
                    mail.Body = Message;
                    if (Username != "")
                        client.Credentials = new NetworkCredential(Username, Password);
                    client.Send(mail);
                }
                return true;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
                return false;
            }
        }

        public static bool CheckEmail(string address)
        {
            try
            {
                return new MailAddress(address).Address == address;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
