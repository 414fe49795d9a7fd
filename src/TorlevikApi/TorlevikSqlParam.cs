using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;

namespace TorlevikApi
{
    /// <summary>A named SQL parameter (the @ before the name is optional).</summary>
    public class TorlevikSqlParam
    {
        readonly string name;
        readonly object value;
        readonly SqlDbType? type;

        public TorlevikSqlParam(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public TorlevikSqlParam(string name, object value, SqlDbType type) : this(name, value)
        {
            this.type = type;
        }

        internal SqlParameter ToSqlParameter()
        {
            SqlParameter parameter = new SqlParameter(name.StartsWith("@") ? name : "@" + name, value ?? DBNull.Value);
            if (type.HasValue)
                parameter.SqlDbType = type.Value;
            return parameter;
        }
    }

    /// <summary>A positional parameter of a DBF (OLE DB) query.</summary>
    public class TorlevikDbParam
    {
        readonly object value;
        readonly OleDbType type;
        readonly int size;

        public TorlevikDbParam(object value, OleDbType type, int size)
        {
            this.value = value;
            this.type = type;
            this.size = size;
        }

        internal OleDbParameter ToOleDbParameter()
        {
            OleDbParameter parameter = new OleDbParameter("?", type, size);
            parameter.Value = value ?? DBNull.Value;
            return parameter;
        }
    }
}
