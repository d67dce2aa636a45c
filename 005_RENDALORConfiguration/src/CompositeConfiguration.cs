using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Resources;
using System.Linq;

namespace RENDALOR.Configuration
{
	public class CompositeConfiguration : AbstractConfiguration, ICloneable
	{
		#region Constructors

		/// <summary>
		/// Construct CompositeConfiguration
		/// </summary>
		public CompositeConfiguration()
		{
			Clear();
		}

		/// <summary>
		/// Construct CompositeConfiguration with in-memory configuration.
		/// </summary>
		/// <param name="inMemoryConfiguration">The in-memory Configuration.</param>
		public CompositeConfiguration(IConfiguration inMemoryConfiguration)
		{
			configList.Clear();

			this.imMemoryConfiguration = inMemoryConfiguration;
			configList.Add(inMemoryConfiguration);
		}

		/// <summary>
		/// Initializes a new instance of CompositeConfiguration class.
		/// </summary>
		/// <param name="configurations">One or more IConfiguration objects to be assigned to this CompositeConfiguration.</param>
		public CompositeConfiguration( IList<IConfiguration> configurations )
			: this(new BaseConfiguration(), configurations)
		{ }

		/// <summary>
		/// Initializes a new instance of CompositeConfiguration class.
		/// </summary>
		/// <param name="inMemoryConfiguration">The in-memory configuration to use - read/write</param>
		/// <param name="configurations">One or more IConfiguration objects to be assigned to this CompositeConfiguration - read-only</param>
		public CompositeConfiguration( IConfiguration inMemoryConfiguration, IList<IConfiguration> configurations )
			: this(inMemoryConfiguration)
		{
			if (configurations != null) {
				configList.AddRange(configurations);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Returns the InMemory-Configuration
		/// </summary>
		public IConfiguration InMemoryConfiguration
		{
			get { return imMemoryConfiguration; }
		}

		#endregion

		#region Public Methods

		public override char ListDelimiter
		{
			get { return base.ListDelimiter; }
			set
			{
				BaseConfiguration imConfig = imMemoryConfiguration as BaseConfiguration;
				if (imConfig != null) imConfig.ListDelimiter = value;
				base.ListDelimiter = value;
			}
		}

		public override bool IsDelimiterParsingDisabled
		{
			get { return base.IsDelimiterParsingDisabled; }
			set
			{
				BaseConfiguration imConfig = imMemoryConfiguration as BaseConfiguration;
				if (imConfig != null) imConfig.IsDelimiterParsingDisabled = value;
				base.IsDelimiterParsingDisabled = value;
			}
		}

		/// <summary>
		/// Get the IConfiguration at the position index.
		/// </summary>
		/// <param name="index">Position of IConfiguration.</param>
		/// <returns>IConfiguration at the position index.</returns>
		public IConfiguration GetConfiguration(int index)
		{
			return configList[index];
		}

		/// <summary>
		/// Add new IConfiguration to the CompositeConfiguration object.
		/// Later IConfiguration added would be looked into after the
		/// previously assigned IConfigurations for a particular property. 
		/// In-Memory-Configuration will always be the last file.
		/// </summary>
		/// <param name="config">IConfiguration to be added.</param>
		public void AddConfiguration(IConfiguration config)
		{
			/* In-Memory-configuration should always be the last file being looked */
			if (!configList.Contains(config))
			{
				configList.Insert(configList.IndexOf(imMemoryConfiguration), config);

				AbstractConfiguration absConfig = config as AbstractConfiguration;
				if (absConfig != null)
				{   // simply set
					absConfig.IsThrowErrorOnMissing = IsThrowErrorOnMissing;
				}
			}
		}

		/// <summary>
		/// Remove an IConfiguration from the CompositeConfiguration object.
		/// In-Memory-Configuration can not be removed.
		/// </summary>
		/// <param name="config">IConfiguration to be removed.</param>
		public void RemoveConfiguration(IConfiguration config)
		{
			if (!config.Equals(imMemoryConfiguration))
			{
				configList.Remove(config);
			}
		}

		/// <summary>
		/// This read-only property returns the total number of base-configurations in this composition
		/// </summary>
		public int NumberOfConfigurations
		{
			get { return configList.Count; }
		}

		/// <summary>
		/// Clears the list of existing configurations.
		/// </summary>
		public void Clear()
		{
			configList.Clear();

			// recreate InMemoryConfiguration
			BaseConfiguration imConfig = new BaseConfiguration();
			imConfig.IsThrowErrorOnMissing = IsThrowErrorOnMissing;
			imConfig.ListDelimiter = ListDelimiter;
			imConfig.IsDelimiterParsingDisabled = IsDelimiterParsingDisabled;

			imMemoryConfiguration = imConfig;
			
			configList.Add(imMemoryConfiguration);
		}

		#endregion

		#region Non Public Methods

		// handles the property description creation
		protected override void AddPropertyDirect(string key, object value)
		{
			imMemoryConfiguration.AddProperty(key, value);
		}

		// handles the property description removal
		protected override void ClearPropertyDirect(string key)
		{
			foreach (IConfiguration conf in configList)
			{
				conf.ClearProperty(key);
			}
		}

		/// <summary>
		/// Check if the composite configuration is empty
		/// </summary>
		/// <returns>
		/// <c>True</c> - if configuration contains any values
		/// <c>False</c> - configuration doesn't contain ANY value
		/// </returns>
		public override bool IsEmpty()
		{
			foreach (IConfiguration conf in configList)
			{
				if (!conf.IsEmpty()) return false;
			}

			return true;
		}

		public override bool ContainsKey(String key)
		{
			foreach (IConfiguration conf in configList)
			{
				if (conf.ContainsKey(key))
				{
					return true;
				}
			}
			return false;
		}

		public override object GetProperty(string key)
		{
			/* Find the first configuration in the composite that contains the property */
			IConfiguration first = null;

			foreach (IConfiguration conf in configList)
			{
				if (conf.ContainsKey(key))
				{
					first = conf;
					break;
				}
			}

			if (first != null)
			{
				return first.GetProperty(key);
			}
			else {
				return null;
			}
		}

		public override IEnumerable<string> GetKeys()
		{
			IList<string> keys = new List<string>();

			foreach (IConfiguration conf in configList)
			{
				foreach (string key in conf.GetKeys())
				{
					if (!keys.Contains(key))
					{
						keys.Add(key);
					}
				}
			}
			return keys;
		}

		public IEnumerable<string> GetKeys(string key)
		{
			IList<string> keys = new List<string>();

			foreach (IConfiguration c in configList)
			{
				foreach (String k in c.GetKeys(key))
				{
					if (!keys.Contains(k))
					{
						keys.Add(k);
					}
				}
			}
			
			return keys;
		}

		public override IList GetList(string key, IList defaultValue)
		{
			// add all elements from the configurations containing the requested key
			IList list = new ArrayList();
			foreach (IConfiguration conf in configList)
			{
				if (conf != InMemoryConfiguration && conf.ContainsKey(key))
				{
					AppendListProperty(list, conf, key);
				}
			}

			// add all elements from the in memory configuration
			AppendListProperty(list, InMemoryConfiguration, key);

			if (list.Count == 0)
			{
				return defaultValue;
			}

			return list;
		}

		private static void AppendListProperty(IList dest, IConfiguration config, string key)
		{
			object value = config.GetProperty(key);

			if (value != null)
			{
				if (value is IList)
				{
					foreach(var obj in (IList)value) {
						dest.Add(obj);
					}
				}
				else {
					dest.Add(value);
				}
			}
		}

		public override string[] GetStringArray(string key)
		{
			IList list = GetList(key);
			var c = new string[list.Count];
			for (int i = 0; i < c.Length; i++) {
				c[i] = Convert.ToString(list[i],CultureInfo.InvariantCulture);
			}

			return c;
		}

		/// <summary>
		/// Copy of the object. The in-memory configuration and the contained configurations are cloned.
		/// </summary>
		/// <returns>Clone of the Configuration</returns>
		public object Clone()
		{
			try
			{
				CompositeConfiguration copy = (CompositeConfiguration)base.Clone();

				// clone the list and the in-memory-configuration, otherwise we only get a shallow copy
                copy.configList = new List<IConfiguration>();
				copy.imMemoryConfiguration = (IConfiguration)ConfigurationUtils.Clone(InMemoryConfiguration);
				copy.configList.Add(copy.InMemoryConfiguration);
				
				foreach(IConfiguration conf in configList)
				{
					if (conf != InMemoryConfiguration) {
						copy.AddConfiguration( (IConfiguration) ConfigurationUtils.Clone(conf) );
					}
				}

				return copy;
			}
			catch(CloneNotSupportedException e)
			{
				throw new ConfigurationRuntimeException(e);
			}
		}

		#endregion

		#region Fields

		private IConfiguration imMemoryConfiguration; // Stores all the Configurations that we create during exeuction-time.
		private List<IConfiguration> configList = new List<IConfiguration>();

		#endregion
	}
}
