/*
 * Menu event handlers that close any open forms, ask the user to confirm, and then run queries
 * against the RepData database. Their SQL text, parameter names and messages all come from
 * StringTable lookups. The two listing handlers each run one parameterized query and show the rows
 * in a modal RowTextForm. ReviewAndApplyUpdate runs two check-then-apply stages in turn, and
 * PostPeriodAdjustment collects values from several dialogs and writes them in one command. Each
 * write runs inside a transaction that is committed only when SqlExec reports success and is
 * otherwise passed to SafeRollback.
 */
#pragma warning restore 1591
namespace App.Menus {
    internal static partial class MenuActions {
        /// <summary>
        /// Listing whose query is adjusted by the Tag of the menu element that raised the event, so
        /// one handler serves several menu entries.
        /// </summary>
        internal static void OpenTaggedListing(object sender, System.EventArgs e) {
            // Every handler in this class starts this way and does nothing if CloseAllForms
            // returns false.
            if (!TorlevikUi._Divers.CloseAllForms()) return;
            // The sender must be a MenuElement; any other sender makes this cast throw an
            // InvalidCastException.
            TorlevikUi._BaseClasses.MenuElement __me = (TorlevikUi._BaseClasses.MenuElement)sender;
            string tag = __me.Tag.ToString();
            // Declining the confirmation ends the handler before any query is built or run.
            if (!TorlevikUi.Dialogs.AnswerYesNo(TorlevikUi._Divers.Iif_langue(
                TorlevikUi.Globals.Langue,
                StringTable.Lookup(654918),
                StringTable.Lookup(655011),
                StringTable.Lookup(655118)))) return;
            // The query text gets two Replace passes: the first swaps one looked-up fragment for
            // another, and the second swaps a prefix plus Replicate(..., 5) back to the bare
            // prefix. The other handlers prepare their SQL the same way.
            string sql = StringTable.Lookup(655215)
                .Replace(
                    StringTable.Lookup(20381),
                    StringTable.Lookup(67422))
                .Replace(
                    StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422),5),
                    StringTable.Lookup(19838));
            // When the tag equals the looked-up value 49626, the query runs unchanged. Any other
            // tag removes one fragment, writes the tag over the placeholder text 49626, and
            // replaces another fragment with the tag's first character plus a fixed suffix.
            if (tag != StringTable.Lookup(49626)) {
                // Substring(0,1) needs a tag of at least one character; an empty tag throws here.
                sql = sql
                    .Replace(
                        StringTable.Lookup(656553),
                        "")
                    .Replace(
                        StringTable.Lookup(49626),
                        tag)
                    .Replace(
                        StringTable.Lookup(656590),
                        tag.Substring(
                            0,1) + StringTable.Lookup(18102));
                }
            // The query gets three Char parameters. The first text is chosen by Iif_langue, the
            // second by Localizer.Translate from GlobalSettings.PrimaryText, and the third is a
            // pattern built from Globals.DEC_DEV_C.
            System.Data.DataSet data = TorlevikApi.Api.Zselect(
                TorlevikUi.Globals.RepData,
                sql,
                new TorlevikApi.TorlevikSqlParam[]{
                    new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(625332),TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue,
                        StringTable.Lookup(625353),
                        StringTable.Lookup(625382),
                        StringTable.Lookup(625407)),System.Data.SqlDbType.Char),
                        new TorlevikApi.TorlevikSqlParam(
                            StringTable.Lookup(656595),
                            Localizer.Translate(
                                GlobalSettings.PrimaryText,
                                StringTable.Lookup(656618),
                                StringTable.Lookup(656618),
                                StringTable.Lookup(656641)),
                                System.Data.SqlDbType.Char),
                                new TorlevikApi.TorlevikSqlParam(
                                    StringTable.Lookup(625896),
                                    StringTable.Lookup(625917)
                                    + TorlevikApi.Api.Iif(
                                        TorlevikUi.Globals.DEC_DEV_C > 0,
                                        StringTable.Lookup(19308) + TorlevikApi.Api.Replicate(
                                            StringTable.Lookup(625944),
                                            TorlevikUi.Globals.DEC_DEV_C),"")
                                ,
                                System.Data.SqlDbType.Char)
                });
            // A null DataSet from Zselect ends the handler without showing anything more.
            if (data == null) return;
            // An empty first table shows a stop message and skips the dialog, so RowTextForm is
            // only built with at least one row.
            if (data.Tables[0].Rows.Count == 0) {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(627011),
                    StringTable.Lookup(627068),
                    StringTable.Lookup(627119)));
                return;
                }
            // The title is a base text and a fixed separator, followed by one of three suffixes
            // picked by the tag. Any tag other than lookups 49507 and 49514 gets the third suffix.
            string title = TorlevikUi._Divers.Iif_langue(
                TorlevikUi.Globals.Langue,
                StringTable.Lookup(49216),
                StringTable.Lookup(49247),
                StringTable.Lookup(49272)) + StringTable.Lookup(36613);
            if (tag == StringTable.Lookup(49507)) {
                title += TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(656670),
                    StringTable.Lookup(656711),
                    StringTable.Lookup(656764));
                }
            else if (tag == StringTable.Lookup(49514)) {
                title += TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(656809),
                    StringTable.Lookup(656850),
                    StringTable.Lookup(656911));
                }
            else {
                title += TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(656966),
                    StringTable.Lookup(657005),
                    StringTable.Lookup(657062));
                }
            // The using block disposes the form once the modal ShowDialog, owned by Globals.iw,
            // returns.
            using (RowTextForm dialog = new RowTextForm(data.Tables[0],title)) {
                        dialog.ShowDialog(TorlevikUi.Globals.iw);
                    }
            }
        /// <summary>
        /// Fixed listing with no dependence on the sender. It follows OpenTaggedListing step by
        /// step, but its query and title never change, and the second parameter is translated from
        /// different texts.
        /// </summary>
        internal static void ShowQueryListing(object sender, System.EventArgs e) {
            if(!TorlevikUi._Divers.CloseAllForms()) return;
            if(!TorlevikUi.Dialogs.AnswerYesNo(
                TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(657109),
                    StringTable.Lookup(657228),
                    StringTable.Lookup(657360)))) return;
            string sql = StringTable.Lookup(657483).Replace(
                StringTable.Lookup(20381),
                StringTable.Lookup(67422)).Replace(
                    StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(
                        StringTable.Lookup(67422),5),
                        StringTable.Lookup(19838));
            // The third parameter is built as in OpenTaggedListing. When DEC_DEV_C is 0, Iif
            // yields "" and the pattern is only lookup 625917; when it is 2, the pattern gets
            // lookup 19308 plus Replicate of 625944 with count 2.
            System.Data.DataSet data = TorlevikApi.Api.Zselect(
                TorlevikUi.Globals.RepData,
                sql,
                new TorlevikApi.TorlevikSqlParam[]{
                    new TorlevikApi.TorlevikSqlParam(StringTable.Lookup(625332),TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue,
                        StringTable.Lookup(625353),
                        StringTable.Lookup(625382),
                        StringTable.Lookup(625407)),System.Data.SqlDbType.Char),
                        new TorlevikApi.TorlevikSqlParam(
                            StringTable.Lookup(656595),
                            Localizer.Translate(
                                GlobalSettings.PrimaryText,
                                StringTable.Lookup(659061),
                                StringTable.Lookup(659092),
                                StringTable.Lookup(659125)),
                                System.Data.SqlDbType.Char),
                                new TorlevikApi.TorlevikSqlParam(
                                    StringTable.Lookup(625896),
                                    StringTable.Lookup(625917)
                                    + TorlevikApi.Api.Iif(
                                        TorlevikUi.Globals.DEC_DEV_C > 0,
                                        StringTable.Lookup(19308) + TorlevikApi.Api.Replicate(
                                            StringTable.Lookup(625944),
                                            TorlevikUi.Globals.DEC_DEV_C),"")
                                ,
                                System.Data.SqlDbType.Char)
                });
            if(data==null)return;
            // The stop message for an empty result uses the same three texts as OpenTaggedListing.
            if(data.Tables[0].Rows.Count==0) {
                TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(627011),
                    StringTable.Lookup(627068),
                    StringTable.Lookup(627119)));return;
                }
            string title = TorlevikUi._Divers.Iif_langue(
                TorlevikUi.Globals.Langue,
                StringTable.Lookup(659158),
                StringTable.Lookup(659215),
                StringTable.Lookup(659270));
            using (RowTextForm dialog = new RowTextForm(data.Tables[0],title)) {
                        dialog.ShowDialog(TorlevikUi.Globals.iw);
                    }
            }

        /// <summary>
        /// Runs two stages one after the other. Each stage runs a check query, shows its rows, and
        /// asks before running a transacted statement.
        /// </summary>
        internal static void ReviewAndApplyUpdate(object sender, System.EventArgs e) {
                if (!TorlevikUi._Divers.CloseAllForms()) return;
                // The user must accept both a yes/no question and an OK/cancel question before any
                // query runs.
                if (!TorlevikUi.Dialogs.AnswerYesNo(
                    TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue,
                       StringTable.Lookup(659327),
                       StringTable.Lookup(659414),
                       StringTable.Lookup(659517)))) return;
                if (!TorlevikUi.Dialogs.AnswerOkCancel(
                    TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue,
                        StringTable.Lookup(659618), 
                        StringTable.Lookup(659826),
                        StringTable.Lookup(660016)))) return;
                string sql = StringTable.Lookup(660234).Replace(
                    StringTable.Lookup(20381),
                    StringTable.Lookup(67422)).Replace(
                        StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422),5),StringTable.Lookup(19838));
                // This check query is run with no parameters.
                System.Data.DataSet data = TorlevikApi.Api.Zselect(TorlevikUi.Globals.RepData,sql);
                if (data == null) return;

                // A stage counts as having nothing to show when there are no rows or when the
                // first row's column 616675 is an empty string. In that case a stop message is
                // shown, but the method goes on to the second stage.
                if (data.Tables[0].Rows.Count == 0 || data.Tables[0].Rows[0][StringTable.Lookup(616675)].ToString() == "") {
                    TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue,
                        StringTable.Lookup(662008),
                        StringTable.Lookup(662077),
                        StringTable.Lookup(662144)));
                } else {
                    string title = TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue, 
                        StringTable.Lookup(662207),
                        StringTable.Lookup(662250),
                        StringTable.Lookup(662291));
                    using (RowTextForm dialog = new RowTextForm(data.Tables[0],title)) {
                        dialog.ShowDialog(TorlevikUi.Globals.iw);
                    }
                    // The same yes/no question guards the writes in both stages.
                    if (TorlevikUi.Dialogs.AnswerYesNo(
                        TorlevikUi._Divers.Iif_langue(
                            TorlevikUi.Globals.Langue,
                            StringTable.Lookup(662332),
                            StringTable.Lookup(662375),
                            StringTable.Lookup(662422)))) {
                        // The second constructor argument is true in every connection this class
                        // opens. A null Connection returns from the whole method, so the second
                        // stage is skipped too.
                        using (TorlevikApi.TorlevikSqlConnection connection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true)) {
                            if (connection.Connection == null) return;
                            using (System.Data.SqlClient.SqlTransaction transaction = connection.Connection.BeginTransaction()) {
                                // The statement's second Replace pass uses a Replicate count of 8,
                                // where the check queries use 5.
                                sql = StringTable.Lookup(662467).Replace(
                                    StringTable.Lookup(20381),
                                    StringTable.Lookup(67422)).Replace(
                                        StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422),8),StringTable.Lookup(19838));
                                using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(
                                    sql,
                                    connection.Connection,
                                    transaction)) {
                                    // Commit happens only when SqlExec returns true, and the stop
                                    // message then shows text 14 chosen by Api.Iif_langue. On
                                    // false the transaction goes to SafeRollback.
                                    if (TorlevikApi.Api.SqlExec(connection, command)) {
                                        transaction.Commit();
                                        TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, 14));
                                    } else {
                                        TorlevikApi.Api.SafeRollback(transaction);
                                    }
                                }
                            }
                        }
                    }
                }
                // The second stage runs whether the first stage wrote, was declined, or found
                // nothing. It reuses the sql and data variables.
                sql = StringTable.Lookup(663647).Replace(
                    StringTable.Lookup(20381), 
                    StringTable.Lookup(67422)).Replace(
                        StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422),5),StringTable.Lookup(19838));
                data = TorlevikApi.Api.Zselect(TorlevikUi.Globals.RepData,sql);
                if(data==null)return;
                // Here an empty result returns from the method instead of just showing a message,
                // because no stage follows.
                if (data.Tables[0].Rows.Count == 0 || data.Tables[0].Rows[0][StringTable.Lookup(616675)].ToString() == "") {
                    TorlevikUi.Dialogs.Stop(TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue, 
                        StringTable.Lookup(665535),
                        StringTable.Lookup(665604),
                        StringTable.Lookup(665673)));
                    return;
                }
                string secondTitle = TorlevikUi._Divers.Iif_langue(
                    TorlevikUi.Globals.Langue,
                    StringTable.Lookup(665732),
                    StringTable.Lookup(665775),
                    StringTable.Lookup(665818));
				using (RowTextForm dialog = new RowTextForm(data.Tables[0],secondTitle)) {
				            dialog.ShowDialog(TorlevikUi.Globals.iw);
				        }
                // The second write has the same shape as the first, with statement 665871 in place
                // of 662467.
                if (TorlevikUi.Dialogs.AnswerYesNo(
                    TorlevikUi._Divers.Iif_langue(
                        TorlevikUi.Globals.Langue, 
                        StringTable.Lookup(662332),
                        StringTable.Lookup(662375),
                        StringTable.Lookup(662422)))
                ) {
                using (TorlevikApi.TorlevikSqlConnection connection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true)) {
                    if (connection.Connection == null) return;
                    using (System.Data.SqlClient.SqlTransaction transaction = connection.Connection.BeginTransaction()) {
                        sql = StringTable.Lookup(665871).Replace(
                            StringTable.Lookup(20381),
                            StringTable.Lookup(67422)).Replace(
                                StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422),8),StringTable.Lookup(19838));
                        using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(
                            sql,
                            connection.Connection,
                            transaction)) {
                            if (TorlevikApi.Api.SqlExec(connection, command)) {
                                transaction.Commit();
                                TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, 14));
                            } else {
                                TorlevikApi.Api.SafeRollback(transaction);
                            }
                        }
                    }
                }
            }
            }
            
            /// <summary>
            /// Collects a sequence, a value looked up from it, a pair of periods and an amount, and
            /// writes them in one parameterized command.
            /// </summary>
            internal static void PostPeriodAdjustment(object sender, System.EventArgs e) {
                if (!TorlevikUi._Divers.CloseAllForms()) return;
                // The prompt text is filled through string.Format from the Globals.Params entry at
                // key 667383.
                string sequence = TorlevikUi.Dialogs.AskSeqOneType(
                    TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(36652),
                    StringTable.Lookup(667217), 
                    StringTable.Lookup(36720)), 
                    string.Format(
                        StringTable.Lookup(667258),
                        TorlevikUi.Globals.Params[StringTable.Lookup(667383)]));
                // A null or empty sequence means the dialog was left without a value, so the
                // handler stops.
                if (string.IsNullOrEmpty(sequence)) return;
                // The sequence is the key passed to xLookUpString. The result is trimmed at the
                // end, so a value made only of trailing spaces counts as not found.
                string lookedUpValue = TorlevikController.xFunctions.xLookUpString(
                    StringTable.Lookup(535935), 
                    StringTable.Lookup(667404),
                    sequence,
                    StringTable.Lookup(667419)).TrimEnd();
                if (lookedUpValue == "") {
                    TorlevikUi.Dialogs.Stop(
                        TorlevikUi._Divers.Iif_langue(
                            TorlevikUi.Globals.Langue,
                            StringTable.Lookup(667432),
                            StringTable.Lookup(667491),
                            StringTable.Lookup(667546)));
                    return;
                }
                // AskPeriods returns null when cancelled. Otherwise entries 0 and 1 are read
                // below, so the array must hold at least two items.
                TorlevikUi._Dialogs.DialogAskComboRet[] periods = TorlevikUi.Dialogs.AskPeriods(TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue,
                    StringTable.Lookup(667601),
                    StringTable.Lookup(667696), StringTable.Lookup(667793)));
                if (periods == null) return;
                // AskDouble is given a default of 0 and the PictCpta format. It returns
                // double.MinValue to mean no amount, so 0 is still a valid amount.
                double amount = TorlevikUi.Dialogs.AskDouble(
                    TorlevikUi._Divers.Iif_langue(TorlevikUi.Globals.Langue, StringTable.Lookup(667912),
                    StringTable.Lookup(667947), StringTable.Lookup(667974)),0, TorlevikUi.Globals.PictCpta);
                if (amount == double.MinValue) return;
                string sql = StringTable.Lookup(668005).Replace(
                    StringTable.Lookup(20381),
                    StringTable.Lookup(67422)).Replace(
                        StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422),5),StringTable.Lookup(19838));
                // Nothing is written until all inputs are gathered, so cancelling any dialog above
                // leaves the database untouched.
                using (TorlevikApi.TorlevikSqlConnection connection = new TorlevikApi.TorlevikSqlConnection(TorlevikUi.Globals.RepData, true)) {
                    if (connection.Connection == null) return;
                    using (System.Data.SqlClient.SqlTransaction transaction = connection.Connection.BeginTransaction()) {
                        using (System.Data.SqlClient.SqlCommand command = new System.Data.SqlClient.SqlCommand(
                            sql,
                            connection.Connection,
                            transaction)) {
                            // Every parameter except the amount is forced to SqlDbType.Char after
                            // AddWithValue.
                            command.Parameters.AddWithValue(StringTable.Lookup(671091),sequence).SqlDbType=System.Data.SqlDbType.Char;
                            command.Parameters.AddWithValue(StringTable.Lookup(650044),lookedUpValue).SqlDbType=System.Data.SqlDbType.Char;
                            command.Parameters.AddWithValue(StringTable.Lookup(671108),periods[0].Id).SqlDbType=System.Data.SqlDbType.Char;
                            command.Parameters.AddWithValue(StringTable.Lookup(671129),periods[1].Id).SqlDbType=System.Data.SqlDbType.Char;
                            // The amount is rounded to DEC_DEV_C decimals; for example 12.3456
                            // with DEC_DEV_C of 2 is sent as 12.35. No SqlDbType is set, so
                            // AddWithValue infers it from the double.
                            command.Parameters.AddWithValue(StringTable.Lookup(671150),System.Math.Round(amount,TorlevikUi.Globals.DEC_DEV_C));
                            // Commits and shows message 14 on success. Otherwise SafeRollback
                            // undoes everything this command wrote.
                            if (TorlevikApi.Api.SqlExec(connection, command)) {
                                transaction.Commit();
                                TorlevikUi.Dialogs.Stop(TorlevikApi.Api.Iif_langue(TorlevikUi.Globals.Langue, 14));
                            } else {
                                TorlevikApi.Api.SafeRollback(transaction);
                            }
                        }
                    }
                }
            }
        }
    }
