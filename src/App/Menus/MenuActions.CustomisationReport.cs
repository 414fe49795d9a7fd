/*
 * Builds a text report of checks against the connected database and opens it in a prompt editor.
 * OnGenerateReportClick asks which of five check groups to run and loads a model DataSet from an
 * embedded XML resource. It adds derived rows to that model, then runs the chosen groups in a
 * fixed order over one connection and one reused SqlCommand. Every group appends to a shared
 * StringBuilder, writing its heading only when it finds something. The first group can rewrite a
 * model value that the second group compares, so their order matters. A null result from most
 * queries ends the whole run without showing anything.
 */
#region

using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TorlevikApi;
using TorlevikUi;
using TorlevikUi.Interfaces;

#endregion

// ReSharper disable InconsistentNaming
namespace App.Menus {
#pragma warning disable 1591
    internal static partial class MenuActions {
        /// <summary>
        /// Event handler; the sender and event arguments are not read. All work happens inside the
        /// dialog's using block, so the dialog stays alive until the report is shown or the run
        /// stops.
        /// </summary>
        internal static void OnGenerateReportClick(object sender, EventArgs e) {
            using(OptionsDialog optionsDialog = new OptionsDialog()) {
                optionsDialog.ShowDialog(Globals.iw);
                // Stops when the dialog is not confirmed with OK or when none of the five check
                // boxes is ticked, so every later step can assume at least one group runs.
                if(optionsDialog.DialogResult != DialogResult.OK || (!optionsDialog.FirstOptionCheckBox.Checked && !optionsDialog.FourthOptionCheckBox.Checked && !optionsDialog.SecondOptionCheckBox.Checked && !optionsDialog.ThirdOptionCheckBox.Checked && !optionsDialog.FifthOptionCheckBox.Checked)) return;

                DataSet model = new DataSet();
                // The model's tables drive every group: tables 0 and 1 get derived rows below, and
                // the tables fetched by name later supply the rows each group iterates.
                using(Stream s = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(StringTable.Lookup(705713))) model.ReadXml(s);

                // Parcours des tables
                foreach(string libellesTable in new[] {StringTable.Lookup(31718), StringTable.Lookup(31721)}) {
                    // Select returns an array, so adding rows to the same table inside this loop
                    // does not disturb the iteration.
                    foreach(DataRow r0 in model.Tables[0].Select(string.Format(StringTable.Lookup(705814), libellesTable))) {
                        DataRow r = model.Tables[0].NewRow();
                        // Api.DataRowMerge is given the new row and r0 before the columns below
                        // are overwritten.
                        Api.DataRowMerge(r, r0);
                        r[StringTable.Lookup(705849)] = string.Format(StringTable.Lookup(673876), libellesTable);
                        model.Tables[0].Rows.Add(r);
                    }
                    foreach(DataRow r0 in model.Tables[1].Select(string.Format(StringTable.Lookup(705860), libellesTable))) {
                        DataRow r = model.Tables[1].NewRow();
                        Api.DataRowMerge(r, r0);
                        r[StringTable.Lookup(705897)] = string.Format(StringTable.Lookup(673876), libellesTable);
                        // Besides the rewritten column, table 1 copies get a suffix appended to
                        // one column and two successive replacements applied to another; the
                        // second Replace works on the output of the first.
                        r[StringTable.Lookup(205031)] = r[StringTable.Lookup(205031)].ToString()+StringTable.Lookup(705910);
                        r[StringTable.Lookup(705921)] = r[StringTable.Lookup(705921)].ToString().Replace(StringTable.Lookup(705928),StringTable.Lookup(705937)).Replace(StringTable.Lookup(705954),StringTable.Lookup(705979));
                        model.Tables[1].Rows.Add(r);
                    }
                }

                StringBuilder sb = new StringBuilder();

                // The connection check comes before Progress.ProgressCreate, so returning here
                // leaves no progress display to tear down.
                using(TorlevikSqlConnection sqlConnection = new TorlevikSqlConnection(GlobalSettings.ServerAddress, true)) {
                    if(sqlConnection.Connection==null) return;
                    // The total is the sum of row counts of the model tables for options one to
                    // four, matching the single ProgressIncrement per row in those loops; option
                    // five has no per-row step and adds nothing. For example, 10 rows for option
                    // one and 4 for option three give a total of 14.
                    Progress.ProgressCreate((optionsDialog.FirstOptionCheckBox.Checked ? model.Tables[StringTable.Lookup(706014)].Rows.Count : 0) + (optionsDialog.SecondOptionCheckBox.Checked ? model.Tables[StringTable.Lookup(706041)].Rows.Count : 0) + (optionsDialog.FourthOptionCheckBox.Checked ? model.Tables[StringTable.Lookup(706060)].Rows.Count : 0) + (optionsDialog.ThirdOptionCheckBox.Checked ? model.Tables[StringTable.Lookup(706087)].Rows.Count : 0));
                    // One command object serves every query; each step resets CommandText and
                    // clears Parameters first, so values from the previous step never carry into
                    // the next.
                    using(SqlCommand sql = new SqlCommand("", sqlConnection.Connection)) {

                        if(optionsDialog.FirstOptionCheckBox.Checked) {
                            // bErreur records whether this group has written its heading; it is
                            // local to the group, so each group writes its own heading at most
                            // once.
                            bool bErreur = false;
                            foreach(DataRow r0 in model.Tables[StringTable.Lookup(706014)].Rows) {
                                Progress.ProgressIncrement(1);
                                sql.CommandText = StringTable.Lookup(706114);
                                sql.Parameters.Clear();
                                // The key column is bound as a Char parameter, after clearing any
                                // parameters left from the previous row.
                                sql.Parameters.AddWithValue(StringTable.Lookup(706946), r0[StringTable.Lookup(705849)]).SqlDbType=SqlDbType.Char;
                                using(DataSet dsCount = Api.Zselect(sqlConnection.Connection, sql)) {
                                    // A null result destroys the progress display and leaves the
                                    // method, discarding everything gathered in sb; the same
                                    // pattern follows most later queries.
                                    if(dsCount == null) { Progress.ProgressDestroy(); return; }
                                    // The first result table must hold at least one row; a true
                                    // value in its flag column marks this model row as a finding.
                                    if(Convert.ToBoolean(dsCount.Tables[0].Rows[0][StringTable.Lookup(19311)])) {
                                        // For one specific key, a true flag in the second result
                                        // table overwrites column 677545 of the model row itself.
                                        // The second group later compares that column, so this
                                        // write can change which of its rows are skipped.
                                        if(r0[StringTable.Lookup(705849)].ToString().ToUpper()==StringTable.Lookup(706959)) {
                                            if(Convert.ToBoolean(dsCount.Tables[1].Rows[0][StringTable.Lookup(706974)])) r0[StringTable.Lookup(677545)] = StringTable.Lookup(707019);
                                        }
                                        // The heading and a blank line are written only before the
                                        // first finding of this group.
                                        if(!bErreur) {
                                            bErreur=true;
                                            sb.AppendLine(StringTable.Lookup(707040));
                                            sb.AppendLine();
                                        }
                                        // Two specific keys get an extra line before the lines
                                        // written for every finding.
                                        if(r0[StringTable.Lookup(705849)].ToString().ToUpper()==StringTable.Lookup(707077))
                                            sb.AppendLine(StringTable.Lookup(707090));
                                        else if(r0[StringTable.Lookup(705849)].ToString().ToUpper()==StringTable.Lookup(707698))
                                            sb.AppendLine(StringTable.Lookup(707713));
                                        sb.AppendFormat(StringTable.Lookup(708327), r0[StringTable.Lookup(705849)]);
                                        sb.AppendFormat(StringTable.Lookup(708380), r0[StringTable.Lookup(705849)], r0[StringTable.Lookup(677545)]);
                                        sb.AppendLine(StringTable.Lookup(708497));
                                    }
                                }
                            }
                            // The closing line is added only when the group reported something, so
                            // a group without findings leaves sb untouched.
                            if(bErreur) sb.AppendLine(StringTable.Lookup(76612));
                        }

                        if(optionsDialog.SecondOptionCheckBox.Checked) {
                            bool bErreur=false;
                            foreach(DataRow r in model.Tables[StringTable.Lookup(706041)].Rows) {
                                Progress.ProgressIncrement(1);
                                // Finds the first group's row with the same key; when its column
                                // 677545 equals this row's, the row is skipped without any query.
                                // Because the first group can overwrite that column, its earlier
                                // run affects the outcome here.
                                DataRow[] rp0=model.Tables[StringTable.Lookup(706014)].Select(string.Format(StringTable.Lookup(708745), r[StringTable.Lookup(705849)]));
                                if(rp0.Length>0 && rp0[0][StringTable.Lookup(677545)].ToString()==r[StringTable.Lookup(677545)].ToString()) continue;
                                sql.CommandText = StringTable.Lookup(708768);
                                sql.Parameters.Clear();
                                sql.Parameters.AddWithValue(StringTable.Lookup(706946), r[StringTable.Lookup(705849)]).SqlDbType=SqlDbType.Char;
                                // A second Char parameter is bound from another column of the same
                                // row.
                                sql.Parameters.AddWithValue(StringTable.Lookup(709446), r[StringTable.Lookup(709455)]).SqlDbType=SqlDbType.Char;
                                using(DataSet dsCount = Api.Zselect(sqlConnection.Connection, sql)) {
                                    if(dsCount == null) { Progress.ProgressDestroy(); return; }
                                    if(Convert.ToBoolean(dsCount.Tables[0].Rows[0][StringTable.Lookup(19311)])) {
                                        // For a flagged row, its statement is run on trial inside
                                        // a transaction that is handed to Api.SafeRollback
                                        // afterwards rather than committed, so only whether
                                        // Api.SqlExec returns true is used.
                                        using(SqlTransaction tran = sqlConnection.Connection.BeginTransaction()) {
                                            // SqlClient requires a command on a connection with an
                                            // open local transaction to be enlisted in it before
                                            // executing.
                                            sql.Transaction = tran;
                                            sql.Parameters.Clear();
                                            string sDimSQL = r[StringTable.Lookup(677545)].ToString();
                                            // If the stored value already starts with the
                                            // looked-up prefix it is used as the whole statement;
                                            // otherwise a statement is formatted from three
                                            // columns of the row.
                                            if(sDimSQL.ToUpper().StartsWith(StringTable.Lookup(702913)))
                                                sql.CommandText = sDimSQL;
                                            else
                                                sql.CommandText = string.Format(StringTable.Lookup(709462), r[StringTable.Lookup(709455)], r[StringTable.Lookup(705849)], r[StringTable.Lookup(677545)]);
                                            // The unmodified text is kept because it is what
                                            // appears in the report, while the executed text is
                                            // rewritten below.
                                            string sSqlDimOriginal = sql.CommandText;
                                            // Uppercasing lets the token checks below match
                                            // regardless of case; it uppercases the entire
                                            // statement, not just the tokens.
                                            sql.CommandText = sql.CommandText.ToUpper();
                                            // Only one of two rewrites is applied: the first token
                                            // is replaced when present, otherwise the second token
                                            // is.
                                            if(sql.CommandText.Contains(StringTable.Lookup(709555))) {
                                                sql.CommandText = sql.CommandText.Replace(StringTable.Lookup(709555),StringTable.Lookup(709576));
                                            } else {
                                                sql.CommandText = sql.CommandText.Replace(StringTable.Lookup(709599),StringTable.Lookup(709614));
                                            }
                                            // The rewritten statement is wrapped between two
                                            // looked-up fragments and the whole is used as a
                                            // format string with the row's key as argument 0, so
                                            // any brace in the statement is read as a format item.
                                            sql.CommandText = string.Format(StringTable.Lookup(709631) + sql.CommandText + StringTable.Lookup(709730), r[StringTable.Lookup(705849)]);
                                            // Api.IsWeb is set only around this one execution and
                                            // reset right after it.
                                            Api.IsWeb=true;
                                            if(Api.SqlExec(sql)) {
                                                if(!bErreur) {
                                                    bErreur=true;
                                                    sb.AppendLine(StringTable.Lookup(709765));
                                                    sb.AppendLine();
                                                }
                                                // A true return from Api.SqlExec leads to reporting
                                                // the original, unrewritten text.
                                                sb.AppendLine(sSqlDimOriginal);
                                            }
                                            Api.IsWeb=false;
                                            Api.SafeRollback(tran);
                                            // Detaching the transaction keeps later commands from
                                            // being bound to it once the using block disposes it.
                                            sql.Transaction=null;
                                        }
                                    }
                                }
                            }
                            sql.Parameters.Clear();
                            // The query text is built by replacing every occurrence of one
                            // looked-up string with another, then collapsing a looked-up string
                            // followed by nine copies of that replacement back to the string
                            // alone; the second Replace depends on the output of the first.
                            sql.CommandText=StringTable.Lookup(709792).Replace(StringTable.Lookup(20381),StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838)+Api.Replicate(StringTable.Lookup(67422),9),StringTable.Lookup(19838));
                            using(DataSet ds = Api.Zselect(sqlConnection.Connection, sql)) {
                                if(ds == null) { Progress.ProgressDestroy(); return; }
                                if(ds.Tables[0].Rows.Count>0) {
                                    foreach(DataRow r in ds.Tables[0].Rows) {
                                        // The value is trimmed at the end before the prefix tests;
                                        // rows starting with either of two prefixes are ignored,
                                        // and the rest are reported together with a second trimmed
                                        // column.
                                        string sCS_O=r[StringTable.Lookup(712900)].ToString().TrimEnd();
                                        if(!sCS_O.StartsWith(StringTable.Lookup(712921))) {
                                            if(!sCS_O.StartsWith(StringTable.Lookup(712942))) {
                                                // This shares bErreur with the loop above, so the
                                                // heading appears once even when both parts find
                                                // something.
                                                if(!bErreur) {
                                                    bErreur=true;
                                                    sb.AppendLine(StringTable.Lookup(709765));
                                                    sb.AppendLine();
                                                }
                                                sb.AppendFormat(StringTable.Lookup(712965), sCS_O, r[StringTable.Lookup(713008)].ToString().TrimEnd());
                                            }
                                        }
                                    }
                                }
                            }
                            if(bErreur) sb.AppendLine(StringTable.Lookup(76612));
                        }

                        if(optionsDialog.ThirdOptionCheckBox.Checked) {
                            bool bErreur = false;
                            foreach(DataRow n in model.Tables[StringTable.Lookup(706087)].Rows) {
                                Progress.ProgressIncrement(1);
                                StringBuilder sbFilter=new StringBuilder();
                                // Both columns hold comma lists; an empty value still splits into
                                // one empty element, which yields one filter entry with an empty
                                // name.
                                string[] columns=n[StringTable.Lookup(713029)].ToString().Split(',');
                                string[] cols=n[StringTable.Lookup(713044)].ToString().Split(',');
                                foreach(var s in columns) {
                                    // The separator goes only between entries of the first list,
                                    // so "A,B" gives entry A, separator, entry B. Entries from the
                                    // second list are appended with no separator.
                                    if(sbFilter.Length>0) sbFilter.Append(StringTable.Lookup(713059));
                                    sbFilter.AppendFormat(StringTable.Lookup(713068), n[StringTable.Lookup(705897)], s);
                                }
                                foreach(string s in cols) sbFilter.AppendFormat(StringTable.Lookup(713135), n[StringTable.Lookup(713210)], s);
                                // The built filter sits between a looked-up head and tail to form
                                // the query, which takes two Char parameters from the row.
                                sql.CommandText = StringTable.Lookup(713223) + sbFilter.ToString() + StringTable.Lookup(713603);
                                sql.Parameters.Clear();
                                sql.Parameters.AddWithValue(StringTable.Lookup(713763), n[StringTable.Lookup(205031)]).SqlDbType=SqlDbType.Char;
                                sql.Parameters.AddWithValue(StringTable.Lookup(713774), n[StringTable.Lookup(705897)]).SqlDbType=SqlDbType.Char;
                                using(DataSet dsCount = Api.Zselect(sqlConnection.Connection, sql)) {
                                    if(dsCount==null) { Progress.ProgressDestroy(); return; }
                                    if(Convert.ToBoolean(dsCount.Tables[0].Rows[0][StringTable.Lookup(19311)])) {
                                        if(!bErreur) {
                                            bErreur=true;
                                            sb.AppendLine(StringTable.Lookup(713789));
                                            sb.AppendLine();
                                        }
                                        // Rows whose column 205031 equals one looked-up value get
                                        // two extra lines before the lines written for every
                                        // finding.
                                        if(n[StringTable.Lookup(205031)].ToString()==StringTable.Lookup(713826)) {
                                            sb.AppendLine(StringTable.Lookup(713863));
                                            sb.AppendLine(StringTable.Lookup(713950));
                                        }
                                        sb.AppendLine(n[StringTable.Lookup(705921)].ToString());
                                        sb.AppendFormat(StringTable.Lookup(714077), n[StringTable.Lookup(705897)], n[StringTable.Lookup(205031)]);
                                    }
                                }
                            }
                            {
                                // After the per-row checks, one more query runs through
                                // Globals.RepData rather than the open connection. Columns 0 and 1
                                // of its first row are read by position as two independent flags,
                                // and each true flag adds a three-line block.
                                string sqlTables = StringTable.Lookup(714164);
                                DataSet ds = Api.Zselect(Globals.RepData, sqlTables);
                                if(ds == null) { Progress.ProgressDestroy(); return; }
                                if(Convert.ToBoolean(ds.Tables[0].Rows[0][0])) {
                                    // Both blocks share the group's heading logic, so the heading
                                    // is written once whichever parts find something.
                                    if(!bErreur) {
                                        bErreur=true;
                                        sb.AppendLine(StringTable.Lookup(713789));
                                        sb.AppendLine();
                                    }
                                    sb.AppendLine(StringTable.Lookup(715418));
                                    sb.AppendLine(StringTable.Lookup(715541));
                                    sb.AppendLine(StringTable.Lookup(715831));
                                }
                                if(Convert.ToBoolean(ds.Tables[0].Rows[0][1])) {
                                    if(!bErreur) {
                                        bErreur=true;
                                        sb.AppendLine(StringTable.Lookup(713789));
                                        sb.AppendLine();
                                    }
                                    sb.AppendLine(StringTable.Lookup(715956));
                                    sb.AppendLine(StringTable.Lookup(716079));
                                    sb.AppendLine(StringTable.Lookup(716369));
                                }
                            }
                            if(bErreur) sb.AppendLine(StringTable.Lookup(76612));
                        }

                        if(optionsDialog.FourthOptionCheckBox.Checked) {
                            bool bErreur = false;
                            // Same per-row pattern as the first group, with two Char parameters
                            // and one result flag per row.
                            foreach(DataRow r in model.Tables[StringTable.Lookup(706060)].Rows) {
                                Progress.ProgressIncrement(1);
                                sql.CommandText = StringTable.Lookup(716494);
                                sql.Parameters.Clear();
                                sql.Parameters.AddWithValue(StringTable.Lookup(713763), r[StringTable.Lookup(205031)]).SqlDbType=SqlDbType.Char;
                                sql.Parameters.AddWithValue(StringTable.Lookup(706946), r[StringTable.Lookup(705849)]).SqlDbType=SqlDbType.Char;
                                using(DataSet ds = Api.Zselect(sqlConnection.Connection, sql)) {
                                    if(ds == null) { Progress.ProgressDestroy(); return; }
                                    if(Convert.ToBoolean(ds.Tables[0].Rows[0][StringTable.Lookup(19311)])) {
                                        if(!bErreur) {
                                            bErreur = true;
                                            sb.AppendLine(StringTable.Lookup(717094));
                                            sb.AppendLine();
                                        }
                                        sb.AppendLine(r[StringTable.Lookup(705921)].ToString());
                                        sb.AppendFormat(StringTable.Lookup(714077), r[StringTable.Lookup(705849)], r[StringTable.Lookup(205031)]);
                                    }
                                }
                            }

                            // This part runs only when Globals.TorlevikComptaAvailable is set and
                            // queries through GlobalSettings.ServerAddress instead of the open
                            // connection. A null result here is skipped rather than ending the
                            // run.
                            if(Globals.TorlevikComptaAvailable) {
                                string s0 = StringTable.Lookup(717129);
                                DataSet ds = Api.Zselect(GlobalSettings.ServerAddress, s0);
                                if(ds != null) {
                                    // Here a false flag, not a true one, is the finding. bErreur
                                    // is set without writing the group heading, so a blank line
                                    // starts each block instead, yet the group's closing line is
                                    // still added.
                                    if(!Convert.ToBoolean(ds.Tables[0].Rows[0][StringTable.Lookup(718087)])) {
                                        bErreur = true;
                                        sb.AppendLine();
                                        sb.AppendLine(StringTable.Lookup(718134));
                                        sb.AppendLine(StringTable.Lookup(552512));
                                        sb.AppendLine(StringTable.Lookup(718332));
                                        sb.AppendLine(StringTable.Lookup(718361));
                                        sb.AppendLine(StringTable.Lookup(718450));
                                        sb.AppendLine(StringTable.Lookup(718820));
                                        sb.AppendLine(StringTable.Lookup(718907));
                                        sb.AppendLine(StringTable.Lookup(553112));
                                        sb.AppendLine(StringTable.Lookup(718938));
                                    }
                                    // The second flag is checked independently, so both blocks can
                                    // appear; they share six looked-up lines and differ in three.
                                    if(!Convert.ToBoolean(ds.Tables[0].Rows[0][StringTable.Lookup(719176)])) {
                                        bErreur = true;
                                        sb.AppendLine();
                                        sb.AppendLine(StringTable.Lookup(719223));
                                        sb.AppendLine(StringTable.Lookup(552512));
                                        sb.AppendLine(StringTable.Lookup(718332));
                                        sb.AppendLine(StringTable.Lookup(718361));
                                        sb.AppendLine(StringTable.Lookup(719429));
                                        sb.AppendLine(StringTable.Lookup(718820));
                                        sb.AppendLine(StringTable.Lookup(718907));
                                        sb.AppendLine(StringTable.Lookup(553112));
                                        sb.AppendLine(StringTable.Lookup(719953));
                                    }
                                }
                            }
                            if(bErreur) sb.AppendLine(StringTable.Lookup(76612));
                        }

                        // This group keeps no bErreur: its heading and closing line are written
                        // together only when the query returns rows, and it adds nothing to the
                        // progress count.
                        if(optionsDialog.FifthOptionCheckBox.Checked) {
                            sql.CommandText = StringTable.Lookup(720205);
                            sql.Parameters.Clear();
                            using(DataSet ds = Api.Zselect(sqlConnection.Connection, sql)) {
                                if(ds == null) { Progress.ProgressDestroy(); return; }
                                if(ds.Tables[0].Rows.Count > 0) {
                                    sb.AppendLine(StringTable.Lookup(720793));
                                    sb.AppendLine();
                                    // Api.TrimEndDataTable is applied to the whole result table
                                    // before two columns of each row are formatted.
                                    Api.TrimEndDataTable(ds.Tables[0]);
                                    foreach(DataRow r in ds.Tables[0].Rows) {
                                        sb.AppendFormat(StringTable.Lookup(720846), r[StringTable.Lookup(110403)], r[StringTable.Lookup(720969)]);
                                    }
                                    sb.AppendLine(StringTable.Lookup(76612));
                                }
                            }
                        }
                    }
                    // Reached only when every chosen group finished; the early returns destroy the
                    // display themselves before leaving.
                    Progress.ProgressDestroy();
                }

                // An empty report means no chosen group found anything; the stop message is picked
                // among three looked-up texts according to Globals.Langue.
                if(sb.Length == 0) Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(720990), StringTable.Lookup(721069), StringTable.Lookup(721142)));
                else {
                    // The report is passed on only when OpenPromptEditor returns a form; a null
                    // form drops the text without a message.
                    IPromptEditorForm c = OpenPromptEditor();
                    if(c!=null) c.PassContent(StringTable.Lookup(85047), sb.ToString());
                }
            }
        }
    }
#pragma warning restore 1591
}
