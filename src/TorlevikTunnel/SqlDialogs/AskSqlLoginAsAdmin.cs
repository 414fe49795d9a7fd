using System;
using System.Data.SqlClient;
using System.Drawing;
using System.Windows.Forms;
using TorlevikUi;

namespace TorlevikTunnel.SqlDialogs
{
    /// <summary>
    /// Asks for an SQL Server administrator login (server, login, password) and opens the connection with it; on OK,
    /// Connection is open and SqlServer names the server. A failed login is told and the dialog stays open.
    /// </summary>
    public class AskSqlLoginAsAdmin : TorlevikUi._BaseClasses.BaseForm2007
    {
        readonly TextBox serverBox = new TextBox();
        readonly TextBox loginBox = new TextBox();
        readonly TextBox passwordBox = new TextBox();

        public SqlConnection Connection;

        public AskSqlLoginAsAdmin() : this(Globals.SqlServer != "" ? Globals.SqlServer : ServerBesideProgram())
        {
        }

        /// <summary>The server of the connection settings beside the program (the file the settings form and the central database's creation write), else "".</summary>
        static string ServerBesideProgram()
        {
            string errors;
            return TorlevikApi.TorlevikSqlConnection.GetDynamicSqlServer(TorlevikApi.TorlevikSqlConnection.DynamicSqlServerContext.SA, Application.StartupPath, out errors) ?? "";
        }

        public AskSqlLoginAsAdmin(string server)
        {
            Text = _Divers.Iif_langue(Globals.Langue, "SQL Server administrator", "SQL Server-beheerder", "Administrateur SQL Server");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(360, 150);
            serverBox.Text = server ?? "";
            loginBox.Text = "sa";
            passwordBox.UseSystemPasswordChar = true;
            AddRow(0, _Divers.Iif_langue(Globals.Langue, "Server", "Server", "Serveur"), serverBox);
            AddRow(1, _Divers.Iif_langue(Globals.Langue, "Login", "Gebruiker", "Utilisateur"), loginBox);
            AddRow(2, _Divers.Iif_langue(Globals.Langue, "Password", "Wachtwoord", "Mot de passe"), passwordBox);
            Button ok = new Button { Text = "OK", Bounds = new Rectangle(190, 112, 75, 28) };
            Button cancel = new Button { Text = _Divers.Iif_langue(Globals.Langue, "Cancel", "Annuleren", "Annuler"), DialogResult = DialogResult.Cancel, Bounds = new Rectangle(275, 112, 75, 28) };
            ok.Click += delegate { Login(); };
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string SqlServer
        {
            get { return serverBox.Text.Trim(); }
        }

        void AddRow(int row, string caption, TextBox box)
        {
            Controls.Add(new Label { Text = caption, Bounds = new Rectangle(10, 14 + row * 32, 110, 20) });
            box.Bounds = new Rectangle(125, 10 + row * 32, 225, 22);
            Controls.Add(box);
        }

        void Login()
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder
            {
                DataSource = SqlServer,
                UserID = loginBox.Text.Trim(),
                Password = passwordBox.Text,
                InitialCatalog = "master"
            };
            SqlConnection connection = new SqlConnection(builder.ConnectionString);
            try
            {
                connection.Open();
            }
            catch (Exception e)
            {
                connection.Dispose();
                Dialogs.Stop(e.Message);
                return;
            }
            Connection = connection;
            DialogResult = DialogResult.OK;
        }
    }
}
