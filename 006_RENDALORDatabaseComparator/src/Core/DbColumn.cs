using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RENDALOR.Database.Comparator.Core
{
	public class DbColumn
	{
		/// <summary>
		/// Name of the extended property that keeps the computed text as the schema wrote it, because the
		/// server hands back its own form of the expression.
		/// </summary>
		public const string ExtendedPropertyComputed = "ComputedText";

		private string m_dataType;
		private string m_computedText;

		public event ColumnChangeEvent OnBeforeAddColumn;
		public event ColumnChangeEvent OnAfterAddColumn;
		public event ColumnChangeEvent OnBeforeColumnChange;
		public event ColumnChangeEvent OnAfterColumnChange;
		public event ColumnChangeEvent OnBeforeColumnRemove;
		public event ColumnChangeEvent OnAfterColumnRemove;

		public DbColumn()
		{
			ColumnName = string.Empty;
			ParentTable = string.Empty;
			ColumnDefault = string.Empty;
			Collation = string.Empty;
			IsAscending = true;
			m_dataType = string.Empty;
			m_computedText = string.Empty;
			ExtendedProperties = new Collection<ExtendedProperty>();
		}

		public string ColumnName { get; set; }
		public string ParentTable { get; set; }
		public int OrdinalPosition { get; set; }
		public int KeyIndex { get; set; }

		/// <summary>
		/// The type name; setting it also sets the XType the dictionary gives for that name.
		/// </summary>
		public string DataType
		{
			get { return m_dataType; }
			set
			{
				m_dataType = value ?? string.Empty;
				XType = DbDictionaryFactory.Dictionary().XType(m_dataType);
			}
		}

		public int XType { get; set; }
		public int Length { get; set; }
		public int NumericPrecision { get; set; }
		public int NumericScale { get; set; }
		public string Collation { get; set; }
		public bool IsNullable { get; set; }
		public bool IsIdentity { get; set; }
		public bool IsPrimaryKey { get; set; }
		public bool IsClustered { get; set; }
		public bool IsAscending { get; set; }
		public bool IsComputed { get; set; }
		public bool IsPersisted { get; set; }

		/// <summary>
		/// The computed expression; a non-empty one is also kept as the ExtendedPropertyComputed property.
		/// </summary>
		public string ComputedText
		{
			get { return m_computedText; }
			set
			{
				m_computedText = value ?? string.Empty;
				if (m_computedText.Length != 0)
				{
					ClearExtendedProperty(ExtendedPropertyComputed);
					AddExtendedProperty(ExtendedPropertyComputed, m_computedText);
				}
			}
		}

		public string ColumnDefault { get; set; }
		public bool HasForcedDefault { get; set; }
		public DbColumnDefaultSettings ColumnDefaultSettings { get; set; }

		public bool IsMultiByteColumn
		{
			get { return DbDictionaryFactory.Dictionary().IsUnicodeType(DataType); }
		}

		public Collection<ExtendedProperty> ExtendedProperties { get; private set; }

		public bool HasDefault()
		{
			return HasForcedDefault || !string.IsNullOrEmpty(ColumnDefault);
		}

		public int ExtendedPropertyCount()
		{
			return ExtendedProperties.Count;
		}

		public string GetExtendedPropertyValue(string name)
		{
			var property = ExtendedProperties.FirstOrDefault(o => o.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
			return property == null ? string.Empty : property.Value;
		}

		public void AddExtendedProperty(string name, string value)
		{
			ExtendedProperties.Add(new ExtendedProperty { Name = name, Value = value });
		}

		public void ClearExtendedProperty(string name)
		{
			foreach (var property in ExtendedProperties.Where(o => o.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase)).ToList())
			{
				ExtendedProperties.Remove(property);
			}
		}

		public string FireBeforeAddColumnEvent(object sender)
		{
			if (null != OnBeforeAddColumn)
			{
				return OnBeforeAddColumn(sender, this);
			}
			return null;
		}

		public string FireAfterAddColumnEvent(object sender)
		{
			if (null != OnAfterAddColumn)
			{
				return OnAfterAddColumn(sender, this);
			}
			return null;
		}

		public string FireBeforeColumnChangeEvent(object sender)
		{
			if (null != OnBeforeColumnChange)
			{
				return OnBeforeColumnChange(sender, this);
			}
			return null;
		}

		public string FireAfterColumnChangeEvent(object sender)
		{
			if (null != OnAfterColumnChange)
			{
				return OnAfterColumnChange(sender, this);
			}
			return null;
		}

		public string FireBeforeColumnRemoveEvent(object sender)
		{
			if (null != OnBeforeColumnRemove)
			{
				return OnBeforeColumnRemove(sender, this);
			}
			return null;
		}

		public string FireAfterColumnRemoveEvent(object sender)
		{
			if (null != OnAfterColumnRemove)
			{
				return OnAfterColumnRemove(sender, this);
			}
			return null;
		}
	}
}
