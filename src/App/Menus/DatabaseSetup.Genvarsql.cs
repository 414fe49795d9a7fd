/*
 * Rebuilds database objects from SQL text stored in an embedded XML resource and applies it to the
 * current dossier in one transaction. RunSchemaUpdate first runs a single probe query whose
 * one-row result describes the database and installed features. It then walks the resource rows in
 * order. For each row it may create a stub object from the row's name, then adjust the row's SQL
 * text through name-based substitutions driven by the probe row, application type, options and
 * parameters, and execute it. A final script from another embedded resource runs before commit,
 * and any checked failure rolls back everything.
 */
using System;
using System.Data;
using System.Text;


namespace App.Menus
    {

    internal static partial class DatabaseSetup
        {

        /// <summary>
        /// Returns true only when the transaction commits; returns false if the user declines, the
        /// XML cannot be read or has no table, the probe query or connection fails, or any checked
        /// statement fails. With silent set, no confirmation is asked and no completion message is
        /// shown.
        /// </summary>
        internal static bool RunSchemaUpdate( bool silent )
            {
            // In interactive mode the user must confirm first; answering no returns before
            // anything is read or changed.
            if ( !silent )
                {
                if ( !TorlevikUi.Dialogs.AnswerYesNo( TorlevikUi._Divers.Iif_langue( TorlevikUi.Globals.Langue, StringTable.Lookup( 576224 ), StringTable.Lookup( 576289 ), StringTable.Lookup( 576366 ) ) ) )
                    return false;
                }

            // The wait window is shown only in silent mode, yet every failure path below calls
            // WaitClear regardless, so those calls must stay even when no window was opened.
            if ( silent )
                TorlevikUi.Wait.WaitStatic.WaitWindow( Localizer.Translate( GlobalSettings.PrimaryText, "Modifies the structure of your Torlevik dossier", "Modifikation der Struktur Ihres Torlevik Dossiers", "Modifie la structure de votre dossier Torlevik" ) );

            // Receives the resource XML; only its first table is used, one row per database object
            // or script.
            DataSet ds = new DataSet();

            using ( System.IO.Stream inStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream( "Torlevik.emergencygenvarsql.xml" ) )
                {
                try
                    {
                    ds.ReadXml( inStream );
                    }
                catch ( Exception ex )
                    {
                    // The wait window is cleared before the blocking error dialog so the two do
                    // not overlap.
                    TorlevikUi.Wait.WaitStatic.WaitClear();

                    TorlevikUi.Dialogs.Stop( ex.Message );
                    return false;
                    }
                }

            // Everything below reads ds.Tables[0], so an XML that yields no table must stop here.
            if ( ds.Tables.Count == 0 )
                {
                TorlevikUi.Wait.WaitStatic.WaitClear();
                TorlevikUi.Dialogs.Stop( "No SQL found" );
                return false;
                }

            // Builds a single SELECT with no FROM clause, so the server returns exactly one row;
            // every later read uses Rows[0] of that result and each flag column holds 0 or 1.
            System.Text.StringBuilder cmd = new System.Text.StringBuilder();

            // For Caisse the flag is fixed at 1; other applications read it from _Dossier.
            if ( TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Caisse )
                cmd.Append( "select (select ConvertProforma From _Dossier) as ConvertProforma" );
            else
                cmd.Append( "select 1 as ConvertProforma" );


            // Caisse is 1 only when a _CaisseReglement object exists; Facturation and Commande
            // always report 0 without asking the server.
            if ( TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Facturation && TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Commande )
                cmd.Append( ", (case when object_id('_CaisseReglement') is null then 0 else 1 end) as Caisse" );
            else
                cmd.Append( ", 0 as Caisse" );


            // LotSeries and CommandeBis come from the local options list, not from the database.
            if ( TorlevikUi.Globals.TorlevikOptions.Contains( "LotSeries" ) )
                cmd.Append( ", 1 as LotSeries" );
            else
                cmd.Append( ", 0 as LotSeries" );

            if ( TorlevikUi.Globals.TorlevikOptions.Contains( "CommandeBis" ) )
                cmd.Append( ", 1 as CommandeBis" );
            else
                cmd.Append( ", 0 as CommandeBis" );


            // SaveClotureFin is 1 when any _Safe row has a non-null DateClotureMensuel; it later
            // picks between the two objFilters builders.
            cmd.Append( ", case when Exists (select id_Safe From _Safe where DateClotureMensuel is not null) then 1 else 0 end as SaveClotureFin" );
            cmd.Append( ", case when Exists (select *	from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = '_Client' and COLUMN_NAME = 'Tag') then 1 else 0 end as ClientTag" );

            // CoterieCfg is read only after INFORMATION_SCHEMA confirms the column exists, so the
            // probe still runs on databases without that column.
            cmd.Append( ", case when Exists (select *	from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = '_Cpta' and COLUMN_NAME = 'CoterieCfg')" );
            cmd.Append( "then (case when Exists (select * from _Cpta where (TypeCpta=0 or (TypeCpta=100 and RefCpta='CG')) and CoterieCfg > 0) then 1 else 0 end) else 0 end as ComptaAnal" );
            cmd.Append( StringTable.Lookup( 578380 ) );
            cmd.Append( StringTable.Lookup( 578776 ) );
            cmd.Append( StringTable.Lookup( 578873 ) );
            cmd.Append( StringTable.Lookup( 578966 ) );

            // Adds one column per ApiLangues value, named Langue plus the enum name that {0}
            // formats; a value named X yields LangueX, which is 1 when table _LangueX exists in
            // schema Langue. Caisse always gets 0.
            foreach ( TorlevikApi.ApiLangues langue in Enum.GetValues( typeof( TorlevikApi.ApiLangues ) ) )
                {
                if ( TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Caisse )
                    cmd.AppendFormat( ", Case when Exists (SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_SCHEMA='Langue' and TABLE_NAME='_Langue{0}') then 1 else 0 end as Langue{0}", langue );
                else
                    cmd.AppendFormat( ", 0 as Langue{0}", langue );
                }

            // The finished probe text runs outside the transaction opened below, so it reflects
            // the database as it was before any change.
            DataSet dsEmer = TorlevikApi.Api.Zselect( GlobalSettings.ServerAddress, cmd.ToString() );

            // A null result aborts before any connection or transaction is opened.
            if ( dsEmer == null )
                {
                TorlevikUi.Wait.WaitStatic.WaitClear();
                return false;
                }

            // Both flags are cached once here, before the row loop, because later branches test
            // them for each row.
            bool sqlCaisse = Convert.ToBoolean( dsEmer.Tables[ 0 ].Rows[ 0 ][ "Caisse" ] );
            bool sqlLotSeries = Convert.ToBoolean( dsEmer.Tables[ 0 ].Rows[ 0 ][ "LotSeries" ] );

            // The range is the full row count; the loop increments before any skip, so skipped
            // rows still advance the bar.
            TorlevikUi.Progress.ProgressCreate( ds.Tables[ 0 ].Rows.Count );

            // Second argument passed as true; a connection whose Connection is null aborts before
            // a transaction starts.
            using ( TorlevikApi.TorlevikSqlConnection conn = new TorlevikApi.TorlevikSqlConnection( GlobalSettings.ServerAddress, true ) )
                {
                if ( conn.Connection == null )
                    {
                    TorlevikUi.Wait.WaitStatic.WaitClear();
                    return false;
                    }

                // Every statement below shares this transaction, so a failed checked statement
                // rolls back all earlier rows, including stubs already created.
                using ( System.Data.SqlClient.SqlTransaction trans = conn.Connection.BeginTransaction() )
                    {
                    // One command object is reused for every statement; its CommandText is
                    // overwritten each time. The first text comes from the string table and must
                    // succeed before any row is processed.
                    using ( System.Data.SqlClient.SqlCommand cmdSql = new System.Data.SqlClient.SqlCommand( StringTable.Lookup( 579338 ), conn.Connection, trans ) )
                        {
                        if ( !TorlevikApi.Api.SqlExec( cmdSql ) )
                            {
                            TorlevikApi.Api.SafeRollback( trans );
                            TorlevikUi.Progress.ProgressDestroy();
                            TorlevikUi.Wait.WaitStatic.WaitClear();
                            return false;
                            }

                        // Holds the names whose stub statement has already run, so a name that
                        // appears on several rows gets only one stub.
                        System.Collections.Generic.List<string> LstCommandEngine = new System.Collections.Generic.List<string>();
                        foreach ( DataRow dr in ds.Tables[ 0 ].Rows )
                            {
                            TorlevikUi.Progress.ProgressIncrement( 1 );

                            // Rows carrying AlimCompta text apply only when accounting is
                            // available; otherwise they are skipped entirely.
                            if ( !TorlevikUi.Globals.TorlevikComptaAvailable && dr[ "AlimCompta" ] != System.DBNull.Value )
                                continue;

                            // Passes the probe row and the row's old column to EvaluateRule; the
                            // result decides whether the row's specifics text runs further down.
                            bool sqlConvertProforma = EvaluateRule( dsEmer.Tables[ 0 ].Rows[ 0 ], dr[ "old" ].ToString() );

                            string strCmd = dr[ StringTable.Lookup( 152796 ) ].ToString();

                            // On SQL Azure, Obj098 is skipped completely, including its specifics.
                            if ( strCmd == "Obj098" && TorlevikUi.Globals.IsSqlAzure )
                                continue;


                            // The branches are tried in order and the first match wins: Obj names
                            // not excluded here get a procedure stub, Obj098 and Trig001B get no
                            // stub, Statistiques names get a table, other names get a view, and
                            // rows with AlimCompta run that text instead.
                            if ( dr[ "AlimCompta" ] == System.DBNull.Value && strCmd.StartsWith( "Obj" ) && strCmd != StringTable.Lookup( 579414 ) && !strCmd.StartsWith( "Objxxx" ) )
                                cmdSql.CommandText = "Create PROCEDURE dbo." + strCmd;
                            else if ( strCmd == "Obj098" || strCmd == "Trig001B" )
                                cmdSql.CommandText = "";
                            else if ( dr[ "AlimCompta" ] == System.DBNull.Value && strCmd.StartsWith( "Statistiques" ) )
                                cmdSql.CommandText = "create Table dbo." + strCmd;
                            else if ( dr[ "AlimCompta" ] == System.DBNull.Value )
                                cmdSql.CommandText = "create View dbo." + strCmd;
                            else
                                cmdSql.CommandText = dr[ "AlimCompta" ].ToString();


                            // An empty text means no stub is run for this row; processing of
                            // specifics still continues.
                            if ( cmdSql.CommandText != "" )
                                {
                                if ( !LstCommandEngine.Contains( strCmd ) )
                                    {
                                    // IsWeb is forced to true only around this call and then
                                    // restored to its previous value. The result is not checked,
                                    // so a failing stub neither aborts nor rolls back.
                                    bool optsqlazure = TorlevikApi.Api.IsWeb;

                                    TorlevikApi.Api.IsWeb = true;
                                    TorlevikApi.Api.SqlExec( cmdSql );
                                    TorlevikApi.Api.IsWeb = optsqlazure;

                                    LstCommandEngine.Add( strCmd );
                                    }
                                }

                            // When the rule is false the row's specifics are skipped, but any stub
                            // created above stays in the transaction.
                            if ( sqlConvertProforma )
                                {
                                // A null specifics value starts an empty builder;
                                // StringBuilder.Replace changes every occurrence of the searched
                                // text.
                                StringBuilder cmdTxt = new StringBuilder( dr[ "specifics" ] != System.DBNull.Value ? dr[ "specifics" ].ToString() : "" );

                                // Only the first matching name branch in this chain applies. Here,
                                // bracketed markers are removed for features that are absent:
                                // Caisse drops two, other applications except Facturation and
                                // Commande drop one.
                                if ( strCmd.StartsWith( "objWebFilters" ) )
                                    {
                                    if ( TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Caisse )
                                        cmdTxt.Replace( "Achat_Out]", "" ).Replace( "ProformaOut]", "" );
                                    else if ( TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Facturation && TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Commande )
                                        cmdTxt.Replace( "ProformaOut]", "" );

                                    if ( !TorlevikUi.Globals.TorlevikComptaAvailable )
                                        cmdTxt.Replace( "Compta_Out]", "" );

                                    if ( !TorlevikUi.Globals.TorlevikOptions.Contains( "CommandeBis" ) )
                                        cmdTxt.Replace( "CommandBisOut]", "" );
                                    }
                                else if ( strCmd.StartsWith( "ObjectsFilters" ) )
                                    {
                                    // Same pattern as the branch above, using table-supplied
                                    // markers for ObjectsFilters names.
                                    if ( TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Caisse )
                                        cmdTxt.Replace( StringTable.Lookup( 580057 ), "" ).Replace( StringTable.Lookup( 580287 ), "" );
                                    else if ( TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Facturation && TorlevikUi.Globals.TorlevikAppl != TorlevikUi.TorlevikAppl.Commande )
                                        cmdTxt.Replace( StringTable.Lookup( 580287 ), "" );

                                    if ( !TorlevikUi.Globals.TorlevikComptaAvailable )
                                        cmdTxt.Replace( StringTable.Lookup( 580517 ), "" );

                                    if ( !TorlevikUi.Globals.TorlevikOptions.Contains( "CommandeBis" ) )
                                        cmdTxt.Replace( StringTable.Lookup( 580747 ), "" );
                                    }
                                else if ( strCmd == StringTable.Lookup( 580977 ) )
                                    ReplaceSignatureFields( cmdTxt );
                                else if ( strCmd == "ReportFilters" && TorlevikUi.Globals.TorlevikAppl == TorlevikUi.TorlevikAppl.Caisse )
                                    cmdTxt.Replace( StringTable.Lookup( 580977 ), "and (f0.InvoiceDate < getdate()-20)" );
                                else if ( sqlCaisse && strCmd.StartsWith( StringTable.Lookup( 581022 ) ) )
                                    {
                                    // These replacements run in order on the same builder, so each
                                    // one sees the output of the ones before it.
                                    cmdTxt.Replace( StringTable.Lookup( 581045 ), StringTable.Lookup( 581158 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 581418 ), StringTable.Lookup( 581533 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 581799 ), StringTable.Lookup( 581910 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 582168 ), StringTable.Lookup( 582281 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 582545 ), StringTable.Lookup( 582566 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 582710 ), StringTable.Lookup( 582781 ) );
                                    }
                                else if ( sqlLotSeries && strCmd.StartsWith( StringTable.Lookup( 582983 ) ) )
                                    {
                                    cmdTxt.Replace( StringTable.Lookup( 583006 ), StringTable.Lookup( 583119 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 583379 ), StringTable.Lookup( 583494 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 583760 ), StringTable.Lookup( 583871 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 584129 ), StringTable.Lookup( 584242 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 582545 ), StringTable.Lookup( 582566 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 584506 ), StringTable.Lookup( 584577 ) );
                                    }
                                else if ( strCmd == StringTable.Lookup( 117677 ) )
                                    {
                                    cmdTxt.Replace( StringTable.Lookup( 584779 ), StringTable.Lookup( 584806 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 584831 ), StringTable.Lookup( 584852 ) );
                                    }
                                else if ( strCmd == StringTable.Lookup( 117730 ) )
                                    {
                                    cmdTxt.Replace( StringTable.Lookup( 584779 ), StringTable.Lookup( 584806 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 584831 ), StringTable.Lookup( 584852 ) );
                                    cmdTxt.Replace( StringTable.Lookup( 584889 ), "" );
                                    cmdTxt.Replace( StringTable.Lookup( 584932 ), "" );
                                    }
                                else if ( strCmd == StringTable.Lookup( 584975 ) )
                                    {
                                    // The replacement depends on whether the billing engine exists
                                    // and lists a particular footer field; otherwise the marker is
                                    // removed.
                                    if ( TorlevikUi.Globals.EngineBillingV != null && TorlevikUi.Globals.EngineBillingV.FieldListPieds.ContainsKey( StringTable.Lookup( 585016 ) ) )
                                        cmdTxt.Replace( StringTable.Lookup( 585031 ), StringTable.Lookup( 585058 ) );
                                    else
                                        cmdTxt.Replace( StringTable.Lookup( 585031 ), "" );
                                    }
                                else if ( strCmd.StartsWith( "objFilters" ) )
                                    {
                                    // Right takes the last character of the name, so a name ending
                                    // in 3 passes "3". The closing flag from the probe picks the
                                    // builder that also receives the probe row.
                                    if ( System.Convert.ToBoolean( dsEmer.Tables[ 0 ].Rows[ 0 ][ "SaveClotureFin" ] ) )
                                        AppendFieldEntries( cmdTxt, TorlevikApi.Api.Right( strCmd, 1 ), dsEmer.Tables[ 0 ].Rows[ 0 ] );
                                    else
                                        AppendEntryBlock( cmdTxt, TorlevikApi.Api.Right( strCmd, 1 ) );
                                    }

                                // The remaining blocks are separate ifs, not part of the chain
                                // above, so they can apply on top of whichever branch ran.
                                if ( strCmd.StartsWith( StringTable.Lookup( 585592 ) ) )
                                    {
                                    if ( !strCmd.Contains( "New" ) )
                                        {
                                        if ( cmdTxt.ToString().Contains( "%$159" ) )
                                            {
                                            if ( TorlevikUi.Globals.TorlevikOptions.Contains( "PB_Genilink" ) )
                                                cmdTxt.Replace( "%$159", "" );
                                            else
                                                {
                                                // Without the PB_Genilink option, each pair of %$159
                                                // markers is cut out together with the text between
                                                // them. With At returning 1-based positions,
                                                // "a%$159b%$159c" gives Left(s,1) "a" plus
                                                // Substring(12) "c", i.e. "ac". Markers are expected
                                                // in pairs.
                                                string cmdTxtS = cmdTxt.ToString();
                                                while ( cmdTxtS.Contains( "%$159" ) )
                                                    {
                                                    int nPos = TorlevikApi.Api.At( "%$159", cmdTxtS, 1 );
                                                    int nPos2 = TorlevikApi.Api.At( "%$159", cmdTxtS, 2 );
                                                    cmdTxtS = TorlevikApi.Api.Left( cmdTxtS, nPos - 1 ) + cmdTxtS.Substring( nPos2 + 4 );
                                                    }

                                                cmdTxt = new StringBuilder( cmdTxtS );
                                                }
                                            }
                                        }
                                    }

                                if ( strCmd.StartsWith( StringTable.Lookup( 585627 ) ) )
                                    {
                                    // Takes the two characters at zero-based index 23 and 24 of
                                    // the name. A shorter name makes Substring throw.
                                    string num = strCmd.Substring( 23, 2 );
                                    string strAdd = ReadEmbeddedResource( StringTable.Lookup( 585674 ) ).Replace( "Void", StringTable.Lookup( 585732 ) + num + StringTable.Lookup( 84284 ) );

                                    cmdTxt.Replace( StringTable.Lookup( 585745 ), strAdd );
                                    }

                                // A missing parameter is treated as empty, so only an explicit "1"
                                // enables these replacements.
                                string param = TorlevikUi.Globals.Params.ContainsKey( "18101" ) ? TorlevikUi.Globals.Params[ "18101" ] : "";
                                if ( param == "1" )
                                    {
                                    if ( strCmd.StartsWith( StringTable.Lookup( 585627 ) ) )
                                        {
                                        cmdTxt.Replace( StringTable.Lookup( 585762 ), StringTable.Lookup( 585898 ) );
                                        cmdTxt.Replace( StringTable.Lookup( 586240 ), StringTable.Lookup( 586508 ) );
                                        cmdTxt.Replace( StringTable.Lookup( 586896 ), StringTable.Lookup( 586993 ) );
                                        cmdTxt.Replace( StringTable.Lookup( 587151 ), StringTable.Lookup( 587192 ) );
                                        cmdTxt.Replace( StringTable.Lookup( 587570 ), StringTable.Lookup( 587589 ) );
                                        cmdTxt.Replace( StringTable.Lookup( 587945 ), StringTable.Lookup( 587966 ) );
                                        }
                                    }

                                if ( strCmd.StartsWith( "objWebFiltersAnal" ) || strCmd.StartsWith( "objWebFiltersComplAnal" ) )
                                    {
                                    cmdTxt.Replace( StringTable.Lookup( 588428 ), StringTable.Lookup( 588551 ) );
                                    }

                                // The delay parameter selects one of two replacement texts; values
                                // matching neither leave the marker untouched.
                                if ( strCmd.StartsWith( StringTable.Lookup( 585627 ) ) && TorlevikUi.Globals.Params.ContainsKey( StringTable.Lookup( 588919 ) ) )
                                    {
                                    string paramDelay = TorlevikUi.Globals.Params[ StringTable.Lookup( 588919 ) ];
                                    if ( paramDelay == "1" || paramDelay == StringTable.Lookup( 539576 ) )
                                        cmdTxt.Replace( StringTable.Lookup( 588940 ), StringTable.Lookup( 588995 ) );
                                    else if ( paramDelay == StringTable.Lookup( 47944 ) )
                                        cmdTxt.Replace( StringTable.Lookup( 588940 ), StringTable.Lookup( 589094 ) );
                                    }


                                // EngineCpta is used without a null check, so it must exist
                                // whenever accounting is available.
                                if ( TorlevikUi.Globals.TorlevikComptaAvailable )
                                    {
                                    if ( TorlevikUi.Globals.EngineCpta.FieldListPieds.ContainsKey( "coterie" ) )
                                        {
                                        if ( strCmd == "objWebFiltersCpta" || strCmd == "objWebFiltersCptaX" || strCmd == "objWebFiltersGestCpta" )
                                            cmdTxt.Replace( StringTable.Lookup( 589384 ), StringTable.Lookup( 589419 ) );
                                        else if ( strCmd.StartsWith( StringTable.Lookup( 585627 ) ) )
                                            cmdTxt.Replace( "ecoterie", "cpta_out.coterie" ).Replace( "rapprochement", "cpta_out.rapprochement" );
                                        }
                                    }

                                // Applied to every specifics text, after all the name-specific
                                // edits above.
                                cmdTxt.Replace( "%$src", StringTable.Lookup( 590066 ) );

                                cmdSql.CommandText = cmdTxt.ToString();
                                // Records the current object name in a shared API field just
                                // before execution.
                                TorlevikApi.Api.ZstoperrorString1 = strCmd;

                                // Unlike the stub call, this result is checked: any failure rolls
                                // back, closes the progress bar and returns false.
                                if ( !TorlevikApi.Api.SqlExec( cmdSql ) )
                                    {
                                    TorlevikApi.Api.SafeRollback( trans );
                                    TorlevikUi.Progress.ProgressDestroy();
                                    TorlevikUi.Wait.WaitStatic.WaitClear();
                                    return false;
                                    }
                                }
                            }


                        // After all rows, a final script from another embedded resource runs in
                        // the same transaction and under the same failure rule.
                        cmdSql.CommandText = ReadEmbeddedResource( StringTable.Lookup( 590093 ) );

                        if ( !TorlevikApi.Api.SqlExec( cmdSql ) )
                            {
                            TorlevikApi.Api.SafeRollback( trans );
                            TorlevikUi.Progress.ProgressDestroy();
                            TorlevikUi.Wait.WaitStatic.WaitClear();
                            return false;
                            }
                        }

                    // Commit is reached only after every checked statement has succeeded.
                    trans.Commit();
                    }
                }

            // Runs only on the success path; each failure path above already destroyed the
            // progress bar itself.
            TorlevikUi.Progress.ProgressDestroy();

            // Initial data loads only after the commit, and only when accounting is available.
            if ( TorlevikUi.Globals.TorlevikComptaAvailable )
                LoadInitialData();

            // Interactive runs end with a message dialog; silent runs only clear the wait window
            // opened at the start.
            if ( !silent )
                TorlevikUi.Dialogs.Stop( TorlevikApi.Api.Iif_langue( GlobalSettings.PrimaryText, 14 ) );
            else
                TorlevikUi.Wait.WaitStatic.WaitClear();

            return true;
            }
        }
    }
