/*
 * Stores and reads revenue sites in the ifRevenueSite table, each carrying an integer SiteId, a
 * description, a removal flag, a global site id and a serial number. Each method opens its own
 * connection, runs one parameterised command and closes the connection in a finally block, so
 * calls share no state but the connection string. Reads select the Columns list under the alias
 * "rs" and map each row through ReadRevenueSite.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.Database
{
    public class RevenueSiteDbManager : BaseDBManager, IRevenueSiteManager
    {
        /// <summary>
        /// Column names used by both reads; each needs a matching lookup in ReadRevenueSite, which
        /// reads them with the same prefix.
        /// </summary>
        public static readonly string[] Columns = { "ID", "SiteId", "Description", "IsRemoved", "GlobalSiteId", "GlobalSerialNo" };

        public RevenueSiteDbManager()
        { }

        /// <summary>
        /// The connection string goes to BaseDBManager, which supplies GetConnection for every
        /// method below.
        /// </summary>
        public RevenueSiteDbManager(string connectionString)
            : base(connectionString)
        { }

        #region Create, Update, Delete

        /// <summary>
        /// Inserts a new site with a freshly generated id, which is written onto site before the
        /// insert so the caller can read it afterwards; IsRemoved is not written.
        /// </summary>
        public void Create(RevenueSite site)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        site.Id = Guid.NewGuid().ToComb();
                        com.CommandText = "INSERT INTO ifRevenueSite (Id,SiteId,Description,GlobalSiteId,GlobalSerialNo) "+
                                          "VALUES (@Id,@SiteId,@Description,@GlobalSiteId,@GlobalSerialNo)";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, site.Id);
                        DBUtilities.CreateParameter(com, "@SiteId", DbType.Int32, site.SiteId);
                        DBUtilities.CreateParameter(com, "@Description", DbType.String, site.Description);
                        DBUtilities.CreateParameter(com, "@GlobalSiteId", DbType.Int32, site.GlobalSiteId);
                        // The serial number goes through NullIfDefault here, whereas Update passes
                        // it unchanged.
                        DBUtilities.CreateParameter(com, "@GlobalSerialNo", DbType.String, DBUtilities.NullIfDefault(site.GlobalSerialNumber));

                        com.ExecuteNonQuery();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites Description, IsRemoved, GlobalSiteId and GlobalSerialNo for the given id but
        /// never SiteId. A missing id changes nothing and raises no error. site.Id is set to id
        /// afterwards whether or not a row matched.
        /// </summary>
        public void Update(Guid id, RevenueSite site)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = @"UPDATE ifRevenueSite SET Description=@Description,IsRemoved=@IsRemoved,GlobalSiteId=@GlobalSiteId,GlobalSerialNo=@GlobalSerialNo WHERE Id=@Id";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                        DBUtilities.CreateParameter(com, "@Description", DbType.String, site.Description);
                        DBUtilities.CreateParameter(com, "@IsRemoved", DbType.Boolean, site.IsRemoved);
                        DBUtilities.CreateParameter(com, "@GlobalSiteId", DbType.Int32, site.GlobalSiteId);
                        DBUtilities.CreateParameter(com, "@GlobalSerialNo", DbType.String, site.GlobalSerialNumber);

                        // The returned scalar is not used; the command runs only for its effect on
                        // the row.
                        com.ExecuteScalar();
                        site.Id = id;
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        /// <summary>
        /// Removes the row outright, whereas setting IsRemoved through Update keeps it in the
        /// table.
        /// </summary>
        public void Delete(Guid id)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = "DELETE FROM ifRevenueSite WHERE Id=@Id";
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);
                        com.ExecuteScalar();
                    }
                }
                finally
                {
                    con.Close();
                }
            }
        }

        #endregion

        #region Read

        /// <summary>
        /// Builds one object from the current reader row, looking each column up as prefix plus
        /// column name; e.g. "rs" + "GlobalSerialNo" gives "rsGlobalSerialNo". The property
        /// GlobalSerialNumber is read from GlobalSerialNo, the name listed in Columns.
        /// </summary>
        public static RevenueSite ReadRevenueSite(string prefix, DbDataReader reader)
        {
            return new RevenueSite
            {
                Id = DBUtilities.ValueAsUniqueIdentifier(reader, prefix + "ID"),
                SiteId = DBUtilities.ValueAsInt(reader, prefix + "SiteId"),
                Description = DBUtilities.ValueAsString(reader, prefix + "Description"),
                IsRemoved = DBUtilities.ValueAsBoolean(reader, prefix + "IsRemoved"),
                GlobalSiteId = DBUtilities.ValueAsInt(reader,prefix + "GlobalSiteId"),
                GlobalSerialNumber = DBUtilities.ValueAsString(reader, prefix + "GlobalSerialNo"),
            };
        }

        #endregion

        #region Retrieve

        /// <summary>
        /// Returns the site with this id, or null. The loop returns on the first row, and the
        /// finally closes the connection on that path too.
        /// </summary>
        public RevenueSite Retrieve(Guid id)
        {
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = String.Format(CultureInfo.InvariantCulture, "SELECT {0} FROM ifRevenueSite rs WHERE ID=@Id", 
                            StringUtilities.ColumnSelectList("rs", Columns));
                        DBUtilities.CreateParameter(com, "@Id", DbType.Guid, id);

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                return ReadRevenueSite("rs", reader);
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }

            return null;
        }

        /// <summary>
        /// Returns all sites, removed ones included, sorted by Description; an empty table yields
        /// an empty list rather than null.
        /// </summary>
        public IEnumerable<RevenueSite> RetrieveList()
        {
            List<RevenueSite> returnValue = new List<RevenueSite>();
            using (DbConnection con = GetConnection())
            {
                con.Open();

                try
                {
                    using (DbCommand com = DBUtilities.CreateDefaultCommand(con))
                    {
                        com.CommandText = String.Format(CultureInfo.InvariantCulture, "SELECT {0} FROM ifRevenueSite rs ORDER BY rs.Description", 
                            StringUtilities.ColumnSelectList("rs", Columns));

                        using (DbDataReader reader = com.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                returnValue.Add(ReadRevenueSite("rs", reader));
                            }
                        }
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            return returnValue;
        }

        #endregion

    }
}
