/*
 * Three menu handlers that each follow the same pattern: confirm with the user, open a data
 * connection, run one SQL batch inside a transaction, and then either commit and report or roll
 * back through SafeRollback. PostBillingLines reads a three-table dataset chosen by the menu
 * element's Tag and builds a batch from it with StringTable texts and row values; a commit then
 * triggers an application restart. ExecuteUpdateScript runs a fixed batch that is extended for two
 * application variants. ApplyDateRangeUpdate takes a date range and an optional period from a
 * picker dialog and runs a parameterized command. The SQL text comes from StringTable lookups, so
 * no statement is spelled out in this code.
 */
namespace App.Menus
{
    internal static partial class MenuActions
    {
        /// <summary>
        /// The menu element's Tag is formatted into the query, the messages and most batch
        /// fragments, so it selects what the handler works on. The dataset must hold at least three
        /// tables. Row 0 of table 0 carries two boolean flags in columns 0 and 1, and tables 1 and
        /// 2 supply the rows that expand into the batch.
        /// </summary>
        internal static void PostBillingLines(object sender, System.EventArgs e)
        {
            // sender must be a MenuElement, because the direct cast throws for any other type.
            TorlevikUi._BaseClasses.MenuElement menuElement = (TorlevikUi._BaseClasses.MenuElement)sender;
            string text = string.Format(StringTable.Lookup(671183), menuElement.Tag);
            System.Data.DataSet dataSet = TorlevikApi.Api.Zselect(TorlevikUi.Globals.RepData, text);
            // A null dataset ends the handler before any question is asked or any write is made.
            if (dataSet == null)
            {
                return;
            }
            // When the first flag is true, the action is refused: Iif_langue picks one of three
            // texts by the current language, and the handler stops there.
            if (System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][0]))
            {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(622413), StringTable.Lookup(622468), StringTable.Lookup(622515)));
                return;
            }
            if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(673691), StringTable.Lookup(673742), StringTable.Lookup(673813)), StringTable.Lookup(19835) + string.Format(StringTable.Lookup(673876), menuElement.Tag) + StringTable.Lookup(19835))))
            {
                return;
            }
            // num starts at 2, which is used when the second flag is true and no extra question is
            // asked. Otherwise num takes the AnswerYesNoCancel result: 3 aborts, and 1 adds a
            // closing statement to the batch and selects a different success message.
            int num = 2;
            if (!System.Convert.ToBoolean(dataSet.Tables[0].Rows[0][1]))
            {
                num = TorlevikUi.Dialogs.AnswerYesNoCancel(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(673903), StringTable.Lookup(674041), StringTable.Lookup(674183)), menuElement.Tag));
                if (num == 3)
                {
                    return;
                }
            }
            bool flag = false;
            string text2;
            string text3;
            // A Tag equal to this lookup selects the V billing engine, and any other Tag selects
            // the A engine. From the chosen engine the code takes the collation of one line field
            // and the part of its footer insert SQL between two delimiter lookups.
            if (menuElement.Tag.ToString() == StringTable.Lookup(31718))
            {
                text2 = TorlevikUi.Globals.EngineBillingV.FieldListLignes[StringTable.Lookup(170494)].Collation;
                text3 = TorlevikApi.Api.StrExtract(TorlevikUi.Globals.EngineBillingV.ReqSqlInsertPieds, StringTable.Lookup(19770), StringTable.Lookup(19773));
            }
            else
            {
                text2 = TorlevikUi.Globals.EngineBillingA.FieldListLignes[StringTable.Lookup(170494)].Collation;
                text3 = TorlevikApi.Api.StrExtract(TorlevikUi.Globals.EngineBillingA.ReqSqlInsertPieds, StringTable.Lookup(19770), StringTable.Lookup(19773));
            }
            // Two lookup substrings are stripped from the extracted text before it is formatted
            // into the batch as argument {1}.
            text3 = text3.Replace(StringTable.Lookup(674321), "").Replace(StringTable.Lookup(674340), "");
            using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true))
            {
                // A null connection returns before any transaction starts, so flag stays false and
                // no restart happens.
                if (torlevikSqlConnection.Connection == null)
                {
                    return;
                }
                using (System.Data.SqlClient.SqlTransaction sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    // The template is first adjusted: one substring is replaced by another, then a
                    // separator followed by seven copies of that replacement collapses to the bare
                    // separator. The result is formatted with {0}=Tag, {1}=the extracted footer
                    // text, {2}=the collation.
                    stringBuilder.AppendFormat(StringTable.Lookup(674359).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 7), StringTable.Lookup(19838)), new object[]
                    {
                        menuElement.Tag,
                        text3,
                        text2
                    });
                    stringBuilder.AppendLine(StringTable.Lookup(19838));
                    stringBuilder.AppendLine(StringTable.Lookup(677511));
                    // Each row of table 1 adds two pieces. The first is its list column split on
                    // commas, with each item formatted with the Tag and joined by a separator
                    // lookup. The second is a statement formatted from another column, the Tag and
                    // the raw list.
                    foreach (System.Data.DataRow dataRow in dataSet.Tables[1].Rows)
                    {
                        stringBuilder.Append(StringTable.Lookup(677538));
                        bool flag2 = true;
                        foreach (string text4 in dataRow[StringTable.Lookup(677545)].ToString().Split(new char[]
                                {
                                    ','
                                }))
                        {
                            // flag2 puts the separator before every item except the first, so a
                            // value "a,b" yields item(a), separator, item(b). An empty value still
                            // yields one item for the empty string.
                            if (flag2)
                            {
                                flag2 = false;
                            }
                            else
                            {
                                stringBuilder.Append(StringTable.Lookup(677566));
                            }
                            stringBuilder.AppendFormat(StringTable.Lookup(677577), menuElement.Tag, text4);
                        }
                        stringBuilder.AppendLine();
                        stringBuilder.AppendFormat(StringTable.Lookup(677664), dataRow[StringTable.Lookup(205031)], menuElement.Tag, dataRow[StringTable.Lookup(677545)]);
                    }
                    // Table 2 is used only when it has rows. ToTable with distinct=true keeps one
                    // row per distinct combination of all five columns. If one key value in the
                    // second column appears with different values in the other columns, it yields
                    // more than one entry, and each entry repeats the statement.
                    if (dataSet.Tables[2].Rows.Count > 0)
                    {
                        stringBuilder.AppendLine(StringTable.Lookup(677791));
                        System.Data.DataView defaultView = new System.Data.DataView(dataSet.Tables[2]);
                        bool distinct = true;
                        string[] columns = new string[]
                        {
                            StringTable.Lookup(677828),
                            StringTable.Lookup(677843),
                            StringTable.Lookup(677874),
                            StringTable.Lookup(677891),
                            StringTable.Lookup(677952)
                        };
                        System.Data.DataTable dataTable = defaultView.ToTable(distinct, columns);
                        foreach (System.Data.DataRow dataRow2 in dataTable.Rows)
                        {
                            stringBuilder.AppendFormat(StringTable.Lookup(678013), menuElement.Tag, dataRow2[StringTable.Lookup(677843)].ToString());
                            bool flag3 = true;
                            // The first pass lists one column of every table 2 row whose key
                            // matches, each value wrapped between the same two lookups and
                            // separated by another lookup. The flag3 first-item test works like
                            // flag2 above.
                            foreach (System.Data.DataRow dataRow3 in dataSet.Tables[2].Select(string.Format(StringTable.Lookup(678167), dataRow2[StringTable.Lookup(677843)])))
                            {
                                if (flag3)
                                {
                                    flag3 = false;
                                }
                                else
                                {
                                    stringBuilder.Append(StringTable.Lookup(170535));
                                }
                                stringBuilder.Append(StringTable.Lookup(678210) + dataRow3[StringTable.Lookup(678213)].ToString() + StringTable.Lookup(678232));
                            }
                            // The distinct row's third column is formatted in between the two
                            // lists. flag3 is reset so that the second list, built from another
                            // column of the same matching rows, also starts without a separator.
                            stringBuilder.AppendFormat(StringTable.Lookup(678235), dataRow2[StringTable.Lookup(677874)]);
                            flag3 = true;
                            foreach (System.Data.DataRow dataRow4 in dataSet.Tables[2].Select(string.Format(StringTable.Lookup(678167), dataRow2[StringTable.Lookup(677843)])))
                            {
                                if (flag3)
                                {
                                    flag3 = false;
                                }
                                else
                                {
                                    stringBuilder.Append(StringTable.Lookup(170535));
                                }
                                stringBuilder.Append(StringTable.Lookup(678210) + dataRow4[StringTable.Lookup(678288)].ToString() + StringTable.Lookup(678232));
                            }
                            stringBuilder.Append(StringTable.Lookup(19773));
                            // The fourth and fifth columns each add their own suffix only when
                            // they equal the same lookup value; otherwise nothing is appended.
                            if (dataRow2[StringTable.Lookup(677891)].ToString() == StringTable.Lookup(678307))
                            {
                                stringBuilder.Append(StringTable.Lookup(678322));
                            }
                            if (dataRow2[StringTable.Lookup(677952)].ToString() == StringTable.Lookup(678307))
                            {
                                stringBuilder.Append(StringTable.Lookup(678359));
                            }
                            stringBuilder.AppendLine();
                            stringBuilder.AppendFormat(StringTable.Lookup(678396), menuElement.Tag, dataRow2[StringTable.Lookup(677843)].ToString());
                        }
                    }
                    // This closing statement is only present when the user chose option 1 in the
                    // three-way question. It uses the Tag and the collation.
                    if (num == 1)
                    {
                        stringBuilder.AppendFormat(StringTable.Lookup(678509), menuElement.Tag, text2);
                    }
                    // The whole batch runs as one command inside the transaction. SqlExec returns
                    // a boolean: true commits and shows a message, and false rolls everything
                    // back, so no part of the batch stays applied.
                    using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(stringBuilder.ToString(), torlevikSqlConnection.Connection, sqlTransaction))
                    {
                        if (TorlevikApi.Api.SqlExec(sqlCommand))
                        {
                            sqlTransaction.Commit();
                            if (num == 1)
                            {
                                // The success message differs by num: option 1 formats two
                                // Tag-based texts into it, and the other path formats one.
                                TorlevikUi.Dialogs.Stop(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(678849), StringTable.Lookup(678924), StringTable.Lookup(679001)), string.Format(StringTable.Lookup(673876), menuElement.Tag), string.Format(StringTable.Lookup(679104), menuElement.Tag)));
                            }
                            else
                            {
                                TorlevikUi.Dialogs.Stop(string.Format(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(679145), StringTable.Lookup(679186), StringTable.Lookup(679233)), string.Format(StringTable.Lookup(673876), menuElement.Tag)));
                            }
                            flag = true;
                        }
                        else
                        {
                            TorlevikApi.Api.SafeRollback(sqlTransaction);
                        }
                    }
                }
            }
            // flag is set only after a commit. The restart runs after the using blocks have
            // disposed the transaction and the connection.
            if (flag)
            {
                TorlevikUi._Divers.ForceRestart();
            }
        }

        /// <summary>
        /// Only a confirmation is asked before connecting. The wait window opens after the
        /// connection check, so an early return leaves no window open. Each later path clears the
        /// window before it ends.
        /// </summary>
        internal static void ExecuteUpdateScript(object sender, System.EventArgs e)
        {
            if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(679298), StringTable.Lookup(679363), StringTable.Lookup(679452))))
            {
                return;
            }
            using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true))
            {
                if (torlevikSqlConnection.Connection == null)
                {
                    return;
                }
                TorlevikUi.Wait.WaitStatic.WaitWindow(TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, 6));
                using (System.Data.SqlClient.SqlTransaction sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                {
                    // The same template adjustment as the billing batch is used here, but the
                    // separator is followed by six copies of the replacement instead of seven.
                    string text = StringTable.Lookup(679541).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 6), StringTable.Lookup(19838));
                    // For the Torlevik and Torlevik2 applications, a separator and a second
                    // adjusted template (seven copies) are appended. Every other application runs
                    // only the first part.
                    if (TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Torlevik || TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Torlevik2)
                    {
                        text = text + StringTable.Lookup(19838) + StringTable.Lookup(680191).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 7), StringTable.Lookup(19838));
                    }
                    using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(text, torlevikSqlConnection.Connection, sqlTransaction))
                    {
                        // On success, the wait window is cleared before the fixed message 14 is
                        // shown. On failure, the rollback runs and the window is cleared, with no
                        // message from this method.
                        if (TorlevikApi.Api.SqlExec(sqlCommand))
                        {
                            sqlTransaction.Commit();
                            TorlevikUi.Wait.WaitStatic.WaitClear();
                            TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, 14));
                        }
                        else
                        {
                            TorlevikApi.Api.SafeRollback(sqlTransaction);
                            TorlevikUi.Wait.WaitStatic.WaitClear();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both checks must pass, and short-circuit evaluation means CheckAccess is not called when
        /// ConfirmPreconditions returns false.
        /// </summary>
        internal static void ApplyDateRangeUpdate(object sender, System.EventArgs e)
        {
            if (!ConfirmPreconditions() || !TorlevikUi._Divers.CheckAccess())
            {
                return;
            }
            string title = TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(680857), StringTable.Lookup(681023), StringTable.Lookup(681199));
            // The picker is disposed by the using block, and any result other than OK ends the
            // handler without writing anything.
            using (PeriodPickerForm periodPicker = new PeriodPickerForm(title))
            {
                periodPicker.ShowDialog(TorlevikUi.Globals.iw);
                if (periodPicker.DialogResult != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                // An empty SelectedValue string means no period was chosen. The two checks are
                // complementary, so exactly one confirmation is shown: with a period it also shows
                // the combo's Text as {2}, and without one only the two dates. Both messages pick
                // their language from GlobalSettings.PrimaryText, while the other texts use
                // Globals.Langue.
                if (periodPicker.PeriodCombo.SelectedValue.ToString() != "")
                {
                    if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(681377), StringTable.Lookup(681569), StringTable.Lookup(681777)), periodPicker.StartDate.Value.ToShortDateString(), periodPicker.EndDate.Value.ToShortDateString(), periodPicker.PeriodCombo.Text)))
                    {
                        return;
                    }
                }
                if (periodPicker.PeriodCombo.SelectedValue.ToString() == "")
                {
                    if (!TorlevikUi.Dialogs.AnswerYesNo(string.Format(TorlevikUi._Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(681987), StringTable.Lookup(682169), StringTable.Lookup(682379)), periodPicker.StartDate.Value.ToShortDateString(), periodPicker.EndDate.Value.ToShortDateString())))
                    {
                        return;
                    }
                }
                using (TorlevikApi.TorlevikSqlConnection torlevikSqlConnection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true))
                {
                    if (torlevikSqlConnection.Connection == null)
                    {
                        return;
                    }
                    TorlevikUi.Wait.WaitStatic.WaitWindow(TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, 6));
                    using (System.Data.SqlClient.SqlTransaction sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                    {
                        // BuildDeleteFilter receives whether a period was chosen, together with
                        // true. The text it returns has to use the parameters added below:
                        // decimals, start date, end date, and the period only when one was chosen.
                        using (System.Data.SqlClient.SqlCommand sqlCommand = new System.Data.SqlClient.SqlCommand(BuildDeleteFilter(periodPicker.PeriodCombo.SelectedValue.ToString() != "", true), torlevikSqlConnection.Connection, sqlTransaction))
                        {
                            // The command timeout, in seconds, is taken directly from the picker's
                            // ThresholdInput value.
                            sqlCommand.CommandTimeout = periodPicker.ThresholdInput.Value;
                            System.Data.SqlClient.SqlParameter decimalsParameter = sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682591), TorlevikUi.Globals.DEC_DEV_B);
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682612), periodPicker.StartDate.Value);
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682627), periodPicker.EndDate.Value);
                            if (periodPicker.PeriodCombo.SelectedValue.ToString() != "")
                            {
                                // The period parameter is set to SqlDbType.Char, so it is sent as
                                // Char instead of the type AddWithValue would infer from the
                                // value.
                                sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682642), periodPicker.PeriodCombo.SelectedValue).SqlDbType = System.Data.SqlDbType.Char;
                            }
                            // The same commit-or-rollback handling as the other two handlers
                            // applies here: the wait window is cleared on both paths, and only a
                            // commit shows a message.
                            if (TorlevikApi.Api.SqlExec(sqlCommand))
                            {
                                sqlTransaction.Commit();
                                TorlevikUi.Wait.WaitStatic.WaitClear();
                                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(682655), StringTable.Lookup(682696), StringTable.Lookup(682749)));
                            }
                            else
                            {
                                TorlevikApi.Api.SafeRollback(sqlTransaction);
                                TorlevikUi.Wait.WaitStatic.WaitClear();
                            }
                        }
                    }
                }
            }
        }
    }
}
