/*
 * Stores service login accounts in the ServiceAuthentication table and checks username and
 * password pairs against them. Passwords are written as salted MD5 hashes: DbInsert always hashes,
 * DbUpdate hashes only when the incoming value differs from the stored one, and Authenticate
 * hashes the supplied password and compares it with the stored string. Persist picks insert or
 * update by whether Id is Guid.Empty. Each public method opens its own connection from the base
 * class, runs one command and closes it, so no connection or transaction spans two calls. Both
 * Retrieve overloads and RetrieveList map rows through ReadCurrentRow using Columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class ServiceAuthenticationDbManager : BaseDBManager,
        IServiceAuthenticationManager
    {
        private static readonly ILog log = log4net.LogManager.GetLogger(typeof(ServiceAuthenticationDbManager));

        /// <summary>
        /// Feeds both the SELECT column list and the DatabaseOrdinalMapping lookup, so a new column
        /// must be added here and read in ReadCurrentRow, or the mapping has no ordinal for it.
        /// </summary>
        public static readonly string[] Columns = new string[] { 
            "Id", "Username", "Password" 
        };

        /// <summary>
        /// Every hash written or compared in this class uses this salt, so changing it makes all
        /// stored passwords fail Authenticate until they are persisted again.
        /// </summary>
        private static string Salt = "SALT_PLACEHOLDER";
        public ServiceAuthenticationDbManager()
            : base()
        {
            log.Debug("ServiceAuthenticationDbManager constructor");
        }

        public ServiceAuthenticationDbManager(String connectionString)
            : base(connectionString)
        {
            log.Debug("ServiceAuthenticationDbManager constructor with connection string:");
        }

        /// <summary>
        /// Builds one entity from the reader's current row. Fields are looked up by name through
        /// the mapping rather than by position, and Guid.Empty or an empty string is passed to
        /// ValueAs as the fallback value.
        /// </summary>
        public static ServiceAuthentication ReadCurrentRow(DbDataReader reader, DatabaseOrdinalMapping mapping)
        {
            return new ServiceAuthentication
            {
                Id = DBUtilities.ValueAs<Guid>(reader, mapping["Id"], Guid.Empty),
                Username = DBUtilities.ValueAs<string>(reader, mapping["Username"], string.Empty),
                Password = DBUtilities.ValueAs<string>(reader, mapping["Password"], string.Empty)
            };
        }

        /// <summary>
        /// Blank or whitespace-only input is rejected before any database call. Otherwise the
        /// account is looked up by username and the stored hash is compared with a freshly computed
        /// hash of the supplied password.
        /// </summary>
        public bool Authenticate(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username) || string.IsNullOrWhiteSpace(password))
            {
                return false;
            }

            var authentication = Retrieve(username);

            if (authentication != null)
            {
                // The comparison is an exact, case-sensitive string match between the computed
                // hash and the stored column value.
                return password.MD5(Salt) == authentication.Password;
            }
            return false;
        }

        /// <summary>
        /// Reads the current row first so it can tell whether the caller's Password is still the
        /// stored hash or a new plain value.
        /// </summary>
        private void DbUpdate(ServiceAuthentication authentication)
        {
            var stored = Retrieve(authentication.Id);
            // Example: an entity fetched with Retrieve and given only a new Username still carries
            // the stored hash, which is written back unchanged; if Password was set to a new plain
            // value, it differs from the stored hash and is hashed here.
            var password = authentication.Password == stored.Password
                ? authentication.Password
                : authentication.Password.MD5(Salt);

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "UPDATE ServiceAuthentication SET Username=@Username, Password=@Password WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Username", DbType.String, authentication.Username);
                        DBUtilities.CreateParameter(cmd, "@Password", DbType.String, password);
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, authentication.Id);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        private void DbInsert(ServiceAuthentication authentication)
        {
            // The new COMB-style Id is written onto the caller's object, so after Persist returns,
            // the caller holds the key of the inserted row, and a second Persist call on it takes
            // the update path.
            authentication.Id = Guid.NewGuid().ToComb();

            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "INSERT INTO ServiceAuthentication(Id,Username,Password) VALUES(@Id, @Username, @Password)";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, authentication.Id);
                        DBUtilities.CreateParameter(cmd, "@Username", DbType.String, authentication.Username);
                        // Hashed unconditionally, so the caller must supply the plain password
                        // here, unlike the update path.
                        DBUtilities.CreateParameter(cmd, "@Password", DbType.String, authentication.Password.MD5(Salt));

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Guid.Empty means never stored. Any other Id is treated as existing and sent to DbUpdate,
        /// which relies on Retrieve(Guid) to find the current row.
        /// </summary>
        public void Persist(ServiceAuthentication authentication)
        {
            if (authentication.Id == Guid.Empty)
            {
                DbInsert(authentication);
            }
            else
            {
                DbUpdate(authentication);
            }
        }

        /// <summary>
        /// The affected row count is ignored, so an Id with no matching row completes without
        /// error.
        /// </summary>
        public void Delete(Guid id)
        {
            using (DbConnection conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "DELETE FROM ServiceAuthentication WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);

                        cmd.ExecuteNonQuery();
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Returns an empty list when the table has no rows. The ordinal mapping is built once from
        /// the reader's schema and reused for every row.
        /// </summary>
        public IEnumerable<ServiceAuthentication> RetrieveList()
        {
            var ret = new List<ServiceAuthentication>();

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT " + Columns.ColumnSelectList() +
                            " FROM ServiceAuthentication";

                        using (var rdr = cmd.ExecuteReader())
                        {
                            var mapping = new DatabaseOrdinalMapping(rdr, Columns);

                            while (rdr.Read())
                            {
                                ret.Add(ReadCurrentRow(rdr, mapping));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// Only the first row the reader returns is mapped; if several rows share the username, the
        /// rest are not read.
        /// </summary>
        public ServiceAuthentication Retrieve(string username)
        {
            var ret = new ServiceAuthentication();

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT " + Columns.ColumnSelectList() +
                            " FROM ServiceAuthentication WHERE Username=@Username";
                        DBUtilities.CreateParameter(cmd, "@Username", DbType.String, username);


                        using (var rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                // The mapping is built only after a row is found.
                                var mapping = new DatabaseOrdinalMapping(rdr, Columns);
                                return ReadCurrentRow(rdr, mapping);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            // Reached when no row matches: the result is a newly constructed
            // ServiceAuthentication, not null, and it carries whatever defaults that type sets.
            return ret;
        }

        /// <summary>
        /// Same lookup as the username overload but keyed on Id; DbUpdate calls it to get the
        /// stored password before writing.
        /// </summary>
        public ServiceAuthentication Retrieve(Guid id)
        {
            var ret = new ServiceAuthentication();

            using (var conn = GetConnection())
            {
                conn.Open();

                try
                {
                    using (var cmd = DBUtilities.CreateDefaultCommand(conn))
                    {
                        cmd.CommandText = "SELECT " + Columns.ColumnSelectList() +
                            " FROM ServiceAuthentication WHERE Id=@Id";
                        DBUtilities.CreateParameter(cmd, "@Id", DbType.Guid, id);


                        using (var rdr = cmd.ExecuteReader())
                        {
                            if (rdr.Read())
                            {
                                var mapping = new DatabaseOrdinalMapping(rdr, Columns);
                                return ReadCurrentRow(rdr, mapping);
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return ret;
        }
    }
}
