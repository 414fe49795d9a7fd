/*
 * Menu actions that work on the repository database in Globals.RepData and on files under
 * Globals.MainDir, with every message picked by language through the Iif_langue helpers. The two
 * import handlers follow the same pipeline: read a flag row, refuse or confirm, load an XML
 * resource into a DataSet, stamp each row, bulk-copy it, run a closing command and force a restart
 * on success. ToggleDataExport either deletes an export file or writes it from a query run through
 * LoadRepDataSet on an ExclusiveBackgroundWorker. ShowReportDialog turns a three-button answer
 * into one of two queries and shows the rows in a modal RowTextForm.
 */
namespace App.Menus
{
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Windows.Forms;
    using DevComponents.AdvTree;
    using DevComponents.DotNetBar;
    using TorlevikApi;
    using TorlevikUi;
    using TorlevikUi._BaseClasses;
    using TorlevikUi.Wait;
    
    internal static partial class MenuActions
    {
        
        internal static void ImportTableData(object sender, System.EventArgs e)
        {
            // The second constructor argument is passed as true; a null Connection means opening
            // failed, so the handler stops quietly.
            using (TorlevikSqlConnection MSC = new TorlevikSqlConnection(Globals.RepData, true))
            {
                if (MSC.Connection == null)
                {
                    return;
                }
                string SQL = StringTable.Lookup(622163);
                DataSet ODs = Api.Zselect(MSC, SQL);
                if (ODs == null)
                {
                    return;
                }
                // Only the first row of the first table is read; when its flag column is true the
                // import is refused with a stop message, otherwise the user must confirm before
                // anything is written.
                if (Convert.ToBoolean(ODs.Tables[0].Rows[0][StringTable.Lookup(19311)]))
                {
                    Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(622413), StringTable.Lookup(622468), StringTable.Lookup(622515)));
                    return;
                }
                else
                {
                    if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(622566), StringTable.Lookup(622651), StringTable.Lookup(622752))))
                    {
                        return;
                    }
                }
                // One command object is reused, with its CommandText changed for each step; each
                // step returns early on failure, so later steps never run after an earlier one
                // fails.
                using (SqlCommand SC = new SqlCommand(@"", MSC.Connection))
                {
                    // Unlike ImportSecondaryTableData, this handler runs a preparatory command
                    // before the resource is loaded, so a failed resource load here happens after
                    // that command has already executed.
                    SC.CommandText = StringTable.Lookup(622863);
                    if (!Api.SqlExec(SC))
                    {
                        return;
                    }
                    DataSet ImpDs = Globals.MainResources.XmlToDataSet(StringTable.Lookup(623051));
                    if (ImpDs == null)
                    {
                        return;
                    }
                    // A string column is added to the loaded table, and the loop below writes the
                    // same fixed value into the column named by lookup 623081 on every row before
                    // the bulk copy.
                    ImpDs.Tables[0].Columns.Add(StringTable.Lookup(623072), typeof(string));
                    foreach (DataRow ImpDr in ImpDs.Tables[0].Rows)
                    {
                        ImpDr[StringTable.Lookup(623081)] = StringTable.Lookup(22582);
                    }
                    // The stamped table is bulk-copied to the destination named by lookup 623090
                    // over the open connection, with null passed as the fourth argument; a false
                    // result abandons the import before the closing command.
                    if (!Api.BulkDataTable(ImpDs.Tables[0], StringTable.Lookup(623090), MSC.Connection, null, StringTable.Lookup(623105)))
                    {
                        return;
                    }
                    // The closing command runs only after a successful bulk copy; if it succeeds
                    // the user is told and the application is force-restarted, and if it fails
                    // nothing is shown here.
                    SC.CommandText = StringTable.Lookup(623112);
                    if (Api.SqlExec(SC))
                    {
                        Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(57606), StringTable.Lookup(57669), StringTable.Lookup(57760)));
                        _Divers.ForceRestart();
                    }
                }
            }
        }
        
        internal static void ImportSecondaryTableData(object sender, System.EventArgs e)
        {
            using (TorlevikSqlConnection MSC = new TorlevikSqlConnection(Globals.RepData, true))
            {
                if (MSC.Connection == null)
                {
                    return;
                }
                string SQL = StringTable.Lookup(623302);
                DataSet ODs = Api.Zselect(MSC, SQL);
                if (ODs == null)
                {
                    return;
                }
                if (Convert.ToBoolean(ODs.Tables[0].Rows[0][StringTable.Lookup(19311)]))
                {
                    Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(622413), StringTable.Lookup(622468), StringTable.Lookup(622515)));
                    return;
                }
                else
                {
                    if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(623552), StringTable.Lookup(623631), StringTable.Lookup(623722))))
                    {
                        return;
                    }
                }
                // Same flow as ImportTableData, but with its own confirmation text, resource,
                // stamp value, destination and closing command, and with no preparatory command
                // before the load.
                using (SqlCommand SC = new SqlCommand(@"", MSC.Connection))
                {
                    DataSet ImpDs = Globals.MainResources.XmlToDataSet(StringTable.Lookup(623821));
                    if (ImpDs == null)
                    {
                        return;
                    }
                    // The returned column reference is kept in a local that is not read
                    // afterwards; the rows are stamped through the indexer below.
                    DataColumn OivalaColumn = ImpDs.Tables[0].Columns.Add(StringTable.Lookup(623072), typeof(string));
                    foreach (DataRow ImpDr in ImpDs.Tables[0].Rows)
                    {
                        ImpDr[StringTable.Lookup(623081)] = StringTable.Lookup(23048);
                    }
                    if (!Api.BulkDataTable(ImpDs.Tables[0], StringTable.Lookup(623842), MSC.Connection, null, StringTable.Lookup(623105)))
                    {
                        return;
                    }
                    SC.CommandText = StringTable.Lookup(623857);
                    if (Api.SqlExec(SC))
                    {
                        Dialogs.Stop(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(57606), StringTable.Lookup(57669), StringTable.Lookup(57760)));
                        _Divers.ForceRestart();
                    }
                }
            }
        }
        
        internal static void ToggleDataExport(object sender, System.EventArgs e)
        {
            TorlevikUi._BaseClasses.MenuElement Sen = ((TorlevikUi._BaseClasses.MenuElement)(sender));
            // A checked item means the export file is currently on, so this branch turns it off by
            // deleting the file, and the other branch creates it.
            if (Sen.Checked)
            {
                if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(624031), StringTable.Lookup(624126), StringTable.Lookup(624245))))
                {
                    return;
                }
                try
                {
                    File.Delete(Globals.MainDir + StringTable.Lookup(51525));
                }
                catch (Exception Err)
                {
                    Dialogs.Stop(Err.Message);
                    return;
                }
                Sen.Checked = !Sen.Checked;
                return;
            }
            else
            {
                if (!Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(624356), StringTable.Lookup(624427), StringTable.Lookup(624514))))
                {
                    return;
                }
            }
            // The wait window is cleared on both exits below, on the null-result path and after
            // the file is written.
            WaitStatic.WaitWindow(Api.Iif_langue(Globals.Langue, 4));
            ExclusiveBackgroundWorker EBW = new ExclusiveBackgroundWorker(new System.ComponentModel.DoWorkEventHandler(LoadRepDataSet));
            // TagDataSet is read right after the worker is constructed, so this code relies on
            // LoadRepDataSet having filled it by then; null aborts with the item left unchecked.
            if (EBW.TagDataSet == null)
            {
                WaitStatic.WaitClear();
                return;
            }
            // The DataSet and its first table are renamed before the table is written to the
            // export file.
            EBW.TagDataSet.DataSetName = StringTable.Lookup(624611);
            EBW.TagDataSet.Tables[0].TableName = StringTable.Lookup(624622);
            Api.DataTableToXmlFile(EBW.TagDataSet.Tables[0], Globals.MainDir + StringTable.Lookup(51525));
            WaitStatic.WaitClear();
            // The checked state comes from whether the file now exists, not from the write call,
            // and the restart happens only when it does.
            Sen.Checked = File.Exists(Globals.MainDir + StringTable.Lookup(51525));
            if (Sen.Checked)
            {
                _Divers.ForceRestart();
            }
        }
        
        /// <summary>
        /// Runs as the worker's DoWork handler and stores the query result on the worker itself,
        /// which is how ToggleDataExport gets the data back.
        /// </summary>
        private static void LoadRepDataSet(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            ExclusiveBackgroundWorker EBW = ((ExclusiveBackgroundWorker)(sender));
            EBW.TagDataSet = Api.Zselect(Globals.RepData, StringTable.Lookup(624629));
        }
        
        internal static void ShowReportDialog(object sender, System.EventArgs e)
        {
            // Answer3Buttons yields 1, 2 or 3; 3 cancels, 1 selects the first query and 2 selects
            // the second.
            int Ansi = Dialogs.Answer3Buttons(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(624849), StringTable.Lookup(624989), StringTable.Lookup(625121)), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(625265), StringTable.Lookup(625265), StringTable.Lookup(625276)), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(625285), StringTable.Lookup(625300), StringTable.Lookup(625315)), Api.Iif_langue(GlobalSettings.PrimaryText, 1));
            if (Ansi == 3)
            {
                return;
            }
            System.Collections.Generic.List<TorlevikSqlParam> LS = new System.Collections.Generic.List<TorlevikSqlParam>();
            // This language-dependent parameter is added for both queries; the two added under
            // answer 1 are used only by the first query.
            LS.Add(new TorlevikSqlParam(StringTable.Lookup(625332), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(625353), StringTable.Lookup(625382), StringTable.Lookup(625407)), System.Data.SqlDbType.Char));
            string SQL;
            if (Ansi == 1)
            {
                SQL = StringTable.Lookup(625432);
                LS.Add(new TorlevikSqlParam(StringTable.Lookup(625864), Globals.Params[StringTable.Lookup(625881)], System.Data.SqlDbType.Char));
                // The format text is a base string, plus a separator and DEC_DEV_C repeats of one
                // character when DEC_DEV_C is positive; with DEC_DEV_C = 2 the character follows
                // the separator twice, and with 0 only the base string is sent.
                LS.Add(new TorlevikSqlParam(StringTable.Lookup(625896), StringTable.Lookup(625917) + Api.Iif((Globals.DEC_DEV_C > 0), StringTable.Lookup(19308) + Api.Replicate(StringTable.Lookup(625944), Globals.DEC_DEV_C), @""), System.Data.SqlDbType.Char));
            }
            else
            {
                SQL = StringTable.Lookup(625947);
            }
            // A null result returns without a message here, while an empty table is reported to
            // the user below.
            DataSet ComDs = Api.Zselect(Globals.RepData, SQL, LS);
            if (ComDs == null)
            {
                return;
            }
            if (ComDs.Tables[0].Rows.Count == 0)
            {
                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(627011), StringTable.Lookup(627068), StringTable.Lookup(627119)));
                return;
            }
            // The form title joins a label, a separator and a suffix chosen by the answer, with
            // answer 2 getting its own text and answer 1 the other.
            string Lib = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(49216), StringTable.Lookup(49247), StringTable.Lookup(49272)) + StringTable.Lookup(36613) + (Ansi == 2 ? _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(627251), StringTable.Lookup(627284), StringTable.Lookup(627313)) : _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(627168), StringTable.Lookup(627197), StringTable.Lookup(627222)));
            // The form is shown modally, owned by Globals.iw, and disposed by the using block when
            // it closes.
            using (RowTextForm Frm = new RowTextForm(ComDs.Tables[0], Lib))
            {
                Frm.ShowDialog(Globals.iw);
            }
        }
    }
}
