using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Torlevik.eu.torlevik.webservice
{
    /// <summary>
    /// The client of the Torlevik licence web service, as wsdl.exe generates it. Its address is the application
    /// setting "Torlevik_eu_torlevik_webservice_ServiceTorlevik" (the program's .config file, appSettings); without it every call fails.
    /// </summary>
    [GeneratedCode("System.Web.Services", "4.0.30319.1")]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [WebServiceBinding(Name = "ServiceTorlevikSoap", Namespace = "http://tempuri.org/")]
    public class ServiceTorlevik : SoapHttpClientProtocol
    {
        public ServiceTorlevik()
        {
            string urlSetting = ConfigurationManager.AppSettings["Torlevik_eu_torlevik_webservice_ServiceTorlevik"];
            if (urlSetting != null)
            {
                Url = urlSetting;
            }
        }

        [SoapDocumentMethod("http://tempuri.org/TestLicence", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string TestLicence(string NomUtil, string NomSite, string Appl, string Checksum)
        {
            object[] results = Invoke("TestLicence", new object[] { NomUtil, NomSite, Appl, Checksum });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/GetCertif", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetCertif(string Request)
        {
            object[] results = Invoke("GetCertif", new object[] { Request });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/UpdateUnikey", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string UpdateUnikey(string Data)
        {
            object[] results = Invoke("UpdateUnikey", new object[] { Data });
            return (string)results[0];
        }

        [SoapDocumentMethod("http://tempuri.org/LogTriggers", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string LogTriggers(string VersionKey, string Data, string Checksum)
        {
            object[] results = Invoke("LogTriggers", new object[] { VersionKey, Data, Checksum });
            return (string)results[0];
        }
    }
}

namespace App.Menus
{
    // The completion arguments of the service's asynchronous calls, which the delegates of ServiceTorlevikDelegates.cs and
    // Surrogate.cs name from App.Menus (only as types: no call of the proxy completes asynchronously).

    public class TestLicenceCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal TestLicenceCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public class GetCertifCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal GetCertifCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public class UpdateUnikeyCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal UpdateUnikeyCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public class LogUpdateCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal LogUpdateCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }

    public class LogBugCompletedEventArgs : AsyncCompletedEventArgs
    {
        internal LogBugCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { }
    }
}
