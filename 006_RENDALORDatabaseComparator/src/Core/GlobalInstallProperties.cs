using System;
using System.Collections.Generic;

namespace RENDALOR.Database.Comparator.Core
{
	/// <summary>
	/// Properties shared by one install run (DataDir, Version, CurrentTable, ...), set by the caller and
	/// the installer and read by plugins.
	/// </summary>
	public class GlobalInstallProperties
	{
		private static readonly GlobalInstallProperties s_instance = new GlobalInstallProperties();
		private readonly Dictionary<string, InstallProperty> m_properties = new Dictionary<string, InstallProperty>(StringComparer.InvariantCultureIgnoreCase);

		private GlobalInstallProperties()
		{
		}

		public static GlobalInstallProperties Instance()
		{
			return s_instance;
		}

		public void SetProperty(string name, InstallProperty property)
		{
			m_properties[name] = property;
		}

		/// <summary>
		/// Returns the property of that name, or null when it was never set.
		/// </summary>
		public InstallProperty Property(string name)
		{
			InstallProperty property;
			m_properties.TryGetValue(name, out property);
			return property;
		}
	}
}
