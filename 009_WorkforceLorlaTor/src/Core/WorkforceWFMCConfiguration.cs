using System.Collections.Generic;
using System.Collections;
using System.Data.SqlClient;
using System.Data.Common;
using System.Data;
using System.Transactions;
using System;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using log4net;

namespace Workforce.LorlaTor.Core
{
    public class WorkforceWFMCConfiguration : IConfiguration
    {
        #region Attributes
        private IConfiguration _inMemoryConfiguration;
        private string _connectionString = string.Empty;
        private IPropertyCodec _securityCodec = new EncryptedPropertyCodec();
        private string _configName = string.Empty;

        private Dictionary<string, bool> _modifiedKeys = new Dictionary<string, bool>();

        private static readonly ILog log = LogManager.GetLogger(typeof(WorkforceWFMCConfiguration));
        #endregion

        #region Constructor/destructor
        public WorkforceWFMCConfiguration(string connectionString, string configName, IConfiguration defaultConfiguration)
        {
            _connectionString = connectionString;
            _configName = configName;

            if (defaultConfiguration != null)
                _inMemoryConfiguration = defaultConfiguration;
            else
                _inMemoryConfiguration = new BaseConfiguration();
            (_inMemoryConfiguration as BaseConfiguration).IsDelimiterParsingDisabled = true;
        }

        public WorkforceWFMCConfiguration(string connectionString, IConfiguration defaultConfiguration)
            : this(connectionString, "WFMC", defaultConfiguration)
        {
        }

        public WorkforceWFMCConfiguration(string connectionString, string profileName)
            : this(connectionString, profileName, null)
        {
        }

        public WorkforceWFMCConfiguration(string connectionString)
            : this(connectionString, "WFMC", null)
        {
        }
        #endregion

