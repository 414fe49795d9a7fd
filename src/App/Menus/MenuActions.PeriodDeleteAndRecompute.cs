/*
 * Lets the user pick a date range and an optional period, then runs one SQL command on the data
 * repository inside a transaction. The two handlers share one flow: ConfirmPreconditions and an
 * access check, then the PeriodPickerForm dialog, a confirmation worded by whether a period was
 * chosen, a connection, a wait window, then execution. HandleDeleteRange gets its command text
 * from BuildDeleteFilter, while HandleUpdateRange builds its text inline from many of the same
 * string-table fragments. Fragments are chosen by two Globals.Params flags, by whether
 * Globals.TorlevikAppl is Lavenir or MDC (which adds GetParamFilter's fragment) and by the period
 * choice. On success the transaction commits and a message is shown; otherwise it is rolled back.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using TorlevikApi;
using TorlevikComponents;
using TorlevikUi;
using TorlevikUi.Wait;
namespace App.Menus
{
    internal static partial class MenuActions
    {
        /// <summary>
        /// Event handler whose sender and event arguments are unused; every refusal or cancellation
        /// returns silently without touching the database.
        /// </summary>
        internal static void HandleDeleteRange(object sender, EventArgs e)
        {
            // Short-circuit order means the access check runs only after the user has passed all
            // three ConfirmPreconditions dialogs.
            if (!ConfirmPreconditions() || !_Divers.CheckAccess())
            {
                return;
            }
            var text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(682786), StringTable.Lookup(682970), StringTable.Lookup(683136));
            using (var form = new PeriodPickerForm(text))
            {
                form.ShowDialog(Globals.iw);
                if (form.DialogResult != DialogResult.OK)
                {
                    return;
                }
                // An empty SelectedValue string means "no period"; the two confirmations differ
                // only in that this one passes the period's display text as a third format
                // argument.
                if (form.PeriodCombo.SelectedValue.ToString() != "" && !Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(683292), StringTable.Lookup(683502), StringTable.Lookup(683700)), form.StartDate.Value.ToShortDateString(), form.EndDate.Value.ToShortDateString(), form.PeriodCombo.Text)))
                {
                    return;
                }
                if (form.PeriodCombo.SelectedValue.ToString() == "" && !Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(683888), StringTable.Lookup(684088), StringTable.Lookup(684288)), form.StartDate.Value.ToShortDateString(), form.EndDate.Value.ToShortDateString())))
                {
                    return;
                }
                using (var torlevikSqlConnection = new TorlevikSqlConnection(Globals.RepData, true))
                {
                    // When the connection could not be opened the method returns before the wait
                    // window is shown, so nothing is left to clear.
                    if (torlevikSqlConnection.Connection == null)
                    {
                        return;
                    }
                    WaitStatic.WaitWindow(Api.Iif_langue(Globals.Langue, 6));
                    using (var sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                    {
                        // withSelection is true exactly when a period was chosen, so the period
                        // fragments and the period parameter added below appear together;
                        // replacements are not applied here.
                        using (var sqlCommand = new SqlCommand(BuildDeleteFilter(form.PeriodCombo.SelectedValue.ToString() != "", false), torlevikSqlConnection.Connection, sqlTransaction))
                        {
                            // CommandTimeout is in seconds, so the form's threshold value bounds
                            // how long the statement may run before the call fails.
                            sqlCommand.CommandTimeout = form.ThresholdInput.Value;
                            // Four parameters are possible: this one, the start and end dates, and
                            // the period code, which is added only when the period fragments are
                            // in the text.
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682591), Globals.DEC_DEV_B);
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682612), form.StartDate.Value);
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682627), form.EndDate.Value);
                            if (form.PeriodCombo.SelectedValue.ToString() != "")
                            {
                                // The period value is sent typed as Char instead of the type
                                // AddWithValue would infer from the object.
                                sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682642), form.PeriodCombo.SelectedValue).SqlDbType = SqlDbType.Char;
                            }
                            // WaitClear runs in both branches, so the wait window is removed
                            // whether the statement succeeded or was rolled back.
                            if (Api.SqlExec(sqlCommand))
                            {
                                sqlTransaction.Commit();
                                WaitStatic.WaitClear();
                                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(682655), StringTable.Lookup(682696), StringTable.Lookup(682749)));
                            }
                            else
                            {
                                Api.SafeRollback(sqlTransaction);
                                WaitStatic.WaitClear();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the SQL text by appending fragments in a fixed order: a head, an optional period
        /// fragment, a body, two flag-driven fragments, a period fragment, an application-specific
        /// block, then a closing fragment. withSelection adds period fragments at three points,
        /// which must stay in step with the period parameter the caller adds.
        /// </summary>
        private static string BuildDeleteFilter(bool withSelection, bool applyReplacements)
        {
            string text = StringTable.Lookup(684478);
            if (withSelection)
            {
                text += StringTable.Lookup(685346);
            }
            text += StringTable.Lookup(685407);
            // Both flags are compared with the same string-table value; each adds its own fragment
            // independently, so zero, one or both may appear.
            if (Globals.Params[StringTable.Lookup(539176)] == StringTable.Lookup(18551))
            {
                text += StringTable.Lookup(686079);
            }
            if (Globals.Params[StringTable.Lookup(539195)] == StringTable.Lookup(18551))
            {
                text += StringTable.Lookup(686134);
            }
            if (withSelection)
            {
                text += StringTable.Lookup(686181);
            }
            // Applications other than Lavenir and MDC get a fixed fragment; those two get a block
            // built around GetParamFilter's result.
            if (Globals.TorlevikAppl != TorlevikAppl.Lavenir && Globals.TorlevikAppl != TorlevikAppl.MDC)
            {
                text += StringTable.Lookup(686226);
                if (withSelection)
                {
                    text += StringTable.Lookup(686181);
                }
            }
            else
            {
                // Fragment 687608 closes the GetParamFilter block here and in HandleUpdateRange,
                // so the two texts share that structure.
                text = text + StringTable.Lookup(686666) + GetParamFilter() + StringTable.Lookup(687608);
                if (withSelection)
                {
                    text += StringTable.Lookup(687882);
                }
            }
            text += StringTable.Lookup(687943);
            if (applyReplacements)
            {
                // The four Replace calls run in sequence on the whole text, each replacing every
                // occurrence, so a later search string also sees text produced by an earlier
                // replacement.
                text = text.Replace(StringTable.Lookup(690347), StringTable.Lookup(690358)).Replace(StringTable.Lookup(690377), StringTable.Lookup(690390)).Replace(StringTable.Lookup(690411), StringTable.Lookup(690430)).Replace(StringTable.Lookup(690457), StringTable.Lookup(690601));
            }
            return text;
        }
        /// <summary>
        /// Follows the same confirmation and transaction flow as HandleDeleteRange but assembles
        /// the command text inline and binds no DEC_DEV_B parameter.
        /// </summary>
        internal static void HandleUpdateRange(object sender, EventArgs e)
        {
            if (!ConfirmPreconditions() || !_Divers.CheckAccess())
            {
                return;
            }
            var text = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(690815), StringTable.Lookup(690967), StringTable.Lookup(691131));
            using (var form = new PeriodPickerForm(text))
            {
                form.ShowDialog(Globals.iw);
                if (form.DialogResult != DialogResult.OK)
                {
                    return;
                }
                if (form.PeriodCombo.SelectedValue.ToString() != "" && !Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(691285), StringTable.Lookup(691463), StringTable.Lookup(691659)), form.StartDate.Value.ToShortDateString(), form.EndDate.Value.ToShortDateString(), form.PeriodCombo.Text)))
                {
                    return;
                }
                if (form.PeriodCombo.SelectedValue.ToString() == "" && !Dialogs.AnswerYesNo(string.Format(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(691845), StringTable.Lookup(692013), StringTable.Lookup(692211)), form.StartDate.Value.ToShortDateString(), form.EndDate.Value.ToShortDateString())))
                {
                    return;
                }
                using (var torlevikSqlConnection = new TorlevikSqlConnection(Globals.RepData, true))
                {
                    if (torlevikSqlConnection.Connection == null)
                    {
                        return;
                    }
                    WaitStatic.WaitWindow(Api.Iif_langue(Globals.Langue, 6));
                    using (var sqlTransaction = torlevikSqlConnection.Connection.BeginTransaction())
                    {
                        // The command starts with empty text and is filled in step by step below,
                        // since its content depends on the application kind and the period choice.
                        using (var sqlCommand = new SqlCommand("", torlevikSqlConnection.Connection, sqlTransaction))
                        {
                            sqlCommand.CommandTimeout = form.ThresholdInput.Value;
                            sqlCommand.CommandText = StringTable.Lookup(692399);
                            // For Lavenir and MDC the text opens with a block containing
                            // GetParamFilter's fragment, with an extra fragment when a period was
                            // chosen; other applications get a fixed fragment later instead.
                            if (Globals.TorlevikAppl == TorlevikAppl.Lavenir || Globals.TorlevikAppl == TorlevikAppl.MDC)
                            {
                                sqlCommand.CommandText = sqlCommand.CommandText + StringTable.Lookup(692458) + GetParamFilter() + StringTable.Lookup(687608);
                                if (form.PeriodCombo.SelectedValue.ToString() != "")
                                {
                                    sqlCommand.CommandText += StringTable.Lookup(687882);
                                }
                                sqlCommand.CommandText += StringTable.Lookup(693288);
                            }
                            // Parameters may be added before the text is complete because
                            // SqlCommand binds them by name only at execution.
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682612), form.StartDate.Value);
                            sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682627), form.EndDate.Value);
                            sqlCommand.CommandText += StringTable.Lookup(693395);
                            if (Globals.TorlevikAppl != TorlevikAppl.Lavenir && Globals.TorlevikAppl != TorlevikAppl.MDC)
                            {
                                sqlCommand.CommandText += StringTable.Lookup(693689);
                            }
                            sqlCommand.CommandText += StringTable.Lookup(693720);
                            // The same two Params flags and fragments as in BuildDeleteFilter are
                            // appended here, after the application-specific parts.
                            if (Globals.Params[StringTable.Lookup(539176)] == StringTable.Lookup(18551))
                            {
                                sqlCommand.CommandText += StringTable.Lookup(686079);
                            }
                            if (Globals.Params[StringTable.Lookup(539195)] == StringTable.Lookup(18551))
                            {
                                sqlCommand.CommandText += StringTable.Lookup(686134);
                            }
                            // Period fragment and Char-typed period parameter are added together
                            // so a placeholder is never left without a value.
                            if (form.PeriodCombo.SelectedValue.ToString() != "")
                            {
                                sqlCommand.CommandText += StringTable.Lookup(686181);
                                sqlCommand.Parameters.AddWithValue(StringTable.Lookup(682642), form.PeriodCombo.SelectedValue).SqlDbType = SqlDbType.Char;
                            }
                            sqlCommand.CommandText += StringTable.Lookup(693970);
                            if (Api.SqlExec(sqlCommand))
                            {
                                sqlTransaction.Commit();
                                WaitStatic.WaitClear();
                                // Reuses the same success message identifiers as the delete
                                // handler.
                                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(682655), StringTable.Lookup(682696), StringTable.Lookup(682749)));
                            }
                            else
                            {
                                Api.SafeRollback(sqlTransaction);
                                WaitStatic.WaitClear();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns a filter fragment selected by the value stored under one Params key; the
        /// ContainsKey check makes a missing key yield the default fragment instead of indexing a
        /// missing entry. For example, when the key holds the value from 76100 the result is
        /// fragment 695045, and when it holds any other unlisted value the result is 695038.
        /// </summary>
        private static string GetParamFilter()
        {
            if (!Globals.Params.ContainsKey(StringTable.Lookup(50508)))
            {
                return StringTable.Lookup(695038);
            }
            if (Globals.Params[StringTable.Lookup(50508)] == StringTable.Lookup(76100))
            {
                return StringTable.Lookup(695045);
            }
            if (Globals.Params[StringTable.Lookup(50508)] == StringTable.Lookup(539576))
            {
                return StringTable.Lookup(695050);
            }
            return StringTable.Lookup(695038);
        }
        /// <summary>
        /// Shows a notice, then asks two yes/no questions; returns true only when the user answers
        /// yes to both. The second question joins a message, a separator fragment and the same
        /// translated text used in the first question.
        /// </summary>
        private static bool ConfirmPreconditions()
        {
            Dialogs.Stop(_Divers.Iif_langue(GlobalSettings.PrimaryText, StringTable.Lookup(202003), StringTable.Lookup(202363), StringTable.Lookup(202755)));
            if (!Dialogs.AnswerYesNo(Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(203187), StringTable.Lookup(203208), StringTable.Lookup(203235))))
            {
                return false;
            }
            return Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(695055), StringTable.Lookup(695172), StringTable.Lookup(695295)) + StringTable.Lookup(19838) + Localizer.Translate(GlobalSettings.PrimaryText, StringTable.Lookup(203187), StringTable.Lookup(203208), StringTable.Lookup(203235)));
        }
    }
}
