using System;
using System.Data;
using System.IO;

namespace TorlevikApi
{
    public static partial class Api
    {
        /// <summary>Removes the trailing spaces of every text value (fixed-width char columns).</summary>
        public static void TrimEndDataTable(DataTable table)
        {
            foreach (DataRow row in table.Rows)
                foreach (DataColumn column in table.Columns)
                    if (column.DataType == typeof(string) && !column.ReadOnly && row[column] is string)
                        row[column] = ((string)row[column]).TrimEnd();
            table.AcceptChanges();
        }

        public static void TrimEndDataSet(DataSet dataSet)
        {
            foreach (DataTable table in dataSet.Tables)
                TrimEndDataTable(table);
        }

        /// <summary>The table as XML, with its schema: it reads back with its columns' types.</summary>
        public static string DataTableToXmlString(DataTable table)
        {
            if (table.TableName == "")
                table.TableName = "Table";
            using (StringWriter writer = new StringWriter())
            {
                table.WriteXml(writer, XmlWriteMode.WriteSchema);
                return writer.ToString();
            }
        }

        public static void DataTableToXmlFile(DataTable table, string fileName)
        {
            File.WriteAllText(fileName, DataTableToXmlString(table));
        }

        public static string DataSetToXmlString(DataSet dataSet)
        {
            using (StringWriter writer = new StringWriter())
            {
                dataSet.WriteXml(writer, XmlWriteMode.IgnoreSchema);
                return writer.ToString();
            }
        }

        /// <summary>The data set that the XML holds (tables and columns inferred).</summary>
        public static DataSet DataSetFromXmlString(string xml)
        {
            DataSet result = new DataSet();
            using (StringReader reader = new StringReader(xml))
                result.ReadXml(reader);
            return result;
        }

        /// <summary>Copies into target the values of source's columns that target has too.</summary>
        public static void DataRowMerge(DataRow target, DataRow source)
        {
            foreach (DataColumn column in source.Table.Columns)
                if (target.Table.Columns.Contains(column.ColumnName) && !target.Table.Columns[column.ColumnName].ReadOnly)
                    target[column.ColumnName] = source[column];
        }

        /// <summary>Sets every column of the row to an empty value of its type ("" for text, 0, false, ...).</summary>
        public static void DataRowResetContent(DataRow row)
        {
            foreach (DataColumn column in row.Table.Columns)
            {
                if (column.ReadOnly || column.AutoIncrement)
                    continue;
                Type type = column.DataType;
                if (type == typeof(string))
                    row[column] = "";
                else if (type == typeof(DateTime))
                    row[column] = DateTime.MinValue;
                else if (type.IsValueType)
                    row[column] = Activator.CreateInstance(type);
                else
                    row[column] = DBNull.Value;
            }
        }
    }
}
