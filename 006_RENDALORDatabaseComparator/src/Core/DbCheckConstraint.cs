/*
 * A check constraint that adds a check clause, empty by default, to the base constraint.
 */
using log4net;

namespace RENDALOR.Database.Comparator.Core
{
	public class DbCheckConstraint : DbConstraint
	{
		private static readonly ILog log = LogManager.GetLogger(typeof (DbCheckConstraint));

		public DbCheckConstraint()
		{
			CheckClause = string.Empty;
		}

		#region ICloneable Members

		/// <summary>
		/// Hides the base Clone, and both make a shallow copy.
		/// </summary>
		public new object Clone()
		{
			log.Debug("Cloning check constraint");
			return MemberwiseClone();
		}

		#endregion

		public string CheckClause { get; set; }
	}
}
