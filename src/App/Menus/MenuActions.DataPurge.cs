/*
 * Runs a two-part database purge from a menu event. The optional first part, after a yes/no
 * prompt, runs one stored command in its own transaction, commits it and shows one of two messages
 * chosen by a boolean column in the result. The second part always follows. It opens a fresh
 * connection and one transaction, stops if a guard query returns any rows, then asks for a pair of
 * Int64 values used as a range. It then walks four stages that each select rows in that range,
 * show them, and on confirmation execute changes. Everything is committed together only at the
 * very end, and any failed query or execution rolls back all stages and returns.
 */
namespace App.Menus
{
    using TorlevikApi;
    using TorlevikUi;
    using System;
    using System.Data;
    using System.Data.SqlClient;

    internal static partial class MenuActions
    {
        /// <summary>
        /// Event-handler signature so it can be wired to a menu item; sender and e are not read.
        /// All work uses Globals.RepData connections, and every user-facing text goes through
        /// StringTable.Lookup plus _Divers.Iif_langue with Globals.Langue.
        /// </summary>
        internal static void RunDataPurge(object sender, EventArgs e)
        {
            // Both parts need every form closed first. If CloseAllForms returns false, the handler
            // exits before any connection is opened, so neither part runs.
            if (!_Divers.CloseAllForms())
            {
                return;
            }
            // Declining this prompt only skips the first part. Control falls through to the second
            // part at the using block below either way.
            if (Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(627344), StringTable.Lookup(627401), StringTable.Lookup(627492))))
            {
                // The command text is taken from the string table and normalised. Every occurrence
                // of one table string is replaced by another, then table string 19838 followed by
                // Api.Replicate of the replacement five times is collapsed back to just 19838. The
                // same pattern recurs below with counts 8 and 10.
                string cmdTxt = StringTable.Lookup(627573).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
                // The second constructor argument is passed as true. The connection is owned by
                // this using block and is separate from the one opened for the second part.
                using (TorlevikSqlConnection torlevikConnection = new TorlevikSqlConnection(Globals.RepData, true))
                {
                    // A null Connection ends the whole handler, not only the first part, because
                    // this is a return rather than a skip to the second part.
                    if (torlevikConnection.Connection == null)
                    {
                        return;
                    }
                    using (SqlTransaction trans = torlevikConnection.Connection.BeginTransaction())
                    {
                        // The command is bound to the transaction so the query runs inside it. It
                        // is created outside a using block, so the finally below is what disposes
                        // it.
                        SqlCommand cmd = new SqlCommand(cmdTxt, torlevikConnection.Connection, trans);
                        try
                        {
                            // A null DataSet from Zselect is the failure signal here and leads to
                            // rollback. No exception handling is done beyond disposal.
                            DataSet ds = Api.Zselect(torlevikConnection.Connection, cmd);
                            if (ds != null)
                            {
                                // The commit happens before the result is inspected, so the
                                // outcome is kept whichever message is shown next.
                                trans.Commit();
                                // Reads the first row of the first table and converts the column
                                // named by table string 19311 to bool. True and false each select
                                // a different stop message.
                                if (Convert.ToBoolean(ds.Tables[0].Rows[0][StringTable.Lookup(19311)]))
                                {
                                    Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(628973), StringTable.Lookup(629028), StringTable.Lookup(629101)));
                                }
                                else
                                {
                                    Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(629164), StringTable.Lookup(629223), StringTable.Lookup(629298)));
                                }
                            }
                            else
                            {
                                // The rollback is the only handling for a null result. No message
                                // is shown, and the second part still runs afterwards.
                                Api.SafeRollback(trans);
                            }
                        }
                        finally
                        {
                            if (cmd != null)
                            {
                                cmd.Dispose();
                            }
                        }
                    }
                }
            }
            // Opens a new connection for the second part. A null Connection returns silently with
            // nothing started.
            using (TorlevikSqlConnection torlevikConnection = new TorlevikSqlConnection(Globals.RepData, true))
            {
                if (torlevikConnection.Connection == null)
                {
                    return;
                }
                // One transaction spans the guard query and all four stages. It is committed only
                // at the end of the block, so an early return that rolls back also undoes earlier
                // stages that already executed. Disposing an uncommitted SqlTransaction rolls it
                // back as well.
                using (SqlTransaction trans = torlevikConnection.Connection.BeginTransaction())
                {
                    string str4 = StringTable.Lookup(629363);
                    // cmd2 is reused for every query and execution below. Each step rewrites
                    // CommandText and clears Parameters so values from the previous step do not
                    // leak in.
                    using (SqlCommand cmd2 = new SqlCommand(str4, torlevikConnection.Connection, trans))
                    {
                        cmd2.Parameters.Clear();
                        DataSet ds2 = Api.Zselect(torlevikConnection.Connection, cmd2);
                        if (ds2 == null)
                        {
                            Api.SafeRollback(trans);
                            return;
                        }
                        else
                        {
                            // The guard query must return zero rows to continue. Any row rolls
                            // back, shows a stop message and ends the handler before the range is
                            // asked for.
                            if (ds2.Tables[0].Rows.Count > 0)
                            {
                                Api.SafeRollback(trans);
                                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(629921), StringTable.Lookup(630016), StringTable.Lookup(630129)));
                                return;
                            }
                            else
                            {
                                string str5;
                                // Both values of the pair are given 1L and 0x2540be3ffL as bounds.
                                // range[0] and range[1] become the two range parameters of every
                                // stage below.
                                long[] range = Dialogs.AskInt64s(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(630256), StringTable.Lookup(630367), StringTable.Lookup(630476)), 1L, 0x2540be3ffL, 1L, 0x2540be3ffL);
                                // A null array makes the handler roll back and exit, so no stage
                                // runs.
                                if (range == null)
                                {
                                    Api.SafeRollback(trans);
                                    return;
                                }
                                else
                                {
                                    // Only the second value is clamped, to one below the bound
                                    // passed to the dialog. For example, entering 0x2540be3ff
                                    // gives 0x2540be3fe, while any smaller value is kept as
                                    // entered.
                                    if (range[1] > 0x2540be3feL)
                                    {
                                        range[1] = 0x2540be3feL;
                                    }
                                    // Stage one clears the parameters left from the guard query
                                    // before Zselect is given the two range parameters.
                                    cmd2.Parameters.Clear();
                                    cmd2.CommandText = StringTable.Lookup(630628).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 8), StringTable.Lookup(19838));
                                    // Zselect runs cmd2, which carries the transaction, with the
                                    // two range values under the names from table strings 632554
                                    // and 632581. Those same names are reused by every later
                                    // select and execution.
                                    DataSet zselectSQL = Api.Zselect(torlevikConnection.Connection, cmd2, new TorlevikSqlParam(StringTable.Lookup(632554), range[0]), new TorlevikSqlParam(StringTable.Lookup(632581), range[1]));
                                    if (zselectSQL == null)
                                    {
                                        Api.SafeRollback(trans);
                                        return;
                                    }
                                    else
                                    {
                                        // An empty selection shows a message but does not end the
                                        // handler. Control continues to stage two, and the same
                                        // holds for every stage.
                                        if (zselectSQL.Tables[0].Rows.Count == 0)
                                        {
                                            Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(632608), StringTable.Lookup(632677), StringTable.Lookup(632770)));
                                        }
                                        else
                                        {
                                            // The dialog title joins a language-chosen label with
                                            // both range values between table strings 19569 and
                                            // 19773. For a range of 1 to 500 it reads label, then
                                            // 1, then 19569, then 500, then 19773.
                                            str5 = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(632851), StringTable.Lookup(632898), StringTable.Lookup(632969)) + range[0].ToString() + StringTable.Lookup(19569) + range[1].ToString() + StringTable.Lookup(19773);
                                            // The form is shown modally over Globals.iw and
                                            // disposed as soon as it closes, before the
                                            // confirmation question is asked.
                                            using (RowTextForm frm = new RowTextForm(zselectSQL.Tables[0], str5))
                                            {
                                                frm.ShowDialog(Globals.iw);
                                            }
                                            if (Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(633032), StringTable.Lookup(633079), StringTable.Lookup(633136))))
                                            {
                                                // Stage one's change uses the same replacement chain
                                                // as before, with ten repeats. Parameters are
                                                // cleared and re-added with AddWithValue because
                                                // SqlExec is given the command directly rather than
                                                // a parameter list.
                                                cmd2.CommandText = StringTable.Lookup(633183).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 10), StringTable.Lookup(19838));
                                                cmd2.Parameters.Clear();
                                                cmd2.Parameters.AddWithValue(StringTable.Lookup(632554), range[0]);
                                                cmd2.Parameters.AddWithValue(StringTable.Lookup(632581), range[1]);
                                                // SqlExec receives the wrapper connection and cmd2,
                                                // which still carries the transaction, so the change
                                                // stays uncommitted until the final Commit. A false
                                                // return rolls back and ends the handler, and later
                                                // stages do not run.
                                                if (Api.SqlExec(torlevikConnection, cmd2))
                                                {
                                                    // A success message from Api.Iif_langue with index
                                                    // 14 is shown. Nothing is committed yet at this
                                                    // point.
                                                    Dialogs.Stop(Api.Iif_langue(Globals.Langue, 14));
                                                }
                                                else
                                                {
                                                    Api.SafeRollback(trans);
                                                    return;
                                                }
                                            }
                                        }
                                        // Stage two repeats stage one's pattern with its own
                                        // select and change texts and the same two range
                                        // parameters. It runs whether stage one was empty,
                                        // declined or executed.
                                        cmd2.Parameters.Clear();
                                        cmd2.CommandText = StringTable.Lookup(636507).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 8), StringTable.Lookup(19838));
                                        zselectSQL = Api.Zselect(torlevikConnection.Connection, cmd2, new TorlevikSqlParam(StringTable.Lookup(632554), range[0]), new TorlevikSqlParam(StringTable.Lookup(632581), range[1]));
                                        if (zselectSQL == null)
                                        {
                                            Api.SafeRollback(trans);
                                            return;
                                        }
                                        else
                                        {
                                            if (zselectSQL.Tables[0].Rows.Count == 0)
                                            {
                                                Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(638195), StringTable.Lookup(638264), StringTable.Lookup(638353)));
                                            }
                                            else
                                            {
                                                str5 = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(638444), StringTable.Lookup(638491), StringTable.Lookup(638558)) + range[0].ToString() + StringTable.Lookup(19569) + range[1].ToString() + StringTable.Lookup(19773);
                                                using (RowTextForm frm = new RowTextForm(zselectSQL.Tables[0], str5))
                                                {
                                                    frm.ShowDialog(Globals.iw);
                                                }
                                                if (Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(638625), StringTable.Lookup(638672), StringTable.Lookup(638727))))
                                                {
                                                    cmd2.CommandText = StringTable.Lookup(638774).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 10), StringTable.Lookup(19838));
                                                    cmd2.Parameters.Clear();
                                                    cmd2.Parameters.AddWithValue(StringTable.Lookup(632554), range[0]);
                                                    cmd2.Parameters.AddWithValue(StringTable.Lookup(632581), range[1]);
                                                    if (Api.SqlExec(torlevikConnection, cmd2))
                                                    {
                                                        Dialogs.Stop(Api.Iif_langue(Globals.Langue, 14));
                                                    }
                                                    else
                                                    {
                                                        Api.SafeRollback(trans);
                                                        return;
                                                    }
                                                }
                                            }
                                            // Stage three selects with five parameters, and stage
                                            // four passes the same five. They are the two range
                                            // values, a Char value chosen by Globals.Langue, the
                                            // Globals.Params entry under key 625881 as Char, and a
                                            // Char built from string 625917.
                                            cmd2.Parameters.Clear();
                                            cmd2.CommandText = StringTable.Lookup(644980).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 8), StringTable.Lookup(19838));
                                            // The fifth parameter appends table string 19308 and
                                            // Globals.DEC_DEV_C copies of 625944 only when
                                            // DEC_DEV_C is positive, otherwise nothing. With
                                            // DEC_DEV_C = 2 it gets 19308 plus two copies, and
                                            // with 0 it is just 625917.
                                            zselectSQL = Api.Zselect(torlevikConnection.Connection, cmd2, new TorlevikSqlParam(StringTable.Lookup(632554), range[0]), new TorlevikSqlParam(StringTable.Lookup(632581), range[1]), new TorlevikSqlParam(StringTable.Lookup(625332), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(625353), StringTable.Lookup(625382), StringTable.Lookup(625407)), SqlDbType.Char), new TorlevikSqlParam(StringTable.Lookup(625864), Globals.Params[StringTable.Lookup(625881)], SqlDbType.Char), new TorlevikSqlParam(StringTable.Lookup(625896), StringTable.Lookup(625917) + Api.Iif((Globals.DEC_DEV_C > 0), StringTable.Lookup(19308) + Api.Replicate(StringTable.Lookup(625944), Globals.DEC_DEV_C), ""), SqlDbType.Char));
                                            if (zselectSQL == null)
                                            {
                                                Api.SafeRollback(trans);
                                                return;
                                            }
                                            else
                                            {
                                                if (zselectSQL.Tables[0].Rows.Count == 0)
                                                {
                                                    Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(648378), StringTable.Lookup(648443), StringTable.Lookup(648536)));
                                                }
                                                else
                                                {
                                                    str5 = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(648621), StringTable.Lookup(648664), StringTable.Lookup(648735)) + range[0].ToString() + StringTable.Lookup(19569) + range[1].ToString() + StringTable.Lookup(19773);
                                                    using (RowTextForm frm = new RowTextForm(zselectSQL.Tables[0], str5))
                                                    {
                                                        frm.ShowDialog(Globals.iw);
                                                    }
                                                    if (Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(648802), StringTable.Lookup(648899), StringTable.Lookup(649024))))
                                                    {
                                                        // Stage three changes row by row rather than with
                                                        // one command. The progress bar is sized to every
                                                        // returned row, including rows skipped below.
                                                        Progress.ProgressCreate(zselectSQL.Tables[0].Rows.Count);
                                                        foreach (DataRow row in zselectSQL.Tables[0].Rows)
                                                        {
                                                            // The increment comes before the prefix test, so
                                                            // rows skipped by continue still advance the bar and
                                                            // it reaches the full count.
                                                            Progress.ProgressIncrement(1);
                                                            // CommandText is reset to the shared base text on
                                                            // every row. This matters because the branches below
                                                            // append to it, and appends would otherwise pile up
                                                            // across rows.
                                                            cmd2.CommandText = StringTable.Lookup(649123);
                                                            string str6 = row[StringTable.Lookup(616675)].ToString();
                                                            // The value of column 616675 picks the middle part
                                                            // of the command by prefix. Prefixes are tested in
                                                            // order 649283, 37113, then 299, and the first match
                                                            // wins.
                                                            if (str6.StartsWith(StringTable.Lookup(649283)))
                                                            {
                                                                cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(649286);
                                                            }
                                                            else
                                                            {
                                                                if (str6.StartsWith(StringTable.Lookup(37113)))
                                                                {
                                                                    cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(649544);
                                                                }
                                                                else if (str6.StartsWith(StringTable.Lookup(299)))
                                                                {
                                                                    cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(649760);
                                                                }
                                                                else
                                                                {
                                                                    // A value matching none of the three prefixes is
                                                                    // skipped with no command run for it.
                                                                    continue;
                                                                }
                                                            }
                                                            // Every matched row gets the same tail appended
                                                            // after its prefix-specific middle part.
                                                            cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(649976);
                                                            cmd2.Parameters.Clear();
                                                            // The value must be at least 23 characters long.
                                                            // Characters 13 to 22, trimmed, become a BigInt
                                                            // parameter, and characters 2 to 11, untrimmed,
                                                            // become a Char parameter. The first two characters
                                                            // and character 12 are not read.
                                                            cmd2.Parameters.AddWithValue(StringTable.Lookup(650025), str6.Substring(13, 10).Trim()).SqlDbType = SqlDbType.BigInt;
                                                            cmd2.Parameters.AddWithValue(StringTable.Lookup(650044), str6.Substring(2, 10)).SqlDbType = SqlDbType.Char;
                                                            // A failed execution rolls back everything done so
                                                            // far in all stages and removes the progress bar
                                                            // before returning.
                                                            if (!Api.SqlExec(torlevikConnection, cmd2))
                                                            {
                                                                Api.SafeRollback(trans);
                                                                Progress.ProgressDestroy();
                                                                return;
                                                            }
                                                        }
                                                        // The progress bar is removed only after all rows
                                                        // are processed. The success message still means the
                                                        // changes are pending until the final Commit.
                                                        Progress.ProgressDestroy();
                                                        Dialogs.Stop(Api.Iif_langue(Globals.Langue, 14));
                                                    }
                                                }
                                                // Stage four runs the same query and loop shape as
                                                // stage three with its own texts. Its select takes
                                                // the identical five parameters.
                                                cmd2.Parameters.Clear();
                                                cmd2.CommandText = StringTable.Lookup(650059).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 8), StringTable.Lookup(19838));
                                                zselectSQL = Api.Zselect(torlevikConnection.Connection, cmd2, new TorlevikSqlParam(StringTable.Lookup(632554), range[0]), new TorlevikSqlParam(StringTable.Lookup(632581), range[1]), new TorlevikSqlParam(StringTable.Lookup(625332), _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(625353), StringTable.Lookup(625382), StringTable.Lookup(625407)), SqlDbType.Char), new TorlevikSqlParam(StringTable.Lookup(625864), Globals.Params[StringTable.Lookup(625881)], SqlDbType.Char), new TorlevikSqlParam(StringTable.Lookup(625896), StringTable.Lookup(625917) + Api.Iif((Globals.DEC_DEV_C > 0), StringTable.Lookup(19308) + Api.Replicate(StringTable.Lookup(625944), Globals.DEC_DEV_C), ""), SqlDbType.Char));
                                                if (zselectSQL == null)
                                                {
                                                    Api.SafeRollback(trans);
                                                    return;
                                                }
                                                else
                                                {
                                                    if (zselectSQL.Tables[0].Rows.Count == 0)
                                                    {
                                                        Dialogs.Stop(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(653463), StringTable.Lookup(653534), StringTable.Lookup(653635)));
                                                    }
                                                    else
                                                    {
                                                        str5 = _Divers.Iif_langue(Globals.Langue, StringTable.Lookup(653720), StringTable.Lookup(653769), StringTable.Lookup(653848)) + range[0].ToString() + StringTable.Lookup(19569) + range[1].ToString() + StringTable.Lookup(19773);
                                                        using (RowTextForm frm = new RowTextForm(zselectSQL.Tables[0], str5))
                                                        {
                                                            frm.ShowDialog(Globals.iw);
                                                        }
                                                        if (Dialogs.AnswerYesNo(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(653915), StringTable.Lookup(654006), StringTable.Lookup(654123))))
                                                        {
                                                            Progress.ProgressCreate(zselectSQL.Tables[0].Rows.Count);
                                                            foreach (DataRow row in zselectSQL.Tables[0].Rows)
                                                            {
                                                                Progress.ProgressIncrement(1);
                                                                // Same per-row reset as stage three. The middle
                                                                // parts differ from stage three's, while the base
                                                                // text and tail are shared.
                                                                cmd2.CommandText = StringTable.Lookup(649123);
                                                                string str7 = row[StringTable.Lookup(616675)].ToString();
                                                                // Prefix order and first-match rule are as in stage
                                                                // three. Unmatched values are skipped but still
                                                                // counted on the progress bar.
                                                                if (str7.StartsWith(StringTable.Lookup(649283)))
                                                                {
                                                                    cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(654222);
                                                                }
                                                                else
                                                                {
                                                                    if (str7.StartsWith(StringTable.Lookup(37113)))
                                                                    {
                                                                        cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(654482);
                                                                    }
                                                                    else if (str7.StartsWith(StringTable.Lookup(299)))
                                                                    {
                                                                        cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(654700);
                                                                    }
                                                                    else
                                                                    {
                                                                        continue;
                                                                    }
                                                                }
                                                                cmd2.CommandText = cmd2.CommandText + StringTable.Lookup(649976);
                                                                cmd2.Parameters.Clear();
                                                                // Same offsets as stage three, so each value again
                                                                // needs at least 23 characters.
                                                                cmd2.Parameters.AddWithValue(StringTable.Lookup(650025), str7.Substring(13, 10).Trim()).SqlDbType = SqlDbType.BigInt;
                                                                cmd2.Parameters.AddWithValue(StringTable.Lookup(650044), str7.Substring(2, 10)).SqlDbType = SqlDbType.Char;
                                                                // A failure here also undoes stages one to three,
                                                                // since they share this uncommitted transaction.
                                                                if (!Api.SqlExec(torlevikConnection, cmd2))
                                                                {
                                                                    Api.SafeRollback(trans);
                                                                    Progress.ProgressDestroy();
                                                                    return;
                                                                }
                                                            }
                                                            Progress.ProgressDestroy();
                                                            Dialogs.Stop(Api.Iif_langue(Globals.Langue, 14));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Reached only when no step returned early. It commits every confirmed change
                    // from all four stages at once, and it commits even if every stage was empty
                    // or declined.
                    trans.Commit();
                }
            }
        }
    }
}
