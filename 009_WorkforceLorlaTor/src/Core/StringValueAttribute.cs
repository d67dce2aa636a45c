/*
 * Attaches one fixed string to a field, such as an enum member, for lookup by reflection.
 */
using System;

namespace Workforce.LorlaTor.Core
{
	[AttributeUsage(AttributeTargets.Field)]
	public class StringValueAttribute : Attribute
	{
		public string StringValue { get; protected set; }

		public StringValueAttribute(string value)
		{
			StringValue = value;
		}
	}
}
