/*
 * Stores named connection strings, encrypted, in a ConnectionStrings.ini file kept either in the
 * machine-wide CommonApplicationData folder or in the per-user ApplicationData folder. Every
 * public method opens a fresh configuration through GetConfiguration, which picks the folder and
 * wraps the INI file in an EncryptedConfiguration. Reads pass null for the folder, so they use the
 * machine file whenever it exists and fall back to the user file only when it does not. Writes and
 * removals name the folder explicitly. Each key is the connection name behind a fixed prefix, so
 * "Workforce" is stored as WorkforceConnections.Workforce.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using RENDALOR.Configuration;

using log4net;

namespace Workforce.LorlaTor.Core
{
	/// <summary>
	/// This class is responsible for storing and retrieving all connection strings for Workforce 
	/// it keeps a central log of what connection names should be used under what names.
	/// </summary>
	public static class WorkforceConnectionStringRepository
	{

        /// <summary>
        /// Records at debug level which folder and file path each lookup opens.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(WorkforceConnectionStringRepository));

		/// <summary>
		/// The workforce connection name that we use in both Workforce C.Edge and Server we have to
		/// use the same connection name on the server.
		/// </summary>
		public static readonly string WorkforceConnection = "Workforce";

		/// <summary>
		/// The server connection the connection to our sync server.
		/// </summary>
		public static readonly string ServerConnection = "Sync Server";

		/// <summary>
		/// The ini section we use in the connectionstrings.ini
		/// </summary> 
		private static readonly string IniSection = "WorkforceConnections.";

		/// <summary>
		/// A static encryption password used to encrypt data stored in the config files
		/// </summary>
		private static readonly string EncryptionKey = "CHANGE_ME_KEY_16";

        /// <summary>
        /// The locater method to see which config file is used, uses the CommonApplicationData folder
        /// if the connection file exists there, otherwise the ApplicationData folder
        /// </summary>
        /// <param name="isLocalFolder">Determines which folder to use true=CommonApplicationData, false=ApplicationData, null=detecting</param>
        /// <param name="connectionName"></param>
        /// <returns>IConfiguration</returns>
		private static IConfiguration GetConfiguration(bool? isLocalFolder, string connectionName)
		{
			string absoluteFilePath = string.Empty;
			// A true or false from a setter names the folder outright; null detects it from
			// whether the machine file exists.
			if (isLocalFolder.HasValue)
			{
				if (isLocalFolder.Value)
				{
					absoluteFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				}
				else
				{
					absoluteFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				}
			}
			else
			{
				// The machine file wins even when a user file also exists, so a value saved with
				// isLocalFolder false is not read back while the machine file is present.
				if (IsSavedToMachineFolder())
				{
                    log.Debug("Using CommonApplicationData");
					absoluteFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
				}
				else
				{
                    log.Debug("Using ApplicationData");
					absoluteFilePath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				}  
			}
			// Both folders use the same relative path, so the two candidate files differ only by
			// their root folder, and every connection name maps to the same file.
			string absoluteConnectionFilePath = Path.Combine(absoluteFilePath, "Vendor Co\\Workforce\\ConnectionStrings.ini");
			log.DebugFormat("Opening Connection String FileName={0}", absoluteConnectionFilePath);
			
			// Setters and removers make no save call of their own and rely on IsAutoSave being set
			// here.
			IConfiguration confConfiguration = new IniConfiguration(absoluteConnectionFilePath)
			{
				IsAutoSave = true,
				IsDelimiterParsingDisabled = true
			};


			// Every read and write goes through the encrypting wrapper, with the one static key
			// passed for both of its key arguments.
			IConfiguration confConfigurationEncrypted = new EncryptedConfiguration(confConfiguration, EncryptionKey, EncryptionKey);
			return confConfigurationEncrypted;
		}

         /// <summary>
        ///  checks whether the connection strings file exists in the CommonApplicationData folder.
        /// </summary>
        /// <returns>returns true if the connection strings file exists in the machine wide folder, otherwise false</returns>
		public static bool IsSavedToMachineFolder()
		{
			string absoluteFilePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			// Builds the same path as GetConfiguration by plain concatenation; File.Exists returns
			// false rather than throwing on an invalid or inaccessible path.
			string absoluteConnectionFilePath = absoluteFilePath + "\\Vendor Co\\Workforce\\ConnectionStrings.ini";
            if (File.Exists(absoluteConnectionFilePath))
			{
                return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Checks if is workforce connection configured. FOR CHECKING IF EXE CAN RUN.
		/// </summary>
		/// <returns><c>true</c> if workforce connection configured; otherwise, <c>false</c>.</returns>
		public static bool IsWorkforceConnectionConfigured()
		{
			IConfiguration configuration = GetConfiguration(null, WorkforceConnection);
			// Only tests whether the key is present, so an entry stored with an empty value still
			// counts as configured.
			return configuration.ContainsKey(IniSection + WorkforceConnection);
		}


        /// <summary>
        /// Get the connection string of our workforce connection
        /// </summary>
        /// <returns>returns the connectionstring as a string</returns>
		public static string GetConnectionString()
		{
			return GetConnectionString(WorkforceConnection);
		}
        /// <summary>
        /// Get the connection string from a configuration file
        /// </summary>
        /// <param name="connectionName">Name of our connection stored as a key</param>
        /// <returns>returns a connectionstring as a string</returns>
		public static string GetConnectionString(string connectionName)
		{
			IConfiguration configuration = GetConfiguration(null, connectionName);
			// A missing key yields the empty default, so callers must test for an empty string
			// rather than null.
			return configuration.GetString(IniSection + connectionName, string.Empty);
		}

        /// <summary>
        /// Set a connection 
        /// </summary>
        /// <param name="isLocalFolder">true = CommonApplicationData folder, false = ApplicationData folder</param>
        /// <param name="connectionName">string id or key name for the connection</param>
        /// <param name="value">string of the connection connection string</param>
		public static void SetConnectionString(bool isLocalFolder, string connectionName, string value)
		{
			IConfiguration configuration = GetConfiguration(isLocalFolder, connectionName);
			// Saving with true creates the machine file if needed; from then on
			// IsSavedToMachineFolder reports true, and every later read switches to that file.
			configuration.SetProperty(IniSection + connectionName, value);
		}


        /// <summary>
        /// Removes the connection string from configuration files
        /// </summary>
        /// <param name="isLocalFolder">true = CommonApplicationData folder, false = ApplicationData folder</param>
        /// <param name="connectionName">Connection name, id or key</param>
		public static void RemoveConnectionString(bool isLocalFolder, string connectionName)
		{
			IConfiguration configuration = GetConfiguration(isLocalFolder, connectionName);

			// Only the chosen folder's file loses the key; an entry of the same name in the other
			// file stays and may still be read.
			configuration.ClearProperty(IniSection + connectionName);
		}

	}

}
