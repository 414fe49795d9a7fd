// Stand-in for DotRas, the .NET wrapper of Windows Remote Access Service (dial-up networking), which exists only on
// Windows: there is no RAS here, so dialling always fails with a RasDialException, as DialUpLoginForm handles.
using System;
using System.IO;
using System.Net;

namespace DotRas
{
    public enum RasPhoneBookType { User, AllUsers }

    public class RasHandle
    {
    }

    public class RasDialException : Exception
    {
        public RasDialException(string message) : base(message)
        {
        }
    }

    public static class RasPhoneBook
    {
        public static string GetPhoneBookPath(RasPhoneBookType type)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "rasphone.pbk");
        }
    }

    public class RasDialer
    {
        public string EntryName;
        public string PhoneBookPath;
        public NetworkCredential Credentials;

        public RasHandle Dial()
        {
            throw new RasDialException("Remote Access Service is not available: " + EntryName);
        }
    }
}
