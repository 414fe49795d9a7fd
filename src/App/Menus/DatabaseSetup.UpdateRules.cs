/*
 * Decides whether a named update rule applies, reads a text resource embedded in the running
 * assembly, and fills a placeholder in a text body with field entries taken from one module's
 * signature. Rule names and resource names are not literals: every one is fetched from StringTable
 * by number, and rule matching is exact, case-sensitive string equality. A rule's result depends
 * on four things: the application kind in Globals.TorlevikAppl, option codes held in
 * Globals.TorlevikOptions, the Globals.TorlevikComptaAvailable flag, and, for some rules, boolean
 * columns of the DataRow passed in. The three helpers share no state with each other.
 */
namespace App.Menus
{
    using TorlevikUi;
    using TorlevikUi.Sig;
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Resources;
    using System.Text;
    
    internal static partial class DatabaseSetup
    {
        /// <summary>
        /// Rules are tested in a fixed order and the first match returns, so a rule string that
        /// matched two lookups would only ever reach the earlier branch. Row columns are read
        /// through Convert.ToBoolean, which turns null into false but throws on DBNull.Value, and a
        /// column name the row's table lacks makes the indexer throw.
        /// </summary>
        private static bool EvaluateRule(DataRow row, string rule)
        {
            // The empty rule means "no condition" and is answered before any StringTable lookup.
            if ((rule == ""))
            {
                return true;
            }
            if ((rule == StringTable.Lookup(590156)))
            {
                // True only when the application is neither Compta nor Hybride and option 73958 is
                // enabled; for example, Compta with that option gives false.
                return ((Globals.TorlevikAppl != TorlevikAppl.Compta) 
                            && ((Globals.TorlevikAppl != TorlevikAppl.Hybride) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(73958))));
            }
            if ((rule == StringTable.Lookup(590300)))
            {
                // Needs the first column false and the second true: (false, true) gives true,
                // (true, true) gives false. The rule tested later, at the check for 593783, needs
                // both columns true.
                return (!System.Convert.ToBoolean(row[StringTable.Lookup(590423)]) 
                            && System.Convert.ToBoolean(row[StringTable.Lookup(590444)]));
            }
            if ((rule == StringTable.Lookup(590475)))
            {
                // Same option test as the first rule but with the opposite application test, so
                // when option 73958 is on exactly one of the two holds, and when it is off neither
                // does.
                return (((Globals.TorlevikAppl == TorlevikAppl.Compta) 
                            || (Globals.TorlevikAppl == TorlevikAppl.Hybride)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(73958)));
            }
            if ((rule == StringTable.Lookup(590617)))
            {
                // The next three rules cover the case where option 85151 is off; the rules from
                // 591009 to 591352 are their counterparts for when it is on.
                return (!Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)));
            }
            if ((rule == StringTable.Lookup(590728)))
            {
                // With 85151 off, this rule and the next split on option 28219: absent here,
                // present there, so exactly one of them is true.
                return (!Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && !Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)));
            }
            if ((rule == StringTable.Lookup(590843)))
            {
                return (!Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)));
            }
            if ((rule == StringTable.Lookup(590958)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(85151));
            }
            if ((rule == StringTable.Lookup(591009)))
            {
                return (Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(20989)));
            }
            if ((rule == StringTable.Lookup(591120)))
            {
                return (Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(25554)));
            }
            if ((rule == StringTable.Lookup(591237)))
            {
                // With 85151 on, this rule and the next split on 28219 the same way as the pair
                // above.
                return (Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && !Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)));
            }
            if ((rule == StringTable.Lookup(591352)))
            {
                return (Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(28219)));
            }
            if ((rule == StringTable.Lookup(591467)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(25554));
            }
            if ((rule == StringTable.Lookup(591524)))
            {
                // Complement of the next rule: for any state exactly one of the two returns true.
                return Globals.TorlevikComptaAvailable;
            }
            if ((rule == StringTable.Lookup(591577)))
            {
                return !Globals.TorlevikComptaAvailable;
            }
            if ((rule == StringTable.Lookup(591630)))
            {
                // Every rule from here to the check for 592606 first needs the Compta flag, so
                // each one is false while that flag is off, whatever the options.
                return (Globals.TorlevikComptaAvailable 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(591745)));
            }
            if ((rule == StringTable.Lookup(591754)))
            {
                return (Globals.TorlevikComptaAvailable 
                            && !Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)));
            }
            if ((rule == StringTable.Lookup(591867)))
            {
                return (Globals.TorlevikComptaAvailable 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)));
            }
            if ((rule == StringTable.Lookup(591980)))
            {
                return (Globals.TorlevikComptaAvailable 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(23441)));
            }
            if ((rule == StringTable.Lookup(592095)))
            {
                return (Globals.TorlevikComptaAvailable 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(25554)));
            }
            if ((rule == StringTable.Lookup(592214)))
            {
                // Needs three conditions at once: the Compta flag, option 25554 and option 85151.
                return (Globals.TorlevikComptaAvailable 
                            && (Globals.TorlevikOptions.Contains(StringTable.Lookup(25554)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(85151))));
            }
            if ((rule == StringTable.Lookup(592394)))
            {
                return (Globals.TorlevikComptaAvailable 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(85158)));
            }
            if ((rule == StringTable.Lookup(592507)))
            {
                return (Globals.TorlevikComptaAvailable 
                            && (Globals.TorlevikAppl == TorlevikAppl.Compta));
            }
            if ((rule == StringTable.Lookup(592606)))
            {
                // Because && short-circuits, the row column is read only when the Compta flag is
                // set, so a row without that column does not throw while the flag is off.
                return (Globals.TorlevikComptaAvailable 
                            && System.Convert.ToBoolean(row[StringTable.Lookup(592725)]));
            }
            if ((rule == StringTable.Lookup(592752)))
            {
                return !Globals.TorlevikOptions.Contains(StringTable.Lookup(85158));
            }
            if ((rule == StringTable.Lookup(592803)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(85158));
            }
            if ((rule == StringTable.Lookup(592854)))
            {
                return (Globals.TorlevikOptions.Contains(StringTable.Lookup(37194)) 
                            && Globals.TorlevikOptions.Contains(StringTable.Lookup(73958)));
            }
            if ((rule == StringTable.Lookup(592967)))
            {
                return (Globals.TorlevikAppl != TorlevikAppl.Torlevik);
            }
            if ((rule == StringTable.Lookup(593026)))
            {
                // Compta and Hybride both differ from Torlevik, so the first test never changes
                // the outcome and the result equals that of the rule at 593378.
                return ((Globals.TorlevikAppl != TorlevikAppl.Torlevik) 
                            && ((Globals.TorlevikAppl == TorlevikAppl.Compta) 
                            || (Globals.TorlevikAppl == TorlevikAppl.Hybride)));
            }
            if ((rule == StringTable.Lookup(593176)))
            {
                // The application test runs first; under Torlevik the column is never read.
                return ((Globals.TorlevikAppl != TorlevikAppl.Torlevik) 
                            && System.Convert.ToBoolean(row[StringTable.Lookup(593308)]));
            }
            if ((rule == StringTable.Lookup(593341)))
            {
                return (Globals.TorlevikAppl == TorlevikAppl.Compta);
            }
            if ((rule == StringTable.Lookup(593378)))
            {
                return ((Globals.TorlevikAppl == TorlevikAppl.Compta) 
                            || (Globals.TorlevikAppl == TorlevikAppl.Hybride));
            }
            if ((rule == StringTable.Lookup(593455)))
            {
                // Matches a rule name but always applies.
                return true;
            }
            if ((rule == StringTable.Lookup(593498)))
            {
                // The key is tested before the indexer is read, so a missing entry simply gives
                // false.
                return (Globals.Params.ContainsKey(StringTable.Lookup(206630)) 
                            && (Globals.Params[StringTable.Lookup(206630)] == StringTable.Lookup(18558)));
            }
            if ((rule == StringTable.Lookup(593535)))
            {
                // Matches a rule name but never applies.
                return false;
            }
            if ((rule == StringTable.Lookup(593542)))
            {
                return !Globals.TorlevikOptions.Contains(StringTable.Lookup(85151));
            }
            if ((rule == StringTable.Lookup(541250)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(85151));
            }
            if ((rule == StringTable.Lookup(540674)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(23441));
            }
            if ((rule == StringTable.Lookup(593589)))
            {
                return Globals.TorlevikComptaAvailable;
            }
            if ((rule == StringTable.Lookup(593638)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(27918));
            }
            if ((rule == StringTable.Lookup(541297)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(85158));
            }
            if ((rule == StringTable.Lookup(593685)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(87578));
            }
            if ((rule == StringTable.Lookup(593734)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(43578));
            }
            if ((rule == StringTable.Lookup(593783)))
            {
                // Both columns must be true, unlike the earlier rule at 590300, which needs the
                // first false.
                return (System.Convert.ToBoolean(row[StringTable.Lookup(590423)]) 
                            && System.Convert.ToBoolean(row[StringTable.Lookup(590444)]));
            }
            if ((rule == StringTable.Lookup(593904)))
            {
                return System.Convert.ToBoolean(row[StringTable.Lookup(585563)]);
            }
            if ((rule == StringTable.Lookup(593963)))
            {
                return System.Convert.ToBoolean(row[StringTable.Lookup(594024)]);
            }
            if ((rule == StringTable.Lookup(594055)))
            {
                return System.Convert.ToBoolean(row[StringTable.Lookup(593308)]);
            }
            if ((rule == StringTable.Lookup(594118)))
            {
                return System.Convert.ToBoolean(row[StringTable.Lookup(594155)]);
            }
            if ((rule == StringTable.Lookup(594188)))
            {
                return System.Convert.ToBoolean(row[StringTable.Lookup(594225)]);
            }
            if ((rule == StringTable.Lookup(594258)))
            {
                // Negation of the rule at 593904 on the same column.
                return !System.Convert.ToBoolean(row[StringTable.Lookup(585563)]);
            }
            if ((rule == StringTable.Lookup(594325)))
            {
                return ((Globals.TorlevikAppl != TorlevikAppl.Compta) 
                            && (Globals.TorlevikAppl != TorlevikAppl.Hybride));
            }
            if ((rule == StringTable.Lookup(594412)))
            {
                // True only for an application kind other than Compta, Hybride and Torlevik.
                return ((Globals.TorlevikAppl != TorlevikAppl.Compta) 
                            && ((Globals.TorlevikAppl != TorlevikAppl.Hybride) 
                            && (Globals.TorlevikAppl != TorlevikAppl.Torlevik)));
            }
            if ((rule == StringTable.Lookup(594568)))
            {
                return true;
            }
            if ((rule == StringTable.Lookup(594607)))
            {
                return false;
            }
            if ((rule == StringTable.Lookup(594644)))
            {
                // As at 593176, the column is read only outside Torlevik.
                return ((Globals.TorlevikAppl != TorlevikAppl.Torlevik) 
                            && System.Convert.ToBoolean(row[StringTable.Lookup(594757)]));
            }
            if ((rule == StringTable.Lookup(594786)))
            {
                return Globals.TorlevikOptions.Contains(StringTable.Lookup(73958));
            }
            if ((rule == StringTable.Lookup(594837)))
            {
                // The column is read only when option 85151 is on.
                return (Globals.TorlevikOptions.Contains(StringTable.Lookup(85151)) 
                            && System.Convert.ToBoolean(row[StringTable.Lookup(594934)]));
            }
            // A rule that matched nothing throws, with the rule text appended to the message,
            // rather than defaulting to true or false.
            throw new System.ApplicationException((StringTable.Lookup(594965) + rule));
        }
        
        private static string ReadEmbeddedResource(string resourceName)
        {
            // The manifest name is a fixed lookup prefix plus resourceName. If no resource has
            // that name, the stream is null and the StreamReader constructor throws
            // ArgumentNullException.
            System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream((StringTable.Lookup(595030) + resourceName));
            try
            {
                // Text is decoded with Encoding.Default, which depends on the runtime, though this
                // constructor still follows a byte-order mark when the resource starts with one.
                System.IO.StreamReader reader = new System.IO.StreamReader(stream, System.Text.Encoding.Default);
                try
                {
                    // The whole resource is returned as one string, and both finally blocks run
                    // after ReadToEnd completes.
                    return reader.ReadToEnd();
                }
                finally
                {
                    // Disposing the reader also closes the stream; the outer finally disposes the
                    // stream again, which has no further effect.
                    if ((reader != null))
                    {
                        ((System.IDisposable)(reader)).Dispose();
                    }
                }
            }
            finally
            {
                if ((stream != null))
                {
                    ((System.IDisposable)(stream)).Dispose();
                }
            }
        }
        
        /// <summary>
        /// Every occurrence of the placeholder in body is replaced, not only the first. If no
        /// candidate name is found in the signature, the placeholder is replaced with an empty
        /// string.
        /// </summary>
        private static void ReplaceSignatureFields(System.Text.StringBuilder body)
        {
            // Only the ModBan module's signature is consulted, so field names belonging to other
            // modules never appear.
            TorlevikUi.Sig.Sig signature = TorlevikUi.Sig._SigsStatic.SigByModule(TorlevikUi.Sig._SigEnum.ModBan);
            System.Text.StringBuilder fields = new System.Text.StringBuilder();
            // Numbers run from 1 to 32 inclusive, and with five prefixes that gives 160 candidate
            // names. The outer loop is the number, so the output is grouped by number: every
            // prefix for 1, then every prefix for 2, and so on.
            for (int index = 1; (index <= 32); index = (index + 1))
            {
                string fieldName;
                foreach (string prefix in new string[] {
                            StringTable.Lookup(595081),
                            StringTable.Lookup(595098),
                            StringTable.Lookup(595115),
                            StringTable.Lookup(595132),
                            StringTable.Lookup(595149)})
                {
                    // A candidate name is the upper-cased prefix followed by the number without
                    // padding, e.g. prefix p with index 7 gives P7, not P07.
                    fieldName = (prefix.ToUpper() + index.ToString());
                    if (signature.FieldList.ContainsKey(fieldName))
                    {
                        // Only names the signature's FieldList holds are written, each passed as
                        // the single argument of a format string fetched from StringTable.
                        fields.AppendFormat(StringTable.Lookup(595158), fieldName);
                    }
                }

            }
            body.Replace(StringTable.Lookup(595177), fields.ToString());
        }
    }
}
