/*
 * Click and refresh handlers for application menu items, most of which read the clicked
 * MenuElement's Tag to decide what to open on the main form or what to run. PopulateHourMenu
 * rebuilds the accounting submenu from a query, storing an integer hour in each item's Tag, which
 * OnHourItemClick later hands to McdForm.ShowStaticParam. Several handlers execute SQL and update
 * in-memory state only after the statement succeeds. The entry in Globals.Params under key 51628
 * ties three handlers together: OnAddParamClick creates it, OnConfigureDatabaseClick requires it
 * and appends a suffix to it, and UpdateParamToggleState checks for that suffix.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using S = System.String;

using TorlevikApi;
using TorlevikUi;
using TorlevikUi._BaseClasses;

namespace App.Menus
{
	/// <summary>
	/// Menu handlers.
	/// </summary>
	static partial class MenuBuilder
	{

		/// <summary>
		/// Nothing changes when the menu item does not exist yet or when the current user's flag
		/// column converts to true. If the query returns null, the old submenu stays; otherwise it
		/// is cleared first, so repeated calls don't pile up duplicate items.
		/// </summary>
		internal static void PopulateHourMenu( ) {
			if (accountingMenuItem == null || Convert.ToBoolean( Globals.CurrentUser[StringTable.Lookup(20935)] )) {
				return;
			}

			DataSet hours = Api.Zselect( Globals.RepData, StringTable.Lookup(54039) );
			if (hours != null) {
				accountingMenuItem.SubItems.Clear( );

				MenuElement defaultItem = new MenuElement(
					_Divers.Iif_langue( Globals.Langue, StringTable.Lookup(54241), StringTable.Lookup(34233), StringTable.Lookup(54268) ), 
					S.Empty,
					null,
					OnHourItemClick
				);
				// The default entry carries Tag 0; OnHourItemClick runs Convert.ToInt32 on every
				// Tag, so each item built here needs a numeric Tag.
				defaultItem.Tag = 0;
				accountingMenuItem.SubItems.Add( defaultItem );

				foreach (DataRow dr in hours.Tables[0].Rows)
				{
					// The hour is parsed from the column text starting at index 8, so a
					// 10-character value yields its last two characters; a value shorter than 8
					// characters makes Substring throw.
					var hour = Api.ValSafeInt( dr[StringTable.Lookup(54289)].ToString( ).Substring( 8 ) );

					MenuElement hourItem = new MenuElement( TorlevikUi.Forms.Mcd.McdForm.Hour( hour ), S.Empty, null, OnHourItemClick );
					hourItem.Tag = hour;

					// Count equals 1 only while just the default entry is present, so only the
					// first hour item starts a group, separating the hours from the default entry.
					if (accountingMenuItem.SubItems.Count == 1) {
						//
						// Begin Group
						// 
						hourItem.BeginGroup = true;
					}

					accountingMenuItem.SubItems.Add( hourItem );

				}
			}
		}

		static void OnHourItemClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			int hour = Convert.ToInt32( item.Tag );
			TorlevikUi.Forms.Mcd.McdForm.ShowStaticParam( hour );
		}

		/// <summary>
		/// The sender is ignored and contextMenu is checked only when the parameter exists and ends
		/// with the suffix that OnConfigureDatabaseClick appends; the ContainsKey test runs first
		/// so the indexer is never reached for a missing key.
		/// </summary>
		static void UpdateParamToggleState( object sender, EventArgs e ) {
			MenuElement menu = contextMenu;
			menu.Checked = Globals.Params.ContainsKey( StringTable.Lookup(51628) )
						  && Globals.Params[StringTable.Lookup(51628)].EndsWith( StringTable.Lookup(54298) );
		}

		static void OnSigChangeCodeClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			// The Tag must hold a Sig instance, otherwise the cast throws.
			TorlevikUi.Sig.Sig s = (TorlevikUi.Sig.Sig) item.Tag;
			s.ChangeCode( );
		}

		static void OnSigDefaultClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			GlobalSettings.MainForm.ShowSigDefault( item.Tag.ToString( ) );
		}

		/// <summary>
		/// The Tag must be an object array of 2, 3 or 4 elements: the first two are passed as
		/// strings and the rest as they are. A null Tag, any other type, or any other length does
		/// nothing.
		/// </summary>
		static void OnExternalFormArrayClick( object sender, EventArgs e ) {
			var item = (MenuElement) sender;
			if(item.Tag != null)
			{
				if(item.Tag is object[] args)
				{
					if(args.Length == 4)
					{
						GlobalSettings.MainForm.ShowExternalForm(
							S.Empty, 
							args[0].ToString( ),
							args[1].ToString( ),
							args[2],
							args[3]
						);
					} else
					if(args.Length == 3)
					{
						GlobalSettings.MainForm.ShowExternalForm(
							S.Empty, 
							args[0].ToString( ),
							args[1].ToString( ),
							args[2]
						);
					} else
					if(args.Length == 2)
					{
						GlobalSettings.MainForm.ShowExternalForm(
							S.Empty,
							args[0].ToString( ),
							args[1].ToString( )
						);
					}
				}
			}
		}

		static void OnReportingClick( object sender, EventArgs e ) {
			GlobalSettings.MainForm.ShowReportingForm( S.Empty );
		}

		static void OnReportingItemClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			GlobalSettings.MainForm.ShowReportingForm( item.Tag.ToString( ) );
		}

		static void OnModifyLayoutClick( object sender, EventArgs e ) {
			GlobalSettings.MainForm.ModifyLayoutReport( );
		}

		static void OnSigParamClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			GlobalSettings.MainForm.ShowSigParam( item.Tag.ToString( ) );
		}

		static void OnSigParamAnnulClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			GlobalSettings.MainForm.ShowSigParamAnnul( item.Tag.ToString( ) );
		}

		static void OnExternalTagClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			// The Tag text is used twice, once appended to a fixed prefix and once on its own.
			GlobalSettings.MainForm.ShowExternalForm(
				S.Empty,
				StringTable.Lookup(41769),
				StringTable.Lookup(54307) + item.Tag.ToString( ),
				item.Tag.ToString( )
			);
		}

		static void OnBrowseListesClick( object sender, EventArgs e ) {
			MenuElement item = (MenuElement) sender;
			GlobalSettings.MainForm.ShowBrowseListesForm( item.Tag.ToString( ) );
		}

		static void OnExternalLinkClick( object sender, EventArgs e ) {
			GlobalSettings.MainForm.ShowExternalForm( 
				GlobalSettings.LocalFolder + StringTable.Lookup(54330),
				StringTable.Lookup(54367), 
				StringTable.Lookup(54406)
			);
		}

		static void OnCheckActionClick( object sender, EventArgs e ) {
			DatabaseSetup.RunSchemaUpdate( false );
		}

		static void OnRisClick( object sender, EventArgs e ) {
			GlobalSettings.MainForm.ShowRis( );
		}

		static void OnResetSigsClick( object sender, EventArgs e ) {
			// Runs only after a yes answer, and only if CloseAllSigForms returns true, so no form
			// of the user module is open while the statement executes.
			if (Dialogs.AnswerYesNo( _Divers.Iif_langue(
				Globals.Langue,
				StringTable.Lookup(54439),
				StringTable.Lookup(54558),
				StringTable.Lookup(54720)
			) )) {
				var sig = TorlevikUi.Sig._SigsStatic.SigByModule( TorlevikUi.Sig._SigEnum.SigUser );

				if(!sig.CloseAllSigForms()) {
					return;
				}

				using (var connection = new TorlevikApi.TorlevikSqlConnection( GlobalSettings.ServerAddress, true )) {
					// With no connection the handler ends silently.
					if (connection.Connection == null) {
						return;
					}

					using (SqlTransaction transaction = connection.Connection.BeginTransaction( )) {
						S  sql = StringTable.Lookup(54841);
						using (SqlCommand sc = new SqlCommand( sql, connection.Connection, transaction )) {
							// On failure the transaction is rolled back with no message; on
							// success it is committed and text 14 is shown.
							if (!Api.SqlExec( sc )) {
								Api.SafeRollback( transaction );
							} else {
								transaction.Commit( );
								Dialogs.Stop( Api.Iif_langue( GlobalSettings.PrimaryText, 14 ) );
							}

						}//using
					}//using
				}//using
			}
		}

		/// <summary>
		/// A null Tag means the chosen device name goes to the clipboard; otherwise the Tag names
		/// the position parameter that receives the device, both on the server and in Globals.Main.
		/// </summary>
		static void OnCopyUsbDeviceClick( object sender, EventArgs e ) {
			var item = (MenuElement) sender;
			var dt = TorlevikPos.Pos.GetUsbDevices( );
			// A null device table or a cancelled or empty choice ends the handler with no message.
			if (dt == null) {
				return;
			}

			S  device = Dialogs.AskList( _Divers.Iif_langue(
				GlobalSettings.PrimaryText,
				StringTable.Lookup(55601),
				StringTable.Lookup(55638),
				StringTable.Lookup(55677)
			), S.Empty, dt );
			if (S.IsNullOrEmpty( device )) {
				return;
			}

			//
			// Use with clipboard?
			//
			if (item.Tag == null) {

				//
				// CLIPBOARD
				//
				try {
					// A clipboard error is shown and stops the handler before the success message.
					Clipboard.SetData( DataFormats.Text, device );
				} catch (Exception ex) {
					Dialogs.Stop( ex.Message );
					return;
				}

				Dialogs.Stop( _Divers.Iif_langue(
					GlobalSettings.PrimaryText,
					StringTable.Lookup(55724),
					StringTable.Lookup(55831),
					StringTable.Lookup(55944)
				) + StringTable.Lookup(19838) + device );
			} else {
				// The statement text is formatted with language text 10 and receives three Char
				// parameters: the device, the Tag and the position stem.
				S  sql = S.Format( StringTable.Lookup(56090), Api.Iif_langue( Globals.Langue, 10 ) );
				using (SqlCommand sc = new SqlCommand( sql )) {
					sc.Parameters.AddWithValue( StringTable.Lookup(56536), device ).SqlDbType = SqlDbType.Char;
					sc.Parameters.AddWithValue( StringTable.Lookup(56551), item.Tag ).SqlDbType = SqlDbType.Char;
					sc.Parameters.AddWithValue( StringTable.Lookup(56562), TorlevikUi.Forms.Param.ParamOptionsForm.ParamPosStem( ) ).SqlDbType = SqlDbType.Char;

					if (Api.SqlExec( GlobalSettings.ServerAddress, sc )) {
						//
						// Update global parameter
						//
						Globals.Main.UpdateParamPos( item.Tag.ToString( ), device );
						Dialogs.Stop( Api.Iif_langue( Globals.Langue, 14 ) );
					}
				}

			}
		}

		static void OnAddParamClick( object sender, EventArgs e ) {
			// The handler refuses when the parameter already exists, so the Add further down never
			// meets an existing key.
			if (Globals.Params.ContainsKey( StringTable.Lookup(51628) )) {
				Dialogs.Stop( _Divers.Iif_langue(
					Globals.Langue,
					StringTable.Lookup(56573),
					StringTable.Lookup(56632),
					StringTable.Lookup(56695)
				) );

				return;
			}

			S  value = null;
			// The value offered to the user comes from the first row of the query plus a suffix,
			// or from fixed text when the query returns null; Rows[0] assumes at least one row.
			var dt = Api.Zselect( Globals.RepData, StringTable.Lookup(56746) );
			if (dt == null) {
				value = StringTable.Lookup(57096);
			} else {
				value = dt.Tables[0].Rows[0][StringTable.Lookup(19311)].ToString( ).Trim( ) + StringTable.Lookup(57125);
			}

			value = Dialogs.AskString( StringTable.Lookup(57136), value ).Trim( );
			if (S.IsNullOrEmpty( value )) {
				return;
			}

			using (SqlCommand sc = new SqlCommand( StringTable.Lookup(57179) )) {
				sc.Parameters.AddWithValue( StringTable.Lookup(57591), value ).SqlDbType = SqlDbType.Char;
				if (!(Api.SqlExec( Globals.RepData, sc ))) {
					return;
				}//if
			}

			// The parameter enters Globals.Params only after the insert succeeded.
			Globals.Params.Add( StringTable.Lookup(51628), value );
			Dialogs.Stop( Localizer.Translate(
				GlobalSettings.PrimaryText,
				StringTable.Lookup(57606),
				StringTable.Lookup(57669),
				StringTable.Lookup(57760)
			) );

			// After success the application exits when there is no multi-dossier ID; otherwise
			// only the current dossier is closed.
			if (Globals.MultiDossiersID == S.Empty) {
				Application.Exit( );
			} else {
				GlobalSettings.ItemHost.MajuroCloseDossier( );
			}
		}

		static void OnConfigureDatabaseClick( object sender, EventArgs e ) {
			if (!Globals.Params.ContainsKey( StringTable.Lookup(51628) )) {
				return;
			}

			S  defaultPath;
			// Api.IsWeb is a static flag set only around this query and cleared right after, so
			// later calls run with it off.
			TorlevikApi.Api.IsWeb = true;
			var pathData = Api.Zselect( Globals.RepData, StringTable.Lookup(57827) );
			TorlevikApi.Api.IsWeb = false;
			if (pathData != null) {
				defaultPath = pathData.Tables[0].Rows[0][StringTable.Lookup(19311)].ToString( );
			} else {
				defaultPath = StringTable.Lookup(58577);
			}

			S  path = Dialogs.AskString( _Divers.Iif_langue(
				Globals.Langue,
				StringTable.Lookup(58654),
				StringTable.Lookup(58802),
				StringTable.Lookup(58925)
			), S.Empty, GlobalSettings.PrimaryText, defaultPath, false, -1, true, '\0', 450 );
			if (S.IsNullOrEmpty( path )) {
				return;
			}

			path = Api.AddBS( path );
			// Single quotes are doubled so that the path can sit inside a SQL string literal in
			// the two formatted statements.
			S  quotedPath = path.Replace( "'", "''" );
			// The statements run in array order on the admin connection, and the same prefix plus
			// the database name appears twice in the sequence.
			string[] statements = {
				StringTable.Lookup(59067) + Globals.DatabaseName,
				StringTable.Lookup(59076),
				StringTable.Lookup(59135),
				StringTable.Lookup(59216),
				StringTable.Lookup(59237),
				StringTable.Lookup(59316),
				S.Format( StringTable.Lookup(59409), quotedPath ),
				StringTable.Lookup(59619),
				StringTable.Lookup(59797),
				StringTable.Lookup(59067) + Globals.DatabaseName,
				S.Format( StringTable.Lookup(59904), quotedPath ),
				StringTable.Lookup(60124),
				StringTable.Lookup(60674),
				StringTable.Lookup(60769),
				StringTable.Lookup(60792),
				StringTable.Lookup(60769)
			};

			S error = null;
			var server = TorlevikApi.TorlevikSqlConnection.GetDynamicSqlServer( default(TorlevikApi.TorlevikSqlConnection.DynamicSqlServerContext), GlobalSettings.ServerAddress, out error );
			if (server == null) {
				Dialogs.Stop( error );
				return;
			}

			SqlConnection connection = null;
			using (var login = new TorlevikTunnel.SqlDialogs.AskSqlLoginAsAdmin( server )) {
				if (login.ShowDialog( Globals.iw ) != DialogResult.OK) {
					return;
				}
				// The connection is read from the dialog before the using block disposes it.
				connection = login.Connection;
			}

			if (connection == null) {
				return;
			}

			bool success = true;
			using (SqlCommand scmd = new SqlCommand( S.Empty, connection )) {
				// Statements starting with the given prefix run with IsWeb set and their failures
				// are ignored. Any other failure returns at once, skipping the remaining
				// statements, the suffix update and the message.
				foreach (S  statement in statements) {
					scmd.CommandText = statement;
					bool isWeb = statement.StartsWith( StringTable.Lookup(60863) );
					TorlevikApi.Api.IsWeb = isWeb;
					var sresult = Api.SqlExec( scmd );
					TorlevikApi.Api.IsWeb = false;
					if (!isWeb && !sresult) {
						return;
					}
				}

				// The suffix is appended only once. The server update comes first, and the
				// in-memory value changes only if it succeeds, which is what
				// UpdateParamToggleState later reads.
				if (!Globals.Params[StringTable.Lookup(51628)].EndsWith( StringTable.Lookup(54298) )) {
					scmd.CommandText = StringTable.Lookup(60872);
					scmd.Parameters.AddWithValue( StringTable.Lookup(56536), Globals.Params[StringTable.Lookup(51628)] + StringTable.Lookup(54298) ).SqlDbType = SqlDbType.Char;
					if (Api.SqlExec( scmd )) {
						//
						// Updated local parameter
						//
						var parameters = Globals.Params;
						parameters[StringTable.Lookup(51628)] = parameters[StringTable.Lookup(51628)] + StringTable.Lookup(54298);
					} else {
						// A failed update only suppresses the final message.
						success = false;
					}
				}
			}

			if (success) {
				Dialogs.Stop( Api.Iif_langue( Globals.Langue, 14 ) );
			}
		}

		static void OnUpdateShieldCertifClick( object sender, EventArgs e ) {
			if (Dialogs.AnswerYesNo( _Divers.Iif_langue(
				Globals.Langue,
				StringTable.Lookup(61024),
				StringTable.Lookup(61115),
				StringTable.Lookup(61226)
			) )) {
				// After confirmation, the text returned by UpdateShieldCertif is shown as it is.
				Dialogs.Stop( _Divers.UpdateShieldCertif( ) );
			}
		}
	}
}
