/*
 * Loads and refreshes database content from embedded XML and resource datasets, with each method
 * opening its own connection, showing a wait window and stopping with false at the first failed
 * step. LoadInitialData empties and reloads three calendar tables. BuildSchema runs a fixed list
 * of statements and then bulk-copies every table of a resource dataset. MergeReferenceData adds
 * the database's saved query rows to a bundled report set and bulk loads the result into
 * rqt_select. Each method ends by executing a command that receives a version value as a Char
 * parameter named user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Reflection;
using TorlevikUi;
using TorlevikApi;
using TorlevikComponents;
using TorlevikUi.Adresses;
using TorlevikUi.Wait;
using TorlevikUi.Sig;

namespace App.Menus
{
	internal static partial class DatabaseSetup
	{
		/// <summary>
		/// Reloads imm_calendrier, imm_calendrier_config and imm_calendrier_evenements from the
		/// embedded calendar XML on the Globals.RepData connection, running the steps in table
		/// order so that each table is truncated before its bulk load. It returns false on a
		/// missing connection, an unreadable resource or any failed SQL step.
		/// </summary>
		internal static bool LoadInitialData()
		{
			WaitStatic.WaitWindow(_Divers.Iif_langue(Globals.Langue, "Import the new calendar...", "Neue Kalenderimport...", "Importation du nouveau calendrier..."));
			using (TorlevikSqlConnection msqlc = new TorlevikSqlConnection(Globals.RepData, true))
			{
				if (msqlc.Connection == null)
				{
					WaitStatic.WaitClear();
					Progress.ProgressDestroy();
					return false;
				}
				using (SqlCommand sc = new SqlCommand("", msqlc.Connection))
				{
					DataSet ds = new DataSet();
					// The XML is read from a resource inside the running assembly, so no file on
					// disk is involved; a read error is shown to the user and ends the import
					// before any table is touched.
					using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("TorlevikImportCalendrier.XML_Report_calendrier.xml"))
					{
						try
						{
							ds.ReadXml(s);
						}
						catch (Exception x)
						{
							WaitStatic.WaitClear();
							Dialogs.Stop(x.Message);
							return false;
						}
					}
					// Six ProgressIncrement calls follow, one per stage, matching this count.
					Progress.ProgressCreate(6);
					sc.CommandText = "TRUNCATE TABLE imm_calendrier";
					// The truncate text goes through the same chain of string-table replacements
					// as the other generated commands here before it runs.
					sc.CommandText = sc.CommandText.Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));

					Progress.ProgressIncrement(1);

					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;

					}
					// This SELECT is executed only after the bulk load below succeeds, so a failed
					// load returns before it.
					sc.CommandText = "SELECT * FROM imm_calendrier";
					// The XML's "calendrier" table supplies the rows for imm_calendrier; the
					// dataset and database table names differ.
					if (!Api.BulkDataTable(ds.Tables["calendrier"], "imm_calendrier", msqlc.Connection, null, "imm_calendrier"))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;
					}
					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;
					}
					sc.CommandText = "TRUNCATE TABLE imm_calendrier_config";
					sc.CommandText = sc.CommandText.Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));

					Progress.ProgressIncrement(1);
					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;

					}
					// Rows whose code_user equals the current USER parameter are dropped before
					// the load, so they never reach imm_calendrier_config. Select returns an
					// array, which lets rows be removed from the table while looping over that
					// array.
					foreach (DataRow rw in ds.Tables["visibilite_calend"].Select(string.Format("code_user={0}", Globals.Params["USER"])))
					{
						ds.Tables["visibilite_calend"].Rows.Remove(rw);
					}
					Progress.ProgressIncrement(1);
					sc.CommandText = "SELECT * FROM imm_calendrier_config";
					if (!Api.BulkDataTable(ds.Tables["visibilite_calend"], "imm_calendrier_config", msqlc.Connection, null, "imm_calendrier_config"))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;
					}
					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;
					}
					sc.CommandText = "TRUNCATE TABLE imm_calendrier_evenements";
					sc.CommandText = sc.CommandText.Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));

					Progress.ProgressIncrement(1);
					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;

					}
					Progress.ProgressIncrement(1);
					sc.CommandText = "SELECT * FROM imm_calendrier_evenements";
					// The "calendrier_evenements_cat" table of the XML fills
					// imm_calendrier_evenements.
					if (!Api.BulkDataTable(ds.Tables["calendrier_evenements_cat"], "imm_calendrier_evenements", msqlc.Connection, null, "imm_calendrier_evenements"))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;

					}
					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;
					}
					// When the options contain "MAIL;WEBDISPO", the TMP_DISPO module computes its
					// periods on this same connection before the general periodes procedure runs.
					if (Globals.TorlevikOptions.Contains("MAIL;WEBDISPO"))
					{

						SigImm im = (SigImm)_SigsStatic.SigByModule(_SigEnum.TMP_DISPO);
						im.periodes_imm(msqlc);
					}


					sc.CommandText = "EXEC periodes";
					sc.CommandText = sc.CommandText.Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838));
					// Parameters are cleared so the command carries only the version parameter
					// added next.
					sc.Parameters.Clear();

					// The calendar version is sent as text typed as Char.
					sc.Parameters.AddWithValue("user", GlobalSettings.CalendarVersion.ToString()).SqlDbType=SqlDbType.Char;

					Progress.ProgressIncrement(1);
					if (!Api.SqlExec(sc))
					{
						WaitStatic.WaitClear();
						Progress.ProgressDestroy();
						return false;
					}

				}

			}

			WaitStatic.WaitClear();
			Progress.ProgressDestroy();
			return true;
		}

		/// <summary>
		/// Creates database structures on GlobalSettings.ServerAddress and fills them with the
		/// tables of a resource dataset. Statement order follows the array, and the bulk copy runs
		/// only after all statements succeed.
		/// </summary>
		internal static bool BuildSchema()
		{
			WaitStatic.WaitWindow(_Divers.Iif_langue(Globals.Langue, StringTable.Lookup(566145), StringTable.Lookup(566220), StringTable.Lookup(566291)));
			// If the resource dataset cannot be loaded, nothing is executed on the server.
			DataSet dsTables = Globals.MainResources.XmlToDataSet(StringTable.Lookup(566382));
			if (dsTables == null)
			{
				return false;
			}
			using (TorlevikSqlConnection msqlcMain = new TorlevikSqlConnection(GlobalSettings.ServerAddress, true))
			{
				if (msqlcMain.Connection == null)
				{
					WaitStatic.WaitClear();
					return false;
				}
				using (SqlCommand sc = new SqlCommand())
				{
					string[] statements = new string[]
					{
						StringTable.Lookup(566401),
						StringTable.Lookup(566524),
						StringTable.Lookup(566778),
						StringTable.Lookup(566928),
						StringTable.Lookup(567066),
						StringTable.Lookup(567296),
						StringTable.Lookup(567458),
						StringTable.Lookup(567577),
						StringTable.Lookup(567799),
						StringTable.Lookup(567945),
						StringTable.Lookup(568072),
						StringTable.Lookup(568298),
						StringTable.Lookup(568452),
						StringTable.Lookup(568579),
						StringTable.Lookup(568873),
						StringTable.Lookup(569027)
					};
					foreach (string statement in statements)
					{
						sc.CommandText = statement;
						// Statements run one by one; the first failure stops the rest, and earlier
						// statements are not undone.
						if (!Api.SqlExec(GlobalSettings.ServerAddress, sc))
						{
							WaitStatic.WaitClear();
							return false;
						}
					}
					// The extra statement runs only when accounting is available and the looked-up
					// table does not exist yet, so a second run skips it.
					if (Globals.TorlevikComptaAvailable)
					{
						if (!Api.ZtableExists(StringTable.Lookup(569130)))
						{
							sc.CommandText = StringTable.Lookup(569155).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), 8), StringTable.Lookup(19838));
							if (!Api.SqlExec(GlobalSettings.ServerAddress, sc))
							{
								WaitStatic.WaitClear();
								return false;
							}
						}
					}
					foreach (DataTable dt in dsTables.Tables)
					{
						// One SqlBulkCopy per table, writing to a destination named exactly like
						// the DataTable.
						using (SqlBulkCopy bulk = new SqlBulkCopy(msqlcMain.Connection))
						{
							foreach (DataColumn col in dt.Columns)
							{
								// Source columns map to lower-cased destination names, for example
								// "Code_User" to "code_user".
								bulk.ColumnMappings.Add(col.ColumnName, col.ColumnName.ToLower());
							}
							// Rows are sent in batches of 5000, with a timeout three times the
							// global SQL command timeout, for large reference tables.
							bulk.BatchSize = 5000;
							bulk.DestinationTableName = dt.TableName;
							bulk.BulkCopyTimeout = Globals.TimeOutSqlCommands * 3;
							try
							{
								bulk.WriteToServer(dt.CreateDataReader());
							}
							catch (SqlException x)
							{
								WaitStatic.WaitClear();
								// SQL errors and other errors get different message prefixes; both
								// name the failing table and append the inner exception's message
								// when one exists.
								Dialogs.Stop(StringTable.Lookup(574195) + dt.TableName + StringTable.Lookup(84277) + x.Message + (x.InnerException != null ? StringTable.Lookup(19838) + x.InnerException.Message : ""));
								return false;
							}
							catch (Exception x)
							{
								WaitStatic.WaitClear();
								Dialogs.Stop(StringTable.Lookup(574252) + dt.TableName + StringTable.Lookup(84277) + x.Message + (x.InnerException != null ? StringTable.Lookup(19838) + x.InnerException.Message : ""));
								return false;
							}
						}
					}
					sc.CommandText = StringTable.Lookup(574303);
					// The reference-tables version is passed as the Char parameter user to the
					// final command.
					sc.Parameters.AddWithValue("user", GlobalSettings.ReferenceTablesVersion.ToString()).SqlDbType = SqlDbType.Char;
					if (!Api.SqlExec(GlobalSettings.ServerAddress, sc))
					{
						WaitStatic.WaitClear();
						return false;
					}
				}
			}
			WaitStatic.WaitClear();
			return true;
		}

		/// <summary>
		/// Merges saved queries from the database into the bundled report set, then loads the
		/// merged set into rqt_select and records the report-queries version with dbNotice.
		/// </summary>
		internal static bool MergeReferenceData()
		{


			WaitStatic.WaitWindow(_Divers.Iif_langue(Globals.Langue, "Request Import ...", "Anfrage Import ...", "Importation de la Requete..."));
			using (TorlevikSqlConnection msqlcMain = new TorlevikSqlConnection(GlobalSettings.ServerAddress, true))
			{
				if (msqlcMain.Connection == null)
				{
					WaitStatic.WaitClear();
					return false;
				}
				using (SqlCommand sc = new SqlCommand("", msqlcMain.Connection))
				{
					sc.CommandText = "SELECT * FROM rqt_select";
					// The command becomes "SELECT * FROM rqt_select;SELECT * FROM
					// rqt_parametres_requete" in one batch; only the first result table is used
					// below.
					sc.CommandText += ";" + sc.CommandText.Replace("rqt_select", "rqt_parametres_requete");
					sc.CommandText += "";
					DataSet ds = Api.Zselect(msqlcMain.Connection, sc);
					if (ds == null)
					{
						WaitStatic.WaitClear();
						return false;
					}
					// Trailing spaces are trimmed from the database rows, so names compare equal
					// to the bundled ones during the duplicate check.
					Api.TrimEndDataTable(ds.Tables[0]);
					DataSet dsRapports=Globals.MainResources.XmlToDataSet("TorlevikRequete_Rapport.xml.Report_rapport");
						if (dsRapports == null)
						{
							return false;
						}
						foreach (DataRow rw in ds.Tables[0].Rows)
						{
							// Apostrophes are doubled so the name stays a valid filter literal,
							// e.g. O'Neil becomes 'O''Neil'. A database row is imported only when
							// no bundled row has the same rqt_nom, so bundled reports win on name
							// collisions.
							if (dsRapports.Tables[0].Select(string.Format("rqt_nom='{0}'", rw["rqt_nom"].ToString().Replace("'", "''"))).Length == 0)
							{
								dsRapports.Tables[0].ImportRow(rw);
							}
						}
						if (!Api.BulkDataTable(dsRapports.Tables[0], "rqt_select", msqlcMain.Connection, null, "rqt_select"))
						{
							WaitStatic.WaitClear();
							return false;
						}

					// dbNotice receives the report-queries version through @user, typed as Char.
					sc.CommandText = "EXEC dbNotice @user=@user";
					sc.Parameters.AddWithValue("user", GlobalSettings.ReportQueriesVersion.ToString()).SqlDbType=SqlDbType.Char;
						if (!Api.SqlExec(sc))
						{
							WaitStatic.WaitClear();
							return false;
						}
				}
			}
			WaitStatic.WaitClear();
			return true;
		}
	}
}
