/*
 * Part of the stand-in for SQL Server (see SqlServerStandInFactory): a connection that holds an
 * Npgsql connection and makes stand-in commands, so every command goes through SqlRewriter. SQL
 * Server's GETDATE() is the local time of the machine, so unless the connection string names a
 * Timezone, the session runs in this machine's time zone.
 */
using System;
using System.Data;
using System.Data.Common;
using Transaction = System.Transactions.Transaction;
using Npgsql;

namespace SqlServerStandIn
{
    public sealed class StandInConnection : DbConnection
    {
        static StandInConnection()
        {
            SqlServerStandInFactory.EnableLegacyTimestamps();
        }

        public StandInConnection()
        {
            this.Inner = new NpgsqlConnection();
            this.Inner.StateChange += (sender, e) => this.OnStateChange(e);
        }

        public StandInConnection(string connectionString)
            : this()
        {
            this.ConnectionString = connectionString;
        }

        internal NpgsqlConnection Inner { get; private set; }

        public override string ConnectionString { get; set; }

        public override int ConnectionTimeout
        {
            get { return this.Inner.ConnectionTimeout; }
        }

        public override string Database
        {
            get { return this.Inner.Database; }
        }

        public override string DataSource
        {
            get { return this.Inner.DataSource; }
        }

        public override string ServerVersion
        {
            get { return this.Inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return this.Inner.State; }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return SqlServerStandInFactory.Instance; }
        }

        public override void Open()
        {
            var builder = new NpgsqlConnectionStringBuilder(this.ConnectionString);
            string zone = TimeZoneInfo.Local.Id;
            if (string.IsNullOrEmpty(builder.Timezone) && (zone.Contains("/") || zone == "UTC"))
            {
                builder.Timezone = zone;
            }

            this.Inner.ConnectionString = builder.ConnectionString;
            this.Inner.Open();
        }

        public override void Close()
        {
            this.Inner.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            this.Inner.ChangeDatabase(databaseName);
        }

        public override void EnlistTransaction(Transaction transaction)
        {
            this.Inner.EnlistTransaction(transaction);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new StandInTransaction(this, this.Inner.BeginTransaction(isolationLevel));
        }

        protected override DbCommand CreateDbCommand()
        {
            return new StandInCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Inner.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
