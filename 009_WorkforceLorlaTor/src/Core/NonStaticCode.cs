/*
 * Fixed identifiers held as static read-only Guids. None equals Guid.Empty, so it matches any
 * unset Guid field.
 */
using System;

namespace Workforce.LorlaTor.Core
{
	public static class NonStaticCode
	{
		public static readonly Guid None = Guid.Empty;

		public static readonly Guid Salutation = new Guid("80B8668F-61D5-46CE-B926-9E4C00BFAE2E");

		public static readonly Guid State = new Guid("351F02CA-C175-4E39-B86D-9E4C00BFAE2E");

		public static readonly Guid Duties = new Guid("3B058DDF-45EE-4BCE-BEFB-9E4C00BFAE2E");

		public static readonly Guid AdjustmentReasons = new Guid("051FEBB0-1FDC-4311-AA6D-9E4C00BFAE2E");

		public static readonly Guid SuperFunds = new Guid("2B67FAC2-24F6-4385-A577-9E4C00BFAE2E");
	}
}
