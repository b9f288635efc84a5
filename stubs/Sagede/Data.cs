// Stand-in for the host ERP SDK's data layer (Sagede.OfficeLine.Data), written for this project:
// only the members that the add-in calls. It runs the add-in's T-SQL on PostgreSQL through Npgsql,
// with the few rewrites in GenericCommand.ToPostgres.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Npgsql;

namespace Sagede.OfficeLine.Data
{
    public enum GenericReaderBehaviour { Default, SequentialAccess, SingleResult }

    public interface IGenericDevice
    {
        GenericConnection GenericConnection { get; }
    }

    public class GenericDevice : IGenericDevice
    {
        public GenericDevice(string _ConnectionString)
        {
            GenericConnection = new GenericConnection(_ConnectionString);
        }

        public GenericConnection GenericConnection { get; }
    }

    /// <summary>The Mandant's one database connection, with at most one open transaction.</summary>
    public class GenericConnection
    {
        private readonly NpgsqlConnection connection;
        private NpgsqlTransaction transaction;

        public GenericConnection(string _ConnectionString)
        {
            connection = new NpgsqlConnection(_ConnectionString);
        }

        public void BeginTransaction()
        {
            if (transaction == null)
                transaction = Open().BeginTransaction();
        }

        public void CommitTransaction()
        {
            transaction?.Commit();
            transaction = null;
        }

        /// <summary>Does nothing when no transaction is open.</summary>
        public void RollbackTransaction()
        {
            transaction?.Rollback();
            transaction = null;
        }

        public IGenericCommand CreateCommand(string _CommandText = null)
        {
            return new GenericCommand(this) { CommandText = _CommandText };
        }

        internal NpgsqlCommand NewCommand(string _Sql)
        {
            return new NpgsqlCommand(_Sql, Open(), transaction);
        }