        #region Public methods
        public void Load()
        {
            _modifiedKeys.Clear();
            
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "SELECT ConfigKey, ConfigValue, ConfigName FROM WFMCConfig WHERE ConfigName=@ConfigName";
                        command.Parameters.Add(new SqlParameter("@ConfigName", _configName));

                        using (DbDataReader sqlDataReader = command.ExecuteReader())
                        {
                            while (sqlDataReader.Read())
                            {
                                if (sqlDataReader.IsDBNull(1))
                                    _inMemoryConfiguration.SetProperty(sqlDataReader.GetString(0), null);
                                else
                                    _inMemoryConfiguration.SetProperty(sqlDataReader.GetString(0), sqlDataReader.GetValue(1));
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// WFMCConfig implementation for saving.
        /// </summary>
        public void Save()
        {
            try
            {
                using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
                {
                    foreach (string key in _modifiedKeys.Keys)
                    {
                        int identifier = RetrieveConfigIdentifier(key);

                        object value = _inMemoryConfiguration.GetProperty(key);

                        if (identifier == 0)
                        {
                            InsertKeyValue(key, value);
                        }
                        else
                        {
                            if (value == null)
                                DeleteKeyValue(identifier);
                            else
                                UpdateKeyValue(identifier, value);
                        }
                    }

                    scope.Complete();
                }
            }
            finally
            {
                _modifiedKeys.Clear();
            }
        }
        #endregion

        #region Internal methods
        private int RetrieveConfigIdentifier(string key)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "SELECT ConfigId FROM WFMCConfig WHERE ConfigName=@ConfigName AND ConfigKey=@ConfigKey";
                        command.Parameters.Add(new SqlParameter("@ConfigName", _configName));
                        command.Parameters.Add(new SqlParameter("@ConfigKey", key));

                        using (DbDataReader sqlDataReader = command.ExecuteReader())
                        {
                            if (sqlDataReader.Read())
                            {
                                return sqlDataReader.GetInt32(0);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return 0;
        }

        private void UpdateKeyValue(int configId, object value)
        {
            if (value == null)
                return;

            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "UPDATE WFMCConfig SET ConfigValue=@ConfigValue WHERE ConfigId=@ConfigId";
                        command.Parameters.Add(new SqlParameter("@ConfigId", configId));
                        command.Parameters.Add(new SqlParameter("@ConfigValue", value.ToString()));
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private void DeleteKeyValue(int configId)
        {
            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "DELETE FROM WFMCConfig WHERE ConfigId=@ConfigId";
                        command.Parameters.Add(new SqlParameter("@ConfigId", configId));
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private void InsertKeyValue(string key, object value)
        {
            if (value == null)
                return;

            using (SqlConnection connection = new SqlConnection(_connectionString))
            {
                connection.Open();

                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"INSERT INTO WFMCConfig (ConfigKey,ConfigValue,ConfigName) 
                                            VALUES (@ConfigKey,@ConfigValue,@ConfigName)";
                        command.Parameters.Add(new SqlParameter("@ConfigName", _configName));
                        command.Parameters.Add(new SqlParameter("@ConfigKey", key));

                        SqlParameter sqlParameterConfigValue = new SqlParameter();
                        sqlParameterConfigValue.SqlDbType = SqlDbType.VarChar;
                        sqlParameterConfigValue.ParameterName = "@ConfigValue";

                        if (value.GetType() == typeof(Guid))
                        {
                            sqlParameterConfigValue.Size = int.MaxValue;

                            // System GUID does not translate straight to 'Uniqueidentifier...
                            sqlParameterConfigValue.Value = value.ToString();
                        }

                        else
                        {
                            sqlParameterConfigValue.Size = int.MaxValue;
                            sqlParameterConfigValue.Value = value;
                        }

                        command.Parameters.Add(sqlParameterConfigValue);

                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        private void SetModified(string key)
        {
            if (!_modifiedKeys.ContainsKey(key))
                _modifiedKeys.Add(key, true);
        }
        #endregion

        #region IConfiguration Members
        public void AddProperty(string key, object value)
        {
            _inMemoryConfiguration.AddProperty(key, value);
            SetModified(key);
        }

        public void AddPropertySecure(string key, object value)
        {
            AddProperty(key, _securityCodec.Encode(value));
        }

        public void SetProperty(string key, object value)
        {
            _inMemoryConfiguration.SetProperty(key, value);
            SetModified(key);
        }

        public void SetPropertySecure(string key, object value)
        {
            SetProperty(key, _securityCodec.Encode(value));
        }

        public void ClearProperty(string key)
        {
            _inMemoryConfiguration.ClearProperty(key);
            SetModified(key);
        }

        public void Clear()
        {
            _inMemoryConfiguration.Clear();
        }

        public bool ContainsKey(string key)
        {
            return _inMemoryConfiguration.ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defaultValue)
        {
            return _inMemoryConfiguration.GetBoolean(key, defaultValue);
        }

        public bool GetBoolean(string key)
        {
            return _inMemoryConfiguration.GetBoolean(key);
        }

        public byte GetByte(string key, byte defaultValue)
        {
            return _inMemoryConfiguration.GetByte(key, defaultValue);
        }

        public byte GetByte(string key)
        {
            return _inMemoryConfiguration.GetByte(key);
        }

        public decimal GetDecimal(string key, decimal defaultValue)
        {
            return _inMemoryConfiguration.GetDecimal(key, defaultValue);
        }

        public decimal GetDecimal(string key)
        {
            return _inMemoryConfiguration.GetDecimal(key);
        }

        public double GetDouble(string key, double defaultValue)
        {
            return _inMemoryConfiguration.GetDouble(key, defaultValue);
        }

        public double GetDouble(string key)
        {
            return _inMemoryConfiguration.GetDouble(key);
        }

        public float GetFloat(string key, float defaultValue)
        {
            return _inMemoryConfiguration.GetFloat(key, defaultValue);
        }

        public float GetFloat(string key)
        {
            return _inMemoryConfiguration.GetFloat(key);
        }

        public int GetInt(string key, int defaultValue)
        {
            return _inMemoryConfiguration.GetInt(key, defaultValue);
        }

        public int GetInt(string key)
        {
            return _inMemoryConfiguration.GetInt(key);
        }

        public IEnumerable<string> GetKeys()
        {
            return _inMemoryConfiguration.GetKeys();
        }

        public IEnumerable<string> GetKeys(string prefix)
        {
            return _inMemoryConfiguration.GetKeys(prefix);
        }

        public IList GetList(string key, IList defaultValue)
        {
            return _inMemoryConfiguration.GetList(key, defaultValue);
        }

        public IList GetList(string key)
        {
            return _inMemoryConfiguration.GetList(key);
        }

        public long GetLong(string key, long defaultValue)
        {
            return _inMemoryConfiguration.GetLong(key, defaultValue);
        }

        public long GetLong(string key)
        {
            return _inMemoryConfiguration.GetLong(key);
        }

        public object GetProperty(string key)
        {
            return _inMemoryConfiguration.GetProperty(key);
        }

        public object GetPropertySecure(string key)
        {
            return _securityCodec.Decode(_inMemoryConfiguration.GetProperty(key));
        }

        public short GetShort(string key, short defaultValue)
        {
            return _inMemoryConfiguration.GetShort(key, defaultValue);
        }

        public short GetShort(string key)
        {
            return _inMemoryConfiguration.GetShort(key);
        }

        public string GetString(string key, string defaultValue)
        {
            return _inMemoryConfiguration.GetString(key, defaultValue);
        }

        public string GetString(string key)
        {
            return _inMemoryConfiguration.GetString(key);
        }

        public string GetStringSecure(string key, string defaultValue)
        {
            if (_inMemoryConfiguration.ContainsKey(key))
                return (string)_securityCodec.Decode(_inMemoryConfiguration.GetString(key, defaultValue));
            else
                return defaultValue;
        }

        public string GetStringSecure(string key)
        {
            return (string)_securityCodec.Decode(_inMemoryConfiguration.GetString(key));
        }

        public string[] GetStringArray(string key)
        {
            return _inMemoryConfiguration.GetStringArray(key);
        }

        public T GetValue<T>(string key, T defaultValue) where T : struct
        {
            return _inMemoryConfiguration.GetValue<T>(key, defaultValue);
        }

        public T GetValue<T>(string key) where T : struct
        {
            return _inMemoryConfiguration.GetValue<T>(key);
        }

        public bool IsEmpty()
        {
            return _inMemoryConfiguration.IsEmpty();
        }

        public IConfiguration Subset(string prefix)
        {
            return _inMemoryConfiguration.Subset(prefix);
        }
        #endregion
    }
}
