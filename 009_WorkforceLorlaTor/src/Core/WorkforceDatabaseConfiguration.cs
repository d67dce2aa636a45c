/*
 * The program's settings as kept in the database, in table Config (GroupId, ConfigName, ConfigKey,
 * ConfigValue): a configuration is the rows of one group under one name, the site settings of a
 * group being those named SITE. The rows are read when the configuration is made (and again by
 * Load); the keys changed since then are written back by Save, a key without a value being
 * deleted. Values set secure are kept encrypted by EncryptedPropertyCodec. Made over defaults (the
 * program's session, settings file and default settings), a key that the rows lack is read from
 * them and written back only when changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Transactions;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;

namespace Workforce.LorlaTor.Core
{
    public class WorkforceDatabaseConfiguration : BaseConfiguration
    {
        private BaseDBManager m_dbManager;
        private Guid m_groupId;
        private string m_configName;
        private HashSet<string> m_modifiedKeys = new HashSet<string>();
        private IConfiguration m_defaults;

        public WorkforceDatabaseConfiguration(string connectionString, Guid groupId)
            : this(connectionString, groupId, "SITE")
        {
        }

        public WorkforceDatabaseConfiguration(string connectionString, Guid groupId, string configName)
            : base(new EncryptedPropertyCodec())
        {
            m_dbManager = new BaseDBManager(connectionString);
            m_groupId = groupId;
            m_configName = configName;
            IsDelimiterParsingDisabled = true;
            Load();
        }

        public WorkforceDatabaseConfiguration(string connectionString, Guid groupId, IConfiguration defaults)
            : this(connectionString, groupId)
        {
            m_defaults = defaults;
            Load();
        }

        public void Load()
        {
            Clear();
            m_modifiedKeys.Clear();

            using (DbConnection connection = m_dbManager.GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = "SELECT ConfigKey, ConfigValue FROM Config WHERE GroupId=@GroupId AND ConfigName=@ConfigName";
                    command.CreateParameter("@GroupId", DbType.Guid, m_groupId);
                    command.CreateParameter("@ConfigName", DbType.String, m_configName);

                    using (DbDataReader reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            if (!reader.IsDBNull(1))
                            {
                                AddPropertyDirect(reader.GetString(0), reader.GetValue(1));
                            }
                        }
                    }
                }
            }

            if (m_defaults != null)
            {
                foreach (string key in m_defaults.GetKeys())
                {
                    if (!ContainsKey(key))
                    {
                        AddPropertyDirect(key, m_defaults.GetProperty(key));
                    }
                }
            }
        }

        public void Save()
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                using (DbConnection connection = m_dbManager.GetConnection())
                {
                    connection.Open();
                    foreach (string key in m_modifiedKeys)
                    {
                        using (DbCommand command = connection.CreateDefaultCommand())
                        {
                            command.CommandText = "DELETE FROM Config WHERE GroupId=@GroupId AND ConfigName=@ConfigName AND ConfigKey=@ConfigKey";
                            command.CreateParameter("@GroupId", DbType.Guid, m_groupId);
                            command.CreateParameter("@ConfigName", DbType.String, m_configName);
                            command.CreateParameter("@ConfigKey", DbType.String, key);
                            command.ExecuteNonQuery();
                        }

                        object value = GetProperty(key);
                        if (value != null)
                        {
                            using (DbCommand command = connection.CreateDefaultCommand())
                            {
                                command.CommandText = "INSERT INTO Config (GroupId, ConfigName, ConfigKey, ConfigValue) VALUES (@GroupId, @ConfigName, @ConfigKey, @ConfigValue)";
                                command.CreateParameter("@GroupId", DbType.Guid, m_groupId);
                                command.CreateParameter("@ConfigName", DbType.String, m_configName);
                                command.CreateParameter("@ConfigKey", DbType.String, key);
                                command.CreateParameter("@ConfigValue", DbType.String, Convert.ToString(value));
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
                scope.Complete();
            }
            m_modifiedKeys.Clear();
        }

        public override void AddProperty(string key, object value)
        {
            base.AddProperty(key, value);
            m_modifiedKeys.Add(key);
        }

        public override void AddPropertySecure(string key, object value)
        {
            base.AddPropertySecure(key, value);
            m_modifiedKeys.Add(key);
        }

        public override void ClearProperty(string key)
        {
            base.ClearProperty(key);
            m_modifiedKeys.Add(key);
        }
    }
}