        private NpgsqlConnection Open()
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return connection;
        }
    }

    public interface IGenericCommand
    {
        string CommandText { get; set; }
        void AppendInParameter(string _Name, Type _Type, object _Value);
        void ClearParameters();
        IGenericReader ExecuteReader();
        IGenericReader ExecuteReader(GenericReaderBehaviour _Behaviour);
        int ExecuteNonQuery();
    }

    internal class GenericCommand : IGenericCommand
    {
        private static readonly Dictionary<Type, DbType> dbTypes = new Dictionary<Type, DbType>
        {
            { typeof(string), DbType.String }, { typeof(short), DbType.Int16 }, { typeof(int), DbType.Int32 },
            { typeof(long), DbType.Int64 }, { typeof(decimal), DbType.Decimal }, { typeof(bool), DbType.Boolean },
            { typeof(DateTime), DbType.DateTime }, { typeof(byte[]), DbType.Binary }
        };

        private readonly GenericConnection connection;
        private readonly List<NpgsqlParameter> parameters = new List<NpgsqlParameter>();

        internal GenericCommand(GenericConnection _Connection)
        {
            connection = _Connection;
        }

        public string CommandText { get; set; }

        /// <summary>The value is converted to the given type; null is sent as a typed NULL.</summary>
        public void AppendInParameter(string _Name, Type _Type, object _Value)
        {
            Type type = _Type == null ? null : Nullable.GetUnderlyingType(_Type) ?? _Type;
            var parameter = new NpgsqlParameter { ParameterName = _Name };
            if (type != null && dbTypes.ContainsKey(type))
                parameter.DbType = dbTypes[type];
            if (_Value == null || _Value is DBNull)
                parameter.Value = DBNull.Value;
            else
                parameter.Value = type == null || _Value is byte[] ? _Value : Convert.ChangeType(_Value, type, CultureInfo.InvariantCulture);
            parameters.Add(parameter);
        }

        public void ClearParameters()
        {
            parameters.Clear();
        }

        public IGenericReader ExecuteReader()
        {
            return ExecuteReader(GenericReaderBehaviour.Default);
        }

        /// <summary>The rows are read before this returns, so other commands may run while the reader is open.</summary>
        public IGenericReader ExecuteReader(GenericReaderBehaviour _Behaviour)
        {
            using (NpgsqlCommand command = Build())
            using (NpgsqlDataReader reader = command.ExecuteReader())
                return new GenericReader(reader);
        }

        public int ExecuteNonQuery()
        {
            using (NpgsqlCommand command = Build())
                return command.ExecuteNonQuery();
        }

        private NpgsqlCommand Build()
        {
            NpgsqlCommand command = connection.NewCommand(ToPostgres(CommandText));
            foreach (NpgsqlParameter p in parameters)
                command.Parameters.Add(p.Clone());
            return command;
        }

        /// <summary>The T-SQL that the add-in and its scripts use, in PostgreSQL's words.</summary>
        internal static string ToPostgres(string _Sql)
        {
            // In this stub the text goes to PostgreSQL, so each T-SQL form is rewritten first.
            // Names are matched as whole words without regard to case. SCOPE_IDENTITY() becomes
            // lastval(), the latest value the session drew from a sequence, which after an insert
            // into an identity column is the new key.
            const RegexOptions ic = RegexOptions.IgnoreCase;
            string sql = Regex.Replace(_Sql, @"\bISNULL\(", "COALESCE(", ic);
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", "LOCALTIMESTAMP", ic);
            sql = Regex.Replace(sql, @"\bSCOPE_IDENTITY\(\)", "lastval()", ic);
            sql = Regex.Replace(sql, @"\bIDENTITY\(1,\s*1\)", "GENERATED BY DEFAULT AS IDENTITY", ic);
            sql = Regex.Replace(sql, @"\bvarbinary\(max\)", "bytea", ic);
            sql = Regex.Replace(sql, @"\bdatetime\b", "timestamp", ic);
            // Only the first TOP (n) is rewritten: its text is removed and LIMIT n is appended
            // after the whole statement. For example "SELECT TOP (5) Name FROM T" becomes "SELECT
            // Name FROM T LIMIT 5".
            Match top = Regex.Match(sql, @"\bTOP\s*\(\s*(\d+)\s*\)", ic);
            if (top.Success)
                sql = sql.Remove(top.Index, top.Length) + " LIMIT " + top.Groups[1].Value;
            return sql;
        }
    }

    public interface IGenericReader : IDisposable
    {
        bool Read();
        bool HasRows { get; }
        int FieldCount { get; }
        object GetValue(int i);
        bool Contains(string _Name);
        bool IsDBNull(string _Name);
        string GetString(string _Name);
        short GetInt16(string _Name);
        int GetInt32(string _Name);
        decimal GetDecimal(string _Name);
        DateTime GetDateTime(string _Name);
        byte[] GetBytes(string _Name);
        string GetNullableString(string _Name);
        short? GetNullableInt16(string _Name);
        int? GetNullableInt32(string _Name);
    }

    /// <summary>Holds the rows of the first result set that has columns; names match without regard to case.</summary>
    internal class GenericReader : IGenericReader
    {
        internal readonly string[] Names;
        internal readonly Type[] Types;
        internal readonly List<object[]> Rows = new List<object[]>();
        private int index = -1;

        internal GenericReader(NpgsqlDataReader _Reader)
        {
            // Result sets without columns, such as those of a leading UPDATE in a batch, are
            // skipped to reach the first one that has rows to read.
            while (_Reader.FieldCount == 0 && _Reader.NextResult()) { }
            Names = Enumerable.Range(0, _Reader.FieldCount).Select(_Reader.GetName).ToArray();
            Types = Enumerable.Range(0, _Reader.FieldCount).Select(_Reader.GetFieldType).ToArray();
            while (_Reader.Read())
            {
                object[] row = new object[Names.Length];
                _Reader.GetValues(row);
                Rows.Add(row);
            }
        }

        public bool Read() => ++index < Rows.Count;
        public bool HasRows => Rows.Count > 0;
        public int FieldCount => Names.Length;
        public object GetValue(int i) => Rows[index][i];
        public bool Contains(string _Name) => Ordinal(_Name) >= 0;
        public bool IsDBNull(string _Name) => Value(_Name) == null;
        public string GetString(string _Name) => Value(_Name)?.ToString();
        public short GetInt16(string _Name) => GetNullableInt16(_Name) ?? 0;
        public int GetInt32(string _Name) => GetNullableInt32(_Name) ?? 0;
        public decimal GetDecimal(string _Name) => Convert.ToDecimal(Value(_Name) ?? 0m);
        public DateTime GetDateTime(string _Name) => (DateTime?)Value(_Name) ?? default(DateTime);
        public byte[] GetBytes(string _Name) => (byte[])Value(_Name);
        public string GetNullableString(string _Name) => GetString(_Name);
        public short? GetNullableInt16(string _Name) => Value(_Name) == null ? (short?)null : Convert.ToInt16(Value(_Name));
        public int? GetNullableInt32(string _Name) => Value(_Name) == null ? (int?)null : Convert.ToInt32(Value(_Name));
        public void Dispose() { }

        private int Ordinal(string _Name) => Array.FindIndex(Names, n => string.Equals(n, _Name, StringComparison.OrdinalIgnoreCase));

        private object Value(string _Name)
        {
            int i = Ordinal(_Name);
            if (i < 0)
                throw new IndexOutOfRangeException(_Name);
            object value = Rows[index][i];
            return value is DBNull ? null : value;
        }
    }

    public class GenericRowSet
    {
        public DataTable Table { get; } = new DataTable();
        public DataRowCollection Rows => Table.Rows;
    }

    public class GenericRowSetAdapter
    {
        public GenericRowSetAdapter(IGenericDevice _Device) { }

        public IGenericCommand SelectCommand { get; set; }

        public void Fill(GenericRowSet _RowSet)
        {
            var reader = (GenericReader)SelectCommand.ExecuteReader();
            for (int i = 0; i < reader.Names.Length; i++)
                _RowSet.Table.Columns.Add(reader.Names[i], reader.Types[i]);
            foreach (object[] row in reader.Rows)
                _RowSet.Table.Rows.Add(row);
        }
    }

    public static class DataSetExtensions
    {
        public static void AddGenericRowSetAsTable(this DataSet _DataSet, GenericRowSet _RowSet, string _TableName, bool _SingleRow)
        {
            DataTable table = _RowSet.Table.Copy();
            table.TableName = _TableName;
            while (_SingleRow && table.Rows.Count > 1)
                table.Rows.RemoveAt(1);
            _DataSet.Tables.Add(table);
        }
    }

    /// <summary>Reads each row into a new T, setting the properties named like the columns.</summary>
    public class SqlListReader<T> : IDisposable where T : new()
    {
        public SqlListReader(GenericConnection _Connection)
        {
            Command = _Connection.CreateCommand();
        }

        public IGenericCommand Command { get; }

        public List<T> GetList()
        {
            var result = new List<T>();
            var reader = (GenericReader)Command.ExecuteReader();
            var properties = reader.Names.Select(n => typeof(T).GetProperties().FirstOrDefault(p => string.Equals(p.Name, n, StringComparison.OrdinalIgnoreCase))).ToArray();
            foreach (object[] row in reader.Rows)
            {
                T item = new T();
                for (int i = 0; i < properties.Length; i++)
                {
                    if (properties[i] != null && !(row[i] is DBNull))
                        properties[i].SetValue(item, Convert.ChangeType(row[i], properties[i].PropertyType, CultureInfo.InvariantCulture));
                }
                result.Add(item);
            }
            return result;
        }

        public void Dispose() { }
    }
}
