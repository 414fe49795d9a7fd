using System;
using System.Data.OleDb;

namespace TorlevikApi
{
    /// <summary>An open connection to a folder of Visual FoxPro DBF tables (VFP OLE DB provider).</summary>
    public class TorlevikDbfConnection : IDisposable
    {
        /// <summary>The open connection, or null when it could not open (see LastError).</summary>
        public OleDbConnection Connection;
        public string LastError = "";

        public TorlevikDbfConnection(string folder)
        {
            OleDbConnection connection = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + folder + ";Collating Sequence=machine;");
            try
            {
                connection.Open();
                Connection = connection;
            }
            catch (Exception ex)
            {
                connection.Dispose();
                LastError = ex.Message;
            }
        }

        public void Dispose()
        {
            if (Connection != null)
                Connection.Dispose();
            Connection = null;
        }
    }
}
