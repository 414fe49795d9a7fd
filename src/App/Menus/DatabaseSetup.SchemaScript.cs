/*
 * Builds one large SQL batch for a database schema update, sends it as a single command, and reads
 * back one flag. The pieces come from text looked up by numeric id, and which ones go in depends
 * on the application kind, enabled options, version number and whether accounting is available.
 * RunSchemaUpdate appends everything in a fixed order to one StringBuilder and collects parameters
 * on the same SqlCommand as it goes. The private helpers turn ids into text or format it into the
 * builder. AppendParams, AppendParamRows and the position-parameter loop also add missing keys to
 * the shared Globals.Params dictionary, so that dictionary changes before the query runs and stays
 * changed even if the query fails.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using TorlevikApi;
using TorlevikUi;

using Sig = TorlevikUi.Sig;

namespace App.Menus
{
   internal static partial class DatabaseSetup
   {
      /// <summary>
      /// Returns false only when Api.Zselect yields null; otherwise it stores the first cell of the
      /// result in GlobalSettings.IsDossierBeingUpdated and returns true. Exceptions raised while
      /// building the batch, such as the ApplicationException for an unknown row condition,
      /// propagate to the caller before anything is sent.
      /// </summary>
      internal static bool RunSchemaUpdate()
      {
         // Holds the entire batch. Nothing reaches the server until CommandText is assigned near
         // the end, so the order of appends below is exactly the order in which the server meets
         // the statements.
         StringBuilder sql = new StringBuilder();

         // The command starts with the builder's current, still empty text. Its CommandText is
         // replaced just before execution, while its Parameters collection grows during the build.
         // The using block disposes the command after the query, or when an exception leaves the
         // method.
         using (SqlCommand sc = new SqlCommand(sql.ToString())) {
            sql.AppendLine(StringTable.Lookup(206469));
            sql.AppendLine(StringTable.Lookup(206524));
            sql.AppendLine();

            // Each name in this list produces one statement from the format at 206773 and one
            // parameter. The parameter's name is the prefix text at 201540 followed by the list
            // name.
            string[] tb = {
               StringTable.Lookup(206567), StringTable.Lookup(206588), StringTable.Lookup(206609), StringTable.Lookup(206630),
               StringTable.Lookup(206647), StringTable.Lookup(206668), StringTable.Lookup(206689), StringTable.Lookup(206710),
               StringTable.Lookup(206731), StringTable.Lookup(23053), StringTable.Lookup(47925), StringTable.Lookup(206752) };
            foreach (string s in tb) {
               sql.AppendFormat(StringTable.Lookup(206773), s);
               // The value comes from Globals.Params when the key exists, and is the empty string
               // otherwise, so a missing setting still yields a parameter. Assigning SqlDbType
               // after AddWithValue replaces the NVarChar type that AddWithValue infers for a
               // string with Char.
               sc.Parameters.AddWithValue(StringTable.Lookup(201540) + s, Globals.Params.ContainsKey(s) ? Globals.Params[s] : "").SqlDbType = SqlDbType.Char;
            }

            // A second list with its own statement format. Its parameters follow the same rules as
            // the first list: same prefix, a Globals.Params value or the empty string, and type
            // Char.
            string[] tb2 = {
               StringTable.Lookup(207313), StringTable.Lookup(207332), StringTable.Lookup(207351), StringTable.Lookup(207370),
               StringTable.Lookup(207389), StringTable.Lookup(207408), StringTable.Lookup(207427), StringTable.Lookup(207446),
               StringTable.Lookup(207465) };
            foreach (string s in tb2) {
               sql.AppendFormat(StringTable.Lookup(207484), s);
               sc.Parameters.AddWithValue(StringTable.Lookup(201540) + s, Globals.Params.ContainsKey(s) ? Globals.Params[s] : "").SqlDbType = SqlDbType.Char;
            }

            // Script is called with 5 only here and with 6 everywhere else; see Script for how the
            // repeat count changes the text.
            sql.AppendLine(Script(208056, 5));
            sql.AppendLine();
            // This block and the one at 90 are the only script blocks added regardless of
            // configuration.
            sql.AppendLine(Script(208628, 6));
            // Each following block is appended only when its condition holds, in the order
            // written. Moving a block changes the order in which the server runs it relative to
            // the others.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(27918)))
               sql.AppendLine(Script(210642, 6));
            // The equality checks pick exactly the two named kinds. The != Standard checks further
            // down match every kind except Standard.
            if (Globals.TorlevikAppl == TorlevikAppl.Albatros || Globals.TorlevikAppl == TorlevikAppl.Dossier)
               sql.AppendLine(Script(232220, 6));
            if (Globals.TorlevikAppl != TorlevikAppl.Standard)
               sql.AppendLine(Script(236320, 6));
            if (Globals.TorlevikComptaAvailable)
               sql.AppendLine(Script(240420, 6));
            if (Globals.TorlevikAppl != TorlevikAppl.Standard)
               sql.AppendLine(Script(247886, 6));
            // Needs both accounting availability and the option; either one alone adds nothing.
            if (Globals.TorlevikComptaAvailable && Globals.TorlevikOptions.Contains(StringTable.Lookup(25554)))
               sql.AppendLine(Script(252174, 6));
            if (Globals.TorlevikAppl != TorlevikAppl.Standard)
               sql.AppendLine(Script(256600, 6));
            if (Globals.TorlevikComptaAvailable && Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)))
               sql.AppendLine(Script(263298, 6));
            if (Globals.TorlevikAppl != TorlevikAppl.Standard)
               sql.AppendLine(Script(279736, 6));
            if (Globals.TorlevikComptaAvailable)
               sql.AppendLine(Script(310314, 6));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(87578)))
               sql.AppendLine(Script(369482, 6));
            if (Globals.TorlevikAppl != TorlevikAppl.Standard)
               sql.AppendLine(Script(380712, 6));
            if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros)
               sql.AppendLine(Script(426896, 6));
            if (Globals.TorlevikComptaAvailable)
               sql.AppendLine(Script(458346, 6));
            if (Globals.TorlevikComptaAvailable && Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)))
               sql.AppendLine(Script(485060, 6));
            if (Globals.TorlevikComptaAvailable && Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)))
               sql.AppendLine(Script(493366, 6));
            sql.AppendLine();
            // These blocks add an extra blank line after their script, but only when they are
            // included.
            if (Globals.TorlevikAppl != TorlevikAppl.Standard && Globals.TorlevikOptions.Contains(StringTable.Lookup(34837))) {
               sql.AppendLine(Script(498552, 6));
               sql.AppendLine();
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(73958))) {
               sql.AppendLine(Script(503034, 6));
               sql.AppendLine();
            }
            // Version gates are inclusive lower bounds. For example, a TorlevikVersion of 850
            // passes the 830 test here but fails the 870 test below.
            if (Globals.TorlevikVersion >= 830 && Globals.TorlevikAppl != TorlevikAppl.Standard)
               sql.AppendLine(Script(505364, 6));
            sql.AppendLine(Script(515524, 6));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(33252)))
               sql.AppendLine(Script(518400, 6));
            // Only for the Retail and Albatros kinds, and only when accounting is not available.
            if ((Globals.TorlevikAppl == TorlevikAppl.Retail || Globals.TorlevikAppl == TorlevikAppl.Albatros) && !Globals.TorlevikComptaAvailable)
               sql.AppendLine(Script(522834, 6));
            // Needs version 870 or later and a machine flagged in
            // GlobalSettings.IsDeveloperMachine.
            if (Globals.TorlevikVersion >= 870 && GlobalSettings.IsDeveloperMachine)
               sql.AppendLine(Script(524472, 6));

            // Fixed lines that appear in every batch, between the script blocks and the generated
            // index entries.
            sql.AppendLine(StringTable.Lookup(527898));
            sql.AppendLine(StringTable.Lookup(528320));
            sql.AppendLine(StringTable.Lookup(528596));
            sql.AppendLine();
            sql.AppendLine(StringTable.Lookup(528904));
            sql.AppendLine(StringTable.Lookup(529013));

            // Collects one text entry per generated statement before any formatting, so a single
            // loop at 122 can emit them with a shared format.
            List<string> signetIndex = new List<string>();
            // Enum.GetValues returns every declared value, sorted by underlying value. _Aucun is
            // skipped explicitly, and any module for which SigByModule returns null is skipped as
            // well.
            foreach (Sig._SigEnum sigmod in Enum.GetValues(typeof(Sig._SigEnum))) {
               if (sigmod == Sig._SigEnum._Aucun)
                  continue;
               Sig.Sig sig = Sig._SigsStatic.SigByModule(sigmod);
               if (sig == null)
                  continue;

               // Each remaining module adds two entries: its full name with one suffix, and
               // Api.Left of the name with 5 with another suffix.
               signetIndex.Add(sig.Module.ToString() + StringTable.Lookup(529373));
               signetIndex.Add(Api.Left(sig.Module.ToString(), 5) + StringTable.Lookup(529382));

               // When option 27918 is enabled, each module adds two more entries, giving four in
               // all. For example, three modules produce six entries without the option and twelve
               // with it.
               if (Globals.TorlevikOptions.Contains(StringTable.Lookup(27918))) {
                  signetIndex.Add(StringTable.Lookup(529393) + Api.Left(sig.Module.ToString(), 5) + StringTable.Lookup(529402));
                  signetIndex.Add(StringTable.Lookup(529393) + Api.Left(sig.Module.ToString(), 5) + StringTable.Lookup(31718));
               }
            }

            // One statement per collected entry, in collection order.
            foreach (string s in signetIndex) {
               sql.AppendFormat(StringTable.Lookup(529405), s);
            }
            sql.AppendLine();

            // Fixed lines emitted one per line through AppendLines.
            AppendLines(sql, 176355, 176905, 177455, 178005, 178555, 179105, 179647, 180189, 180739, 181285, 181827,
               182369, 182911, 183453, 184003, 184559, 185119, 185661, 186203, 186745, 187301, 529933);
            // Emits nine statements from one format, with the number 1 through 9 as argument {0}.
            for (int i = 1; i <= 9; i++) {
               sql.AppendFormat(StringTable.Lookup(530597), i);
            }
            AppendLines(sql, 531177, 531739, 532311, 532883, 533455);
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(534019)))
               sql.AppendLine(StringTable.Lookup(534026));
            AppendLines(sql, 534556, 534918, 534983);

            // Each entry has three strings in the order Column returns them, and they are
            // formatted into one statement each at 258. Inclusion follows the same kind, option
            // and version tests as the scripts.
            List<string[]> columns = new List<string[]>();
            columns.Add(Column(535040, 535051, 535066));
            columns.Add(Column(535093, 535108, 535123));
            columns.Add(Column(535093, 535182, 535193));
            columns.Add(Column(169028, 535246, 535261));
            // Everything up to the matching brace needs both option 20989 and a non-Standard kind.
            // The nested tests below narrow it further.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)) && Globals.TorlevikAppl != TorlevikAppl.Standard) {
               columns.Add(Column(535310, 535325, 535344));
               columns.Add(Column(535310, 535399, 535344));
               columns.Add(Column(535310, 535414, 535431));
               columns.Add(Column(535310, 535488, 535509));
               columns.Add(Column(535310, 535564, 535509));
               // The same key test, Retail, Albatros or option 535581, also gates parameters at
               // 308 and 327.
               if (Globals.TorlevikAppl == TorlevikAppl.Retail || Globals.TorlevikAppl == TorlevikAppl.Albatros || Globals.TorlevikOptions.Contains(StringTable.Lookup(535581)))
                  columns.Add(Column(535310, 535590, 535609));
               // Repeats five of the column and type id pairs from the block above on the table at
               // 535654, for the Dossier and Albatros kinds.
               if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros) {
                  columns.Add(Column(535654, 535325, 535344));
                  columns.Add(Column(535654, 535399, 535344));
                  columns.Add(Column(535654, 535414, 535431));
                  columns.Add(Column(535654, 535488, 535509));
                  columns.Add(Column(535654, 535564, 535509));
                  if (Globals.TorlevikAppl == TorlevikAppl.Albatros || Globals.TorlevikOptions.Contains(StringTable.Lookup(535581)))
                     columns.Add(Column(535654, 535590, 535609));
               }
               // Four columns on the table at 535669, added only when accounting is available
               // within this block.
               if (Globals.TorlevikComptaAvailable) {
                  columns.Add(Column(535669, 535325, 535684));
                  columns.Add(Column(535669, 535739, 535509));
                  columns.Add(Column(535669, 535754, 535509));
                  columns.Add(Column(535669, 535414, 535684));
               }
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535771)))
               columns.Add(Column(535310, 535771, 535780));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535845)))
               columns.Add(Column(535310, 535845, 535780));
            // Both columns share the column id 535854, but on two different tables.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535854))) {
               columns.Add(Column(535310, 535854, 535780));
               columns.Add(Column(535867, 535854, 535878));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(90953)))
               columns.Add(Column(535935, 535950, 535965));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(37194)))
               columns.Add(Column(536020, 536037, 535261));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(73958))) {
               columns.Add(Column(536020, 536050, 536063));
               columns.Add(Column(536090, 536050, 536063));
               columns.Add(Column(536107, 536050, 536063));
               columns.Add(Column(536107, 536124, 536145));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(33252))) {
               columns.Add(Column(536090, 536202, 535066));
               columns.Add(Column(535310, 536223, 536063));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(534019)))
               columns.Add(Column(41871, 536242, 535609));
            // Eight columns, needing accounting availability and option 23441 together.
            if (Globals.TorlevikComptaAvailable && Globals.TorlevikOptions.Contains(StringTable.Lookup(23441))) {
               columns.Add(Column(110448, 536253, 536274));
               columns.Add(Column(110448, 536331, 536352));
               columns.Add(Column(110448, 536433, 535609));
               columns.Add(Column(110448, 536454, 535509));
               columns.Add(Column(110448, 536469, 536488));
               columns.Add(Column(536545, 536562, 535509));
               columns.Add(Column(536575, 536590, 536609));
               columns.Add(Column(536654, 536669, 536680));
            }
            if (Globals.TorlevikComptaAvailable) {
               columns.Add(Column(536545, 536733, 535609));
               // Adds nine pairs, eighteen entries, whose column names end in the loop digit. For
               // example, i = 3 gives the text at 536767 followed by "3", and the text at 536786
               // followed by "3".
               for (int i = 1; i <= 9; i++) {
                  columns.Add(new[] { StringTable.Lookup(536752), StringTable.Lookup(536767) + i.ToString(), StringTable.Lookup(536145) });
                  columns.Add(new[] { StringTable.Lookup(536752), StringTable.Lookup(536786) + i.ToString(), StringTable.Lookup(535609) });
               }
               columns.Add(Column(536805, 536822, 536841));
            }
            // The nested tests repeat the same three column ids on the tables at 535310, 535654
            // and 535669 under different kind and accounting conditions.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(28219))) {
               if (Globals.TorlevikAppl != TorlevikAppl.Standard) {
                  columns.Add(Column(535310, 536896, 536841));
                  columns.Add(Column(535310, 536907, 536841));
                  columns.Add(Column(535310, 536922, 536841));
               }
               if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros) {
                  columns.Add(Column(535654, 536896, 536841));
                  columns.Add(Column(535654, 536907, 536841));
                  columns.Add(Column(535654, 536922, 536841));
               }
               if (Globals.TorlevikComptaAvailable) {
                  columns.Add(Column(535669, 536896, 536841));
                  columns.Add(Column(535669, 536907, 536841));
                  columns.Add(Column(535669, 536922, 536841));
               }
               columns.Add(Column(110448, 536935, 536841));
               columns.Add(Column(110448, 536950, 536841));
               // Only when accounting is not available. The same rule holds at 231.
               if (!Globals.TorlevikComptaAvailable)
                  columns.Add(Column(110448, 536967, 536988));
               if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros || Globals.TorlevikComptaAvailable) {
                  columns.Add(Column(110455, 537043, 536841));
                  columns.Add(Column(110455, 537058, 536841));
                  if (!Globals.TorlevikComptaAvailable)
                     columns.Add(Column(110455, 537075, 536988));
               }
               if (Globals.TorlevikAppl != TorlevikAppl.Standard)
                  columns.Add(Column(41871, 537096, 536988));
               if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros)
                  columns.Add(Column(41871, 537117, 536988));
            }
            // These closing entries are added in every configuration, although option and version
            // gated entries are mixed in between them.
            columns.Add(Column(535935, 537138, 536145));
            columns.Add(Column(535935, 537159, 535609));
            columns.Add(Column(535935, 537180, 535609));
            columns.Add(Column(537201, 537222, 535780));
            columns.Add(Column(535935, 537239, 535609));
            columns.Add(Column(535935, 537258, 535609));
            columns.Add(Column(535935, 537275, 535509));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(27918)))
               columns.Add(Column(537294, 537311, 535344));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(85158)))
               columns.Add(Column(536545, 537322, 536145));
            // Both the version gate and option 537335 must hold. The same pair gates parameters at
            // 410.
            if (Globals.TorlevikVersion >= 860 && Globals.TorlevikOptions.Contains(StringTable.Lookup(537335))) {
               columns.Add(Column(110448, 537346, 537367));
               columns.Add(Column(535310, 537418, 537367));
            }
            columns.Add(Column(535935, 537435, 535609));
            columns.Add(Column(535935, 537456, 536145));
            columns.Add(Column(535935, 537477, 537498));

            // Formats table, column and type into the text at 537553 as {0}, {1} and {2}.
            foreach (string[] column in columns) {
               sql.AppendFormat(StringTable.Lookup(537553), column[0], column[1], column[2]);
            }

            // Maps parameter names to default values, later written by AppendParams at 465.
            // Dictionary.Add throws ArgumentException on a repeated key, so no two branches,
            // including the rows read at 461, may produce the same name in one configuration.
            Dictionary<string, string> paramDefaults = new Dictionary<string, string>();
            paramDefaults.Add(StringTable.Lookup(538119), StringTable.Lookup(538138));
            paramDefaults.Add(StringTable.Lookup(538147), StringTable.Lookup(538138));
            if (Globals.TorlevikComptaAvailable) {
               paramDefaults.Add(StringTable.Lookup(538164), StringTable.Lookup(538138));
               paramDefaults.Add(StringTable.Lookup(538181), StringTable.Lookup(538138));
               paramDefaults.Add(StringTable.Lookup(538202), StringTable.Lookup(538138));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)))
               paramDefaults.Add(StringTable.Lookup(538223), StringTable.Lookup(538138));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(34837))) {
               paramDefaults.Add(StringTable.Lookup(538244), StringTable.Lookup(538138));
               paramDefaults.Add(StringTable.Lookup(538263), StringTable.Lookup(76100));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(34837))) {
               paramDefaults.Add(StringTable.Lookup(538282), StringTable.Lookup(538138));
               paramDefaults.Add(StringTable.Lookup(538303), StringTable.Lookup(18551));
            }
            paramDefaults.Add(StringTable.Lookup(538324), StringTable.Lookup(538138));
            paramDefaults.Add(StringTable.Lookup(538341), StringTable.Lookup(85054));
            paramDefaults.Add(StringTable.Lookup(538358), StringTable.Lookup(538379));
            paramDefaults.Add(StringTable.Lookup(538394), StringTable.Lookup(18558));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(85174)))
               paramDefaults.Add(StringTable.Lookup(538413), StringTable.Lookup(18551));
            // The largest group, added only for the Dossier and Albatros kinds. Several of these
            // defaults are the empty string.
            if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros) {
               paramDefaults.Add(StringTable.Lookup(538434), "");
               paramDefaults.Add(StringTable.Lookup(538453), "");
               paramDefaults.Add(StringTable.Lookup(538470), "");
               paramDefaults.Add(StringTable.Lookup(538491), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538512), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538533), StringTable.Lookup(76100));
               paramDefaults.Add(StringTable.Lookup(538554), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(50508), StringTable.Lookup(76100));
               paramDefaults.Add(StringTable.Lookup(538573), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(538594), StringTable.Lookup(538607));
               paramDefaults.Add(StringTable.Lookup(538626), StringTable.Lookup(50523));
               paramDefaults.Add(StringTable.Lookup(538647), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(538668), StringTable.Lookup(76100));
               paramDefaults.Add(StringTable.Lookup(538683), StringTable.Lookup(50523));
               paramDefaults.Add(StringTable.Lookup(538704), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538725), "");
               paramDefaults.Add(StringTable.Lookup(538746), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538767), "");
               paramDefaults.Add(StringTable.Lookup(538788), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538809), "");
            }
            if (Globals.TorlevikAppl == TorlevikAppl.Retail || Globals.TorlevikAppl == TorlevikAppl.Albatros || Globals.TorlevikOptions.Contains(StringTable.Lookup(535581)))
               paramDefaults.Add(StringTable.Lookup(538830), StringTable.Lookup(18551));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(37194))) {
               paramDefaults.Add(StringTable.Lookup(538849), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(538866), "");
               paramDefaults.Add(StringTable.Lookup(538885), StringTable.Lookup(50523));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(73958))) {
               paramDefaults.Add(StringTable.Lookup(538906), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(538927), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538948), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(538969), StringTable.Lookup(18551));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(538990))) {
               paramDefaults.Add(StringTable.Lookup(539001), StringTable.Lookup(76100));
               paramDefaults.Add(StringTable.Lookup(539022), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(539043), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(539064), StringTable.Lookup(18551));
            }
            if (Globals.TorlevikAppl == TorlevikAppl.Retail || Globals.TorlevikAppl == TorlevikAppl.Albatros || Globals.TorlevikOptions.Contains(StringTable.Lookup(535581))) {
               paramDefaults.Add(StringTable.Lookup(539083), "");
               paramDefaults.Add(StringTable.Lookup(539100), StringTable.Lookup(18558));
            }
            // Only for non-Standard kinds. The nested version tests add more keys: two at 850 or
            // later, and one more at 860 or later on a developer machine.
            if (Globals.TorlevikAppl != TorlevikAppl.Standard) {
               paramDefaults.Add(StringTable.Lookup(539121), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(47925), StringTable.Lookup(50523));
               paramDefaults.Add(StringTable.Lookup(539138), "");
               paramDefaults.Add(StringTable.Lookup(539155), StringTable.Lookup(76100));
               paramDefaults.Add(StringTable.Lookup(539176), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(539195), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(539214), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(539235), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(539256), StringTable.Lookup(539277));
               paramDefaults.Add(StringTable.Lookup(539288), "");
               paramDefaults.Add(StringTable.Lookup(539309), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(539330), "");
               if (Globals.TorlevikVersion >= 850) {
                  paramDefaults.Add(StringTable.Lookup(539341), "");
                  paramDefaults.Add(StringTable.Lookup(539354), "");
               }
               if (Globals.TorlevikVersion >= 860 && GlobalSettings.IsDeveloperMachine)
                  paramDefaults.Add(StringTable.Lookup(539367), "");
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)))
               paramDefaults.Add(StringTable.Lookup(539386), StringTable.Lookup(18551));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(43578)))
               paramDefaults.Add(StringTable.Lookup(539403), StringTable.Lookup(18558));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(73958))) {
               paramDefaults.Add(StringTable.Lookup(539424), StringTable.Lookup(18551));
               if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros)
                  paramDefaults.Add(StringTable.Lookup(539445), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(539466), StringTable.Lookup(18551));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(27918)))
               paramDefaults.Add(StringTable.Lookup(537138), "");
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535581))) {
               paramDefaults.Add(StringTable.Lookup(539487), StringTable.Lookup(18558));
               paramDefaults.Add(StringTable.Lookup(539508), StringTable.Lookup(18558));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(33252))) {
               paramDefaults.Add(StringTable.Lookup(539529), StringTable.Lookup(539548));
               paramDefaults.Add(StringTable.Lookup(539555), StringTable.Lookup(539576));
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(85165)))
               paramDefaults.Add(StringTable.Lookup(539579), StringTable.Lookup(18551));
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)))
               paramDefaults.Add(StringTable.Lookup(539600), StringTable.Lookup(50523));
            // The only place in this file that tests for the Light kind.
            if (Globals.TorlevikAppl == TorlevikAppl.Light)
               paramDefaults.Add(StringTable.Lookup(539621), StringTable.Lookup(539638));
            paramDefaults.Add(StringTable.Lookup(539651), StringTable.Lookup(18551));
            if (Globals.TorlevikVersion >= 850 && Globals.TorlevikAppl != TorlevikAppl.Standard) {
               paramDefaults.Add(StringTable.Lookup(37595), StringTable.Lookup(18551));
               if (Globals.TorlevikAppl == TorlevikAppl.Dossier || Globals.TorlevikAppl == TorlevikAppl.Albatros)
                  paramDefaults.Add(StringTable.Lookup(37616), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(539672), "");
               paramDefaults.Add(StringTable.Lookup(539693), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(539714), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(539735), StringTable.Lookup(76100));
            }
            if (Globals.TorlevikVersion >= 860 && Globals.TorlevikAppl != TorlevikAppl.Standard) {
               // The default is the current year's number as text followed by the text at 539777,
               // so it depends on the day the update runs.
               paramDefaults.Add(StringTable.Lookup(539756), DateTime.Today.Year.ToString() + StringTable.Lookup(539777));
               paramDefaults.Add(StringTable.Lookup(539786), DateTime.Today.Year.ToString() + StringTable.Lookup(539777));
               paramDefaults.Add(StringTable.Lookup(206752), StringTable.Lookup(50523));
               paramDefaults.Add(StringTable.Lookup(539807), StringTable.Lookup(18551));
            }
            if (Globals.TorlevikVersion >= 850 && Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)))
               paramDefaults.Add(StringTable.Lookup(539828), StringTable.Lookup(539849));
            if (Globals.TorlevikVersion >= 850 && Globals.TorlevikOptions.Contains(StringTable.Lookup(27918))) {
               paramDefaults.Add(StringTable.Lookup(539856), "");
               paramDefaults.Add(StringTable.Lookup(539873), "");
            }
            paramDefaults.Add(StringTable.Lookup(539890), StringTable.Lookup(18551));
            // Picks 18551 when neither of the two files named by GlobalSettings.Theme plus a
            // suffix exists, and 18558 when at least one exists. The paths are formed by plain
            // concatenation, so Theme must already end where the suffix can follow.
            paramDefaults.Add(StringTable.Lookup(539911),
               !File.Exists(GlobalSettings.Theme + StringTable.Lookup(539932)) && !File.Exists(GlobalSettings.Theme + StringTable.Lookup(539963))
                  ? StringTable.Lookup(18551)
                  : StringTable.Lookup(18558));
            if (Globals.TorlevikVersion >= 860) {
               paramDefaults.Add(StringTable.Lookup(539994), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(540015), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(540036), StringTable.Lookup(18551));
               paramDefaults.Add(StringTable.Lookup(540057), StringTable.Lookup(50523));
            }
            if (Globals.TorlevikVersion >= 860 && Globals.TorlevikOptions.Contains(StringTable.Lookup(537335))) {
               paramDefaults.Add(StringTable.Lookup(540074), "");
               paramDefaults.Add(StringTable.Lookup(540091), "");
               paramDefaults.Add(StringTable.Lookup(540112), "");
            }
            if (Globals.TorlevikVersion >= 860 && Globals.TorlevikComptaAvailable)
               paramDefaults.Add(StringTable.Lookup(540129), StringTable.Lookup(18551));

            // Adds more defaults from rows of the first table of a resource DataSet, filtered with
            // DataTable.Select using the expression at 540177.
            if (Globals.TorlevikComptaAvailable) {
               DataSet paramSet = Globals.MainResources.XmlToDataSet(StringTable.Lookup(540150));
               foreach (DataRow row in paramSet.Tables[0].Select(StringTable.Lookup(540177))) {
                  // The row's condition text decides whether it is included. The first branch that
                  // matches wins.
                  string condition = row[StringTable.Lookup(540244)].ToString();
                  // Read through the indexer, so Globals.Params must already hold this key when
                  // accounting is available. The same key appears in the first parameter list at
                  // 26.
                  string edition = Globals.Params[StringTable.Lookup(23053)];
                  bool include;
                  // An empty condition or any of these five texts always includes the row.
                  if (condition == "" || condition == StringTable.Lookup(540263) || condition == StringTable.Lookup(540304)
                     || condition == StringTable.Lookup(540345) || condition == StringTable.Lookup(540386) || condition == StringTable.Lookup(540427))
                     include = true;
                  else if (condition == StringTable.Lookup(540468) || condition == StringTable.Lookup(540571) || condition == StringTable.Lookup(540674))
                     include = Globals.TorlevikOptions.Contains(StringTable.Lookup(23441));
                  else if (condition == StringTable.Lookup(540723))
                     include = Globals.TorlevikAppl == TorlevikAppl.Dossier;
                  else if (condition == StringTable.Lookup(540828) || condition == StringTable.Lookup(540863))
                     include = edition == StringTable.Lookup(21650);
                  else if (condition == StringTable.Lookup(540948))
                     include = edition == StringTable.Lookup(22582);
                  else if (condition == StringTable.Lookup(540983))
                     include = edition == StringTable.Lookup(21650) || edition == StringTable.Lookup(23048);
                  else if (condition == StringTable.Lookup(541060))
                     include = edition == StringTable.Lookup(23048);
                  else if (condition == StringTable.Lookup(541250))
                     include = Globals.TorlevikOptions.Contains(StringTable.Lookup(85151));
                  else if (condition == StringTable.Lookup(541297))
                     include = Globals.TorlevikOptions.Contains(StringTable.Lookup(85158));
                  else if (condition == StringTable.Lookup(541344))
                     include = Globals.TorlevikAppl != TorlevikAppl.Standard;
                  else if (condition == StringTable.Lookup(541399))
                     include = Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)) && edition == StringTable.Lookup(21650);
                  else if (condition == StringTable.Lookup(541496))
                     include = Globals.TorlevikVersion >= 830;
                  else if (condition == StringTable.Lookup(541537))
                     include = Globals.TorlevikVersion >= 850;
                  else if (condition == StringTable.Lookup(541578))
                     include = Globals.TorlevikVersion >= 850 && Globals.TorlevikOptions.Contains(StringTable.Lookup(23441));
                  else if (condition == StringTable.Lookup(541677))
                     include = Globals.TorlevikVersion >= 860;
                  else if (condition == StringTable.Lookup(541718))
                     include = Globals.TorlevikVersion >= 860 && Globals.TorlevikOptions.Contains(StringTable.Lookup(23441));
                  else
                     throw new ApplicationException(StringTable.Lookup(541817) + condition);

                  // The name column becomes the key and the value column the default. A name
                  // already added above makes Add throw.
                  if (include)
                     paramDefaults.Add(row[StringTable.Lookup(54289)].ToString(), row[StringTable.Lookup(18759)].ToString());
               }
            }

            // Writes every default collected so far as a statement pair, using the formats at
            // 541892 and 542068.
            AppendParams(sql, paramDefaults, 541892, 542068);

            // A separate set of defaults with its own statement formats, for non-Standard kinds
            // with accounting. It is written right after the main set.
            if (Globals.TorlevikComptaAvailable && Globals.TorlevikAppl != TorlevikAppl.Standard) {
               Dictionary<string, string> comptaParams = new Dictionary<string, string>();
               comptaParams.Add(StringTable.Lookup(542220), StringTable.Lookup(18558));
               comptaParams.Add(StringTable.Lookup(542237), StringTable.Lookup(18558));
               comptaParams.Add(StringTable.Lookup(542256), StringTable.Lookup(18558));
               comptaParams.Add(StringTable.Lookup(542277), StringTable.Lookup(18558));
               comptaParams.Add(StringTable.Lookup(542298), StringTable.Lookup(542313));
               comptaParams.Add(StringTable.Lookup(542320), StringTable.Lookup(76100));
               comptaParams.Add(StringTable.Lookup(542341), StringTable.Lookup(18558));
               comptaParams.Add(StringTable.Lookup(542362), "");
               comptaParams.Add(StringTable.Lookup(542383), StringTable.Lookup(542402));
               comptaParams.Add(StringTable.Lookup(542415), StringTable.Lookup(542402));
               comptaParams.Add(StringTable.Lookup(542434), StringTable.Lookup(18558));
               comptaParams.Add(StringTable.Lookup(542451), StringTable.Lookup(47944));
               comptaParams.Add(StringTable.Lookup(542472), StringTable.Lookup(539576));
               comptaParams.Add(StringTable.Lookup(542489), StringTable.Lookup(542506));
               comptaParams.Add(StringTable.Lookup(542511), "");
               AppendParams(sql, comptaParams, 542528, 542710);
            }

            // Option 535771 adds its own defaults and then a run of fixed lines. The same option
            // also added a column at 166 and adds a position parameter at 525.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535771))) {
               Dictionary<string, string> optionParams = new Dictionary<string, string>();
               optionParams.Add(StringTable.Lookup(542868), StringTable.Lookup(542889));
               optionParams.Add(StringTable.Lookup(542894), StringTable.Lookup(542915));
               optionParams.Add(StringTable.Lookup(542922), StringTable.Lookup(542941));
               optionParams.Add(StringTable.Lookup(542946), StringTable.Lookup(542967));
               optionParams.Add(StringTable.Lookup(542972), StringTable.Lookup(542993));
               optionParams.Add(StringTable.Lookup(542996), StringTable.Lookup(76100));
               optionParams.Add(StringTable.Lookup(543017), StringTable.Lookup(543038));
               optionParams.Add(StringTable.Lookup(543055), StringTable.Lookup(543072));
               AppendParams(sql, optionParams, 543087, 543269);
               AppendLines(sql, 543427, 543615, 544045, 544221, 544361, 544551, 544981, 545163);
            }

            // Each key maps to five values that AppendParamRows passes as format arguments {1} to
            // {5}. Only the first value is stored in Globals.Params, so a key whose first element
            // is "" records the empty string there.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535845))) {
               Dictionary<string, string[]> rowParams = new Dictionary<string, string[]>();
               rowParams.Add(StringTable.Lookup(545299), new[] { "", StringTable.Lookup(545320), StringTable.Lookup(545341), StringTable.Lookup(545341), StringTable.Lookup(545341) });
               rowParams.Add(StringTable.Lookup(545364), new[] { "", StringTable.Lookup(8915), StringTable.Lookup(545385), StringTable.Lookup(545404), StringTable.Lookup(8938) });
               rowParams.Add(StringTable.Lookup(545413), new[] { "", StringTable.Lookup(545432), StringTable.Lookup(545457), StringTable.Lookup(545478), StringTable.Lookup(11707) });
               rowParams.Add(StringTable.Lookup(545495), new[] { StringTable.Lookup(545512), StringTable.Lookup(545517), StringTable.Lookup(545517), StringTable.Lookup(545517), StringTable.Lookup(545548) });
               rowParams.Add(StringTable.Lookup(545579), new[] { StringTable.Lookup(545598), StringTable.Lookup(545607), StringTable.Lookup(545650), StringTable.Lookup(545691), StringTable.Lookup(545732) });
               AppendParamRows(sql, rowParams, 545771, 545953);
            }
            // Same shape as above with a single key and its own pair of formats.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535854))) {
               Dictionary<string, string[]> rowParams = new Dictionary<string, string[]>();
               rowParams.Add(StringTable.Lookup(546239), new[] { StringTable.Lookup(545598), StringTable.Lookup(545607), StringTable.Lookup(545650), StringTable.Lookup(545691), StringTable.Lookup(545732) });
               AppendParamRows(sql, rowParams, 546260, 546446);
            }

            // The stem is run through Api.UnquoteSql once and then passed to both statements of
            // every position parameter.
            string posStem = Api.UnquoteSql(TorlevikUi.Forms.Param.ParamOptionsForm.ParamPosStem());
            Dictionary<string, string> posParams = new Dictionary<string, string>();
            posParams.Add(StringTable.Lookup(546736), StringTable.Lookup(546757));
            posParams.Add(StringTable.Lookup(546770), "");
            posParams.Add(StringTable.Lookup(48717), "");
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(534019))) {
               posParams.Add(StringTable.Lookup(546791), "");
               posParams.Add(StringTable.Lookup(546808), "");
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535771)))
               posParams.Add(StringTable.Lookup(546825), "");
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535845))) {
               posParams.Add(StringTable.Lookup(546844), "");
               posParams.Add(StringTable.Lookup(546865), "");
            }
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(535854))) {
               posParams.Add(StringTable.Lookup(546886), "");
               posParams.Add(StringTable.Lookup(546905), "");
            }
            // Each position parameter yields two statements: one with the key and stem, and one
            // with the key, the unquoted value and the stem. As in AppendParams, Globals.Params
            // receives the raw value only when the key is absent.
            foreach (KeyValuePair<string, string> param in posParams) {
               sql.AppendFormat(StringTable.Lookup(546926), param.Key, posStem);
               sql.AppendFormat(StringTable.Lookup(547096), param.Key, Api.UnquoteSql(param.Value), posStem);
               if (!Globals.Params.ContainsKey(param.Key))
                  Globals.Params.Add(param.Key, param.Value);
            }

            // Needs Globals.McdAvailable and version 840 or later.
            if (Globals.McdAvailable && Globals.TorlevikVersion >= 840)
               AppendLines(sql, 547242, 547430, 547594, 547782);

            // Inserts the text returned by the main form for a null argument, at this fixed point
            // in the batch.
            sql.AppendLine(GlobalSettings.MainForm.GetReqSqlUpdateSequenc(null));

            // Frames one statement per entry of Sig._SigsStatic.Sigs between fixed opening and
            // closing lines. Each statement gets the module and the lowercased Letter1.
            if (Globals.TorlevikOptions.Contains(StringTable.Lookup(43578))) {
               sql.AppendLine();
               AppendLines(sql, 547946, 548017, 548136, 548191, 548200, 548257);
               // Unlike the enum loop at 106, this uses the Sigs collection directly, with no
               // _Aucun or null filter in this code.
               foreach (Sig.Sig sig in Sig._SigsStatic.Sigs) {
                  sql.AppendFormat(StringTable.Lookup(548623), sig.Module, sig.Letter1.ToLower());
               }
               AppendLines(sql, 548799, 548826, 548835);
               sql.AppendLine();
            }

            // Builds one text in which the value at 36576 comes before the first module name and
            // after each one, followed by the text at 193369. For modules A and B it reads: sep,
            // A, sep, B, sep, tail.
            StringBuilder sb = new StringBuilder(StringTable.Lookup(36576));
            foreach (Sig.Sig sig in Sig._SigsStatic.Sigs) {
               sb.Append(sig.Module.ToString() + StringTable.Lookup(36576));
            }
            sb.Append(StringTable.Lookup(193369));
            // The module list travels as a VarChar parameter rather than being written into the
            // SQL text.
            sc.Parameters.AddWithValue(StringTable.Lookup(548874), sb.ToString()).SqlDbType = SqlDbType.VarChar;

            // Some ids, such as 548191 and 548826, appear in several runs, so one fragment can
            // occur more than once in the batch.
            AppendLines(sql, 548891, 549014, 549139, 549575, 549614, 549675, 549782, 548191, 549827, 549874);
            foreach (Sig.Sig sig in Sig._SigsStatic.Sigs) {
               // The third argument is the text at 550344 for the Cli module and the text at
               // 152796 for every other module.
               sql.AppendFormat(StringTable.Lookup(550172), sig.Module, sig.Letter1.ToLower(),
                  sig.Module == Sig._SigEnum.Cli ? StringTable.Lookup(550344) : StringTable.Lookup(152796));
            }
            AppendLines(sql, 550357, 548826, 550426, 550459, 550522, 550631, 548191, 550678, 550727);
            // Another per-module statement, with the same arguments as at 551, using its own
            // format.
            foreach (Sig.Sig sig in Sig._SigsStatic.Sigs) {
               sql.AppendFormat(StringTable.Lookup(551031), sig.Module, sig.Letter1.ToLower());
            }
            AppendLines(sql, 550357, 548826, 551205, 551240, 551361);
            sql.AppendLine();

            // Added only when Globals.CliLivInLignesV is set. The block of fixed lines ends with a
            // blank line.
            if (Globals.CliLivInLignesV) {
               AppendLines(sql, 551396, 551479, 552313, 552453, 548191, 552512, 552523, 552819, 552838, 553030, 553097, 553112);
               sql.AppendLine();
            }
            // Extra fixed lines added only when Globals.IsSqlAzure is set.
            if (Globals.IsSqlAzure)
               AppendLines(sql, 553119, 553253, 553304, 553648, 553703, 553812, 553861, 553872, 554134, 554251, 554258, 554315, 554382, 554433);

            sql.AppendLine();
            // The last line of the batch comes after everything else.
            sql.AppendLine(StringTable.Lookup(554490));

            // Only here does the command receive the assembled text, after all parameters have
            // been added.
            sc.CommandText = sql.ToString();
            // Runs the whole batch against GlobalSettings.ServerAddress in one call. A null result
            // ends the method with false, while the earlier additions to Globals.Params remain.
            DataSet result = Api.Zselect(GlobalSettings.ServerAddress, sc);
            if (result == null)
               return false;
            // Expects at least one table with at least one row. Convert.ToBoolean accepts a bit, a
            // number where nonzero means true, or the text True or False.
            GlobalSettings.IsDossierBeingUpdated = Convert.ToBoolean(result.Tables[0].Rows[0][0]);
         }
         return true;
      }

      /// <summary>
      /// Replaces every occurrence of the text at 20381 with the text at 67422. It then collapses
      /// the text at 19838 followed by Api.Replicate of 67422 and repeat back to 19838 alone. The
      /// order matters, because the first replacement can create runs that the second one removes.
      /// String.Replace works left to right on non-overlapping matches.
      /// </summary>
      private static string Script(int id, int repeat)
      {
         return StringTable.Lookup(id)
            .Replace(StringTable.Lookup(20381), StringTable.Lookup(67422))
            .Replace(StringTable.Lookup(19838) + Api.Replicate(StringTable.Lookup(67422), repeat), StringTable.Lookup(19838));
      }

      /// <summary>
      /// Returns table, column and type text in that order, which is the order the format at 537553
      /// expects.
      /// </summary>
      private static string[] Column(int table, int column, int type)
      {
         return new[] { StringTable.Lookup(table), StringTable.Lookup(column), StringTable.Lookup(type) };
      }

      /// <summary>
      /// Appends the text for each id on its own line, in argument order. Calling it with no ids
      /// appends nothing.
      /// </summary>
      private static void AppendLines(StringBuilder sql, params int[] ids)
      {
         foreach (int id in ids) {
            sql.AppendLine(StringTable.Lookup(id));
         }
      }

      /// <summary>
      /// For each pair, in the dictionary's enumeration order, appends a statement with the key as
      /// {0} and a second with the key and the unquoted value as {0} and {1}. Globals.Params
      /// receives the raw value only when the key is missing. For example, if it already maps K to
      /// x and the default is y, both statements are still appended but Globals.Params keeps x.
      /// </summary>
      private static void AppendParams(StringBuilder sql, Dictionary<string, string> values, int keyFormat, int valueFormat)
      {
         foreach (KeyValuePair<string, string> param in values) {
            sql.AppendFormat(StringTable.Lookup(keyFormat), param.Key);
            sql.AppendFormat(StringTable.Lookup(valueFormat), param.Key, Api.UnquoteSql(param.Value));
            if (!Globals.Params.ContainsKey(param.Key))
               Globals.Params.Add(param.Key, param.Value);
         }
      }

      /// <summary>
      /// Like AppendParams, but each array must have at least five elements, passed as {1} to {5}
      /// after the key. Globals.Params receives element 0 when the key is absent.
      /// </summary>
      private static void AppendParamRows(StringBuilder sql, Dictionary<string, string[]> values, int keyFormat, int valueFormat)
      {
         foreach (KeyValuePair<string, string[]> param in values) {
            sql.AppendFormat(StringTable.Lookup(keyFormat), param.Key);
            sql.AppendFormat(StringTable.Lookup(valueFormat), param.Key, param.Value[0], param.Value[1], param.Value[2], param.Value[3], param.Value[4]);
            if (!Globals.Params.ContainsKey(param.Key))
               Globals.Params.Add(param.Key, param.Value[0]);
         }
      }
   }
}
