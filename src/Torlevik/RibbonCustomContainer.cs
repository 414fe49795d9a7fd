/*
 * Hosts user-defined ribbon tabs: each tab is a user control whose assembly and type name are read
 * from the current user's stored preference XML. RibbonCustomAdd loads each listed type by
 * reflection and gives it the session's language, user, data path and database type. It then
 * places the control in a new ribbon tab, raises its created event and records the tab in
 * GlobalSettings.RibbonTabs. RibbonCustomRemove uses that shared list to raise each control's
 * destroy event and tear the tabs down. PassMessage and PassRoamingPort push host notifications to
 * a control as events, and DoCmd sends commands back to the host.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikUi;
using App.Menus;

namespace Torlevik
{
    public class RibbonCustomContainer : UserControl
    {
        [Description("Event fired when Torlevik has fully created this control"),
        Browsable(true),
        Category("Torlevik")]
        public event RibbonCustomCreatedHandler RibbonCustomCreated;

        internal virtual void OnRibbonCustomCreated(RibbonCustomCreatedArgs e)
        {
            // The null check keeps a raise with no subscribers from throwing; the same pattern is
            // used by every raiser below.
            if (RibbonCustomCreated != null)
                RibbonCustomCreated(this, e);
        }

        [Description("Event fired when Torlevik destroy this control"),
        Browsable(true),
        Category("Torlevik")]
        public event RibbonCustomDestroyHandler RibbonCustomDestroy;

        internal virtual void OnRibbonCustomDestroy(RibbonCustomDestroyArgs e)
        {
            if (RibbonCustomDestroy != null)
                RibbonCustomDestroy(this, e);
        }

        [Description("Event fired when TorlevikEngine sends a string message to this control"),
        Browsable(true),
        Category("Torlevik")]
        public event RibbonCustomMessageHandler RibbonCustomMessage;

        /// <summary>
        /// Raised only through PassMessage; derived controls may override it to intercept messages
        /// before subscribers see them.
        /// </summary>
        protected virtual void OnRibbonCustomMessage(RibbonCustomMessageArgs e)
        {
            if (RibbonCustomMessage != null)
                RibbonCustomMessage(this, e);
        }

        [Description("Event fired when the roaming server is started"),
        Browsable(true),
        Category("Torlevik")]
        public event RibbonCustomRoamingStartedHandler RibbonCustomRoamingStarted;

        protected virtual void OnRibbonCustomRoamingStarted(RibbonCustomRoamingStartedArgs e)
        {
            if (RibbonCustomRoamingStarted != null)
                RibbonCustomRoamingStarted(this, e);
        }

        public RibbonCustomContainer()
        {
            // A transparent background lets the ribbon panel show through the hosted control.
            this.BackColor = System.Drawing.Color.Transparent;
        }

        string panelText = "NewPanel";
        [DefaultValue("NewPanel"),
        Description("Gets or sets the text of the tab in the Torlevik ribbon."),
        Browsable(true),
        Category("Torlevik")]
        public string PanelText
        {
            get { return panelText; }
            set { panelText = value; }
        }

        /// <summary>
        /// Defaults such as "FR" apply only until RibbonCustomAdd overwrites these internal fields;
        /// the public properties stay read-only, so only this assembly sets them.
        /// </summary>
        internal string langue = "FR";
        [Description("Gets the current Torlevik user language."),
        Browsable(true),
        Category("Torlevik")]
        public string Language
        {
            get { return langue; }
        }

        internal string iduser = "";
        [Description("Gets the current Torlevik user ID."),
        Browsable(true),
        Category("Torlevik")]
        public string IdUser
        {
            get { return iduser; }
        }

        internal string repdata = "c:\\torlevik\\data\\";
        [Description("Gets the current Torlevik data directory."),
        Browsable(true),
        Category("Torlevik")]
        public string RepData
        {
            get { return repdata; }
        }

        internal TypeDbEnum typeDb = TypeDbEnum.SQL;
        [Description("Gets the current Torlevik databse type."),
        Browsable(true),
        Category("Torlevik")]
        public TypeDbEnum TypeDb
        {
            get { return typeDb; }
        }

        internal void PassMessage(string msg)
        {
            OnRibbonCustomMessage(new RibbonCustomMessageArgs(msg));
        }

        internal void PassRoamingPort(int port)
        {
            OnRibbonCustomRoamingStarted(new RibbonCustomRoamingStartedArgs(port));
        }

        public void DoCmd(string Cmd)
        {
            // The command is forwarded only when the tools tab is hidden, host app info exists,
            // the current kind is Torlevik and its frame is hidden; in every other case it is
            // silently dropped.
            if (!GlobalSettings.ItemHost.ToolsTab.Visible)
            {
                if (GlobalSettings.ItemHost.AppInfo != null)
                {
                    if (GlobalSettings.ItemHost.AppInfo.CurrentKind == ExternalAppHost.ZallarelApplEnum.Torlevik)
                    {
                        if (GlobalSettings.ItemHost.AppInfo.IsFrameHidden)
                        {
                            // The command is wrapped with a fixed prefix and suffix before
                            // routing.
                            String oCmd = "TOOLSTORLEVIKCMD|" + Cmd + "!_!_!";
                            if (GlobalSettings.ItemHost.MainRibbon.Expanded)
                            {
                                GlobalSettings.ItemHost.AppInfo.RouteMessage(oCmd);
                            }
                            else
                            {
                                // With the ribbon collapsed the message is not routed now; it is
                                // stored with a "msg:" prefix on the activation timer's Tag and
                                // the timer is started.
                                GlobalSettings.ItemHost.ActivationTimer.Tag = ("msg:" + oCmd);
                                GlobalSettings.ItemHost.ActivationTimer.Enabled = true;
                            }
                        }
                    }
                }
            }
        }

        internal static void RibbonCustomAdd()
        {
            // Clearing existing custom tabs first means a repeated call rebuilds the set instead
            // of adding duplicates.
            RibbonCustomRemove();

            DataSet ds = null;
            TorlevikSqlConnection connSQL = null;
            TorlevikDbfConnection connDBF = null;
            if (GlobalSettings.DatabaseType == Torlevik.TypeDbEnum.SQL)
            {
                connSQL = new TorlevikApi.TorlevikSqlConnection(GlobalSettings.ServerAddress); 
                // A failed connection leaves Connection null and the error text in LastError; the
                // method stops after the removal above, so no custom tabs remain.
                if (connSQL.Connection == null)
                {
                    Dialogs.Stop(connSQL.LastError);
                    return;
                }
                ds = Api.Zselect(connSQL,
                    "SELECT PREFERENC FROM UTILISA WHERE IDUTILIS = @iduser", 
                    new TorlevikSqlParam("@iduser", GlobalSettings.UserId, SqlDbType.Char));
                connSQL.Connection.Close();
            }
            else
            {
                connDBF = new TorlevikApi.TorlevikDbfConnection(GlobalSettings.ServerAddress);
                if (connDBF.Connection == null)
                {
                    Dialogs.Stop(connDBF.LastError);
                    return;
                }
                // The DBF query keeps the ?PREFIX? placeholder and binds the user ID positionally
                // as a 10-character Char parameter.
                ds = Api.Zselect(connDBF,
                    "SELECT PREFERENC FROM ?PREFIX?UTILISA WHERE IDUTILIS = @iduser",
                    new TorlevikDbParam(GlobalSettings.UserId, OleDbType.Char,10));
                connDBF.Connection.Close();
                connDBF.Connection.Dispose();
                connDBF = null;
            }
            // A null result, no row for the user or an empty PREFERENC value all mean no custom
            // tabs for this user.
            if (ds == null) return;
            if (ds.Tables[0].Rows.Count == 0) return;
            string formuldata = ds.Tables[0].Rows[0]["PREFERENC"].ToString().Trim();
            if (formuldata == "") return;

            StringReader sr = new StringReader(formuldata);
            DataSet dstbf = new DataSet();
            try
            {
                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                // DTD processing is prohibited and no resolver is set, so the stored XML cannot
                // pull in external entities.
                xmlSettings.DtdProcessing = DtdProcessing.Prohibit;
                xmlSettings.XmlResolver = null;
                dstbf.ReadXml(XmlReader.Create(sr, xmlSettings));
            }
            catch
            {
            }
            // Invalid XML is swallowed by the empty catch and leaves the DataSet without tables,
            // which ends the method here.
            if (dstbf.Tables.Count == 0) return;

            // Rows are visited from last to first; each row must supply ASSEMBLY (a path resolved
            // by Localizer.GetFullPath) and NAMESPACE (a full type name), and each tab gets a
            // unique name from its row index, e.g. row 2 gives "theRibbonCustomChild2".
            for (int jj = dstbf.Tables[0].Rows.Count - 1; jj >= 0; jj--)
            {
                DataRow rbonitem = dstbf.Tables[0].Rows[jj];

                RibbonTabItem NewPanel = GlobalSettings.ItemHost.MainRibbon.CreateRibbonTab("NewPanel", "theRibbonCustomChild" + jj.ToString(), 4);
                string nomclasse = rbonitem["NAMESPACE"].ToString().Trim();
                Type tc = null;

                string sjar = Localizer.GetFullPath(rbonitem["ASSEMBLY"].ToString().Trim());
                // A missing file or class disposes the just-created tab and returns, so rows not
                // yet visited are skipped while tabs already added stay in RibbonTabs.
                if (!System.IO.File.Exists(sjar))
                {
                    Dialogs.Stop("The file " + sjar + " doesn't exist.");
                    NewPanel.Dispose();
                    return;
                }

                Assembly assembly = Assembly.LoadFrom(sjar);
                // The loop does not stop at the first match, so if several types share the full
                // name the last one enumerated is used.
                foreach (Type type in Ribbons.RibbonCustomParam.GetLoadableTypes(assembly))
                {
                    if (type.FullName == nomclasse)
                        tc = type;
                }
                if (tc == null)
                {
                    Dialogs.Stop("The class " + nomclasse + " is not found.");
                    NewPanel.Dispose();
                    return;
                }

                object o = null;
                try
                {
                    // CreateInstance needs a public parameterless constructor; an exception thrown
                    // inside that constructor arrives wrapped in TargetInvocationException, so its
                    // inner message is shown instead.
                    o = Activator.CreateInstance(tc);
                }
                catch (TargetInvocationException targetInvocationerrorkey)
                {
                    Dialogs.Stop(nomclasse + " error : " + targetInvocationerrorkey.InnerException.Message);
                    NewPanel.Dispose();
                    break;
                }
                catch (Exception ex)
                {
                    Dialogs.Stop(nomclasse + " error : " + ex.Message);
                    NewPanel.Dispose();
                    break;
                }

                RibbonCustomContainer newcontainer = null;
                try
                {
                    // A type that does not derive from RibbonCustomContainer fails this cast with
                    // InvalidCastException, reported the same way; break likewise ends processing
                    // of the remaining rows.
                    newcontainer = (RibbonCustomContainer)o;
                }
                catch (Exception ex)
                {
                    Dialogs.Stop(nomclasse + " error : " + ex.Message);
                    NewPanel.Dispose();
                    break;
                }

                // These settings are copied before the created event is raised, so handlers
                // already see the session's language, user, data path and database type.
                newcontainer.langue = GlobalSettings.PrimaryText;
                newcontainer.iduser = GlobalSettings.UserId;
                newcontainer.repdata = GlobalSettings.ServerAddress;
                newcontainer.typeDb = GlobalSettings.DatabaseType;

                NewPanel.Tag = newcontainer;
                // PanelText is read after construction, so a constructor that sets it controls the
                // tab caption; otherwise the caption is "NewPanel".
                NewPanel.Text = newcontainer.PanelText;
                NewPanel.Panel.Controls.Add(newcontainer);

                newcontainer.OnRibbonCustomCreated(new RibbonCustomCreatedArgs());

                GlobalSettings.ItemHost.MainRibbon.RecalcLayout();

                // Only tabs that reach this point are recorded, and RibbonCustomRemove relies on
                // this list and on each tab's Tag holding its container.
                GlobalSettings.RibbonTabs.Add(NewPanel);
            }
        }

        internal static void RibbonCustomRemove()
        {
            foreach (RibbonTabItem rbitem in GlobalSettings.RibbonTabs)
            {
                RibbonCustomContainer container = (RibbonCustomContainer)rbitem.Tag;
                // The destroy event is raised before the tab is removed and disposed, while the
                // control is still alive.
                container.OnRibbonCustomDestroy(new RibbonCustomDestroyArgs());
                GlobalSettings.ItemHost.MainRibbon.Items.Remove(rbitem);
                // The controls are copied to a separate list because disposing a control removes
                // it from Panel.Controls, which would change the collection being enumerated.
                foreach (Control ctn in new System.Collections.ArrayList(rbitem.Panel.Controls))
                    ctn.Dispose();
                rbitem.Panel.Dispose();
                rbitem.Dispose();
            }
            // Layout is recalculated and the list cleared only when tabs existed, so a call with
            // nothing registered leaves the ribbon untouched.
            if (GlobalSettings.RibbonTabs.Count > 0)
            {
                GlobalSettings.ItemHost.MainRibbon.RecalcLayout();
                GlobalSettings.RibbonTabs.Clear();
            }
        }
    }
}
