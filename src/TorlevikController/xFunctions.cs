using System;
using System.Data;
using System.Diagnostics;
using TorlevikApi;

namespace TorlevikController
{
    /// <summary>Look-ups of the ERP's controller layer.</summary>
    public static class xFunctions
    {
        /// <summary>
        /// The value in column valueColumn of the row of table whose first column (trimmed) is key; "" when
        /// no row has it.
        /// </summary>
        public static string xLookupLocalString(DataTable table, string key, string valueColumn)
        {
            foreach (DataRow row in table.Rows)
                if (Convert.ToString(row[0]).Trim() == key)
                    return Convert.ToString(row[valueColumn]);
            return "";
        }

        /// <summary>As xLookupLocalString, read as an integer (0 when absent).</summary>
        public static int xLookupLocalInt(DataTable table, string key, string valueColumn)
        {
            return Api.ValSafeInt(xLookupLocalString(table, key, valueColumn));
        }

        /// <summary>
        /// The value of column returnColumn in the row of SQL table table whose keyColumn is keyValue, in the
        /// open dossier's database; "" when there is none.
        /// </summary>
        public static string xLookUpString(string table, string keyColumn, string keyValue, string returnColumn)
        {
            DataSet result = Api.Zselect(TorlevikUi.Globals.RepData,
                "SELECT " + returnColumn + " FROM " + table + " WHERE " + keyColumn + " = @key",
                new TorlevikSqlParam("@key", keyValue, SqlDbType.VarChar));
            if (result == null || result.Tables[0].Rows.Count == 0)
                return "";
            return Convert.ToString(result.Tables[0].Rows[0][0]);
        }

        /// <summary>The caption of document type number of the family kind (the family code and the number).</summary>
        public static string xLibTypeDoc(string kind, int number, ApiLangues lang)
        {
            return kind + " " + number;
        }

        /// <summary>The dossier's VAT number for the country code (parameter NUMTVA + country); "" when it has none.</summary>
        public static string xNumTva(string country)
        {
            string number;
            return TorlevikUi.Globals.Params.TryGetValue("NUMTVA" + country, out number) ? number.Trim() : "";
        }

        /// <summary>The caption of an article of the ranges from its code (the code itself, trimmed).</summary>
        public static string xDesign(string code)
        {
            return code.Trim();
        }

        /// <summary>Starts the .NET program file.</summary>
        public static void xDotNetFromMai(string programFile)
        {
            Process.Start(programFile);
        }
    }
}
