/*
 * Part of the stand-in for SQL Server (see SqlServerStandInFactory): a command that keeps the
 * caller's SQL and parameters as given, and on each execution builds an Npgsql command from them:
 * the text through SqlRewriter, each parameter with the PostgreSQL type that its DbType means on SQL
 * Server. A stored procedure becomes SELECT * FROM the PostgreSQL function of that name, called with
 * the input parameters by name (the function's parameters are named like the procedure's, without
 * the @, in lower case); its output parameters and @RETURN_VALUE are read back from the first row
 * (a column named like the parameter, or "return_value"), and ExecuteReader hands back its rows.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    public sealed class StandInCommand : DbCommand
    {
        // Holds the caller's parameters; never executed.
        private readonly NpgsqlCommand parameterHolder = new NpgsqlCommand();

        private StandInConnection connection;
        private StandInTransaction transaction;
        private NpgsqlCommand lastInner;

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        protected override DbConnection DbConnection
        {
            get { return this.connection; }
            set { this.connection = (StandInConnection)value; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return this.transaction; }
            set { this.transaction = (StandInTransaction)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return this.parameterHolder.Parameters; }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new NpgsqlParameter();
        }

        public override void Cancel()
        {
            if (this.lastInner != null)
            {
                this.lastInner.Cancel();
            }
        }

        public override void Prepare()
        {
        }

        public override int ExecuteNonQuery()
        {
            if (this.CommandType == CommandType.StoredProcedure)
            {
                using (var reader = this.ExecuteProcedure(CommandBehavior.Default))
                {
                    this.ReadOutputs(reader);
                }

                return -1;
            }

            return this.BuildInner().ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            if (this.CommandType == CommandType.StoredProcedure)
            {
                using (var reader = this.ExecuteProcedure(CommandBehavior.Default))
                {
                    return this.ReadOutputs(reader);
                }
            }

            return this.BuildInner().ExecuteScalar();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            if (this.CommandType == CommandType.StoredProcedure)
            {
                return this.ExecuteProcedure(behavior);
            }

            return this.BuildInner().ExecuteReader(behavior);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.DisposeInner();
                this.parameterHolder.Dispose();
            }

            base.Dispose(disposing);
        }

        private NpgsqlDataReader ExecuteProcedure(CommandBehavior behavior)
        {
            var inner = this.BuildInner();
            var arguments = this.parameterHolder.Parameters
                .Where(p => p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)
                .Select(p => "\"" + BareName(p.ParameterName).ToLowerInvariant() + "\" => @" + BareName(p.ParameterName));
            inner.CommandText = "SELECT * FROM " + SqlRewriter.Rewrite(this.CommandText.Trim()) + "(" + string.Join(", ", arguments) + ")";
            return inner.ExecuteReader(behavior);
        }

        /// <summary>
        /// Sets the output parameters and the return value from the procedure's first row, and
        /// returns that row's first value.
        /// </summary>
        private object ReadOutputs(DbDataReader reader)
        {
            if (!reader.Read())
            {
                return null;
            }

            for (int i = 0; i < reader.FieldCount; i++)
            {
                string column = reader.GetName(i);
                foreach (NpgsqlParameter p in this.parameterHolder.Parameters)
                {
                    bool isReturn = p.Direction == ParameterDirection.ReturnValue && string.Equals(column, "return_value", StringComparison.OrdinalIgnoreCase);
                    bool isOutput = (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                        && string.Equals(column, BareName(p.ParameterName), StringComparison.OrdinalIgnoreCase);
                    if (isReturn || isOutput)
                    {
                        p.Value = reader.GetValue(i);
                    }
                }
            }

            return reader.FieldCount > 0 ? reader.GetValue(0) : null;
        }

        private NpgsqlCommand BuildInner()
        {
            if (this.connection == null)
            {
                throw new InvalidOperationException("The command has no connection.");
            }

            this.DisposeInner();
            var inner = new NpgsqlCommand(SqlRewriter.Rewrite(this.CommandText ?? string.Empty), this.connection.Inner);
            inner.CommandTimeout = this.CommandTimeout;
            if (this.transaction != null)
            {
                inner.Transaction = this.transaction.Inner;
            }

            foreach (NpgsqlParameter p in this.parameterHolder.Parameters)
            {
                if (p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)
                {
                    inner.Parameters.Add(MapParameter(p));
                }
            }

            this.lastInner = inner;
            return inner;
        }

        private void DisposeInner()
        {
            if (this.lastInner != null)
            {
                this.lastInner.Dispose();
                this.lastInner = null;
            }
        }

        private static string BareName(string name)
        {
            return (name ?? string.Empty).TrimStart('@', ':');
        }

        /// <summary>
        /// A copy of the parameter with the PostgreSQL type that its DbType stands for on SQL Server:
        /// bit is kept as a smallint 0/1 (the schema stores bit so), money as numeric, datetime as
        /// timestamp without time zone, uniqueidentifier as uuid.
        /// </summary>
        private static NpgsqlParameter MapParameter(NpgsqlParameter source)
        {
            object value = source.Value;
            if (value == null || value == DBNull.Value)
            {
                value = DBNull.Value;
            }
            else if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            }

            var target = new NpgsqlParameter { ParameterName = source.ParameterName };
            if (IsTypeSet(source))
            {
                NpgsqlDbType type;
                value = MapValue(source.DbType, value, out type);
                target.NpgsqlDbType = type;
            }

            target.Value = value;
            return target;
        }

        private static bool IsTypeSet(NpgsqlParameter source)
        {
            // An untyped parameter reports DbType.Object: then Npgsql infers the type from the value.
            return source.DbType != DbType.Object;
        }

        private static object MapValue(DbType dbType, object value, out NpgsqlDbType type)
        {
            bool isNull = value == DBNull.Value;
            switch (dbType)
            {
                case DbType.Boolean:
                case DbType.Byte:
                case DbType.SByte:
                case DbType.Int16:
                    type = NpgsqlDbType.Smallint;
                    return isNull ? value : Convert.ToInt16(value, CultureInfo.InvariantCulture);
                case DbType.Int32:
                case DbType.UInt16:
                    type = NpgsqlDbType.Integer;
                    return isNull ? value : Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case DbType.Int64:
                case DbType.UInt32:
                case DbType.UInt64:
                    type = NpgsqlDbType.Bigint;
                    return isNull ? value : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case DbType.Currency:
                case DbType.Decimal:
                case DbType.VarNumeric:
                    type = NpgsqlDbType.Numeric;
                    return isNull ? value : Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                case DbType.Double:
                    type = NpgsqlDbType.Double;
                    return isNull ? value : Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case DbType.Single:
                    type = NpgsqlDbType.Real;
                    return isNull ? value : Convert.ToSingle(value, CultureInfo.InvariantCulture);
                case DbType.Guid:
                    type = NpgsqlDbType.Uuid;
                    if (value is string)
                    {
                        return new Guid((string)value);
                    }

                    if (value is byte[])
                    {
                        return new Guid((byte[])value);
                    }

                    return value;
                case DbType.Date:
                    type = NpgsqlDbType.Date;
                    return value;
                case DbType.Time:
                    type = NpgsqlDbType.Time;
                    return value is DateTime ? (object)((DateTime)value).TimeOfDay : value;
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.DateTimeOffset:
                    type = NpgsqlDbType.Timestamp;
                    return value is DateTimeOffset ? (object)((DateTimeOffset)value).DateTime : value;
                case DbType.Binary:
                    type = NpgsqlDbType.Bytea;
                    return value;
                default:
                    // String, AnsiString, the fixed-length strings and Xml.
                    type = NpgsqlDbType.Text;
                    return isNull || value is string ? value : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
