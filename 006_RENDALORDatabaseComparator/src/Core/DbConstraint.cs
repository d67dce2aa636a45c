/*
 * A base constraint with a name, an existing-data check flag and four events whose handlers return
 * a string, raised through the Fire methods.
 */
using System;

namespace RENDALOR.Database.Comparator.Core
{
	public class DbConstraint : ICloneable
	{
		public event ConstraintChangeEvent OnBeforeConstraintChange;
		public event ConstraintChangeEvent OnAfterConstraintChange;

		public event ConstraintChangeEvent OnBeforeAddConstraint;
		public event ConstraintChangeEvent OnAfterAddConstraint;

		public DbConstraint()
		{
			ConstraintName = string.Empty;
		}

		#region ICloneable Members

		/// <summary>
		/// The copy is shallow, so the clone shares the name and the event subscribers of the
		/// original.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		#endregion

		public string ConstraintName { get; set; }
		public bool EnforceExistingCheck { get; set; }

		/// <summary>
		/// Each Fire method returns null when nothing is subscribed. With several handlers, the
		/// last handler's result is returned.
		/// </summary>
		public string FireBeforeConstraintChangeEvent(object sender)
		{
			if (null != OnBeforeConstraintChange)
			{
				return OnBeforeConstraintChange(sender, this);
			}
			return null;
		}

		public string FireAfterConstraintChangeEvent(object sender)
		{
			if (null != OnAfterConstraintChange)
			{
				return OnAfterConstraintChange(sender, this);
			}
			return null;
		}

		public string FireBeforeAddConstraintEvent(object sender)
		{
			if (null != OnBeforeAddConstraint)
			{
				return OnBeforeAddConstraint(sender, this);
			}
			return null;
		}

		public string FireAfterAddConstraintEvent(object sender)
		{
			if (null != OnAfterAddConstraint)
			{
				return OnAfterAddConstraint(sender, this);
			}
			return null;
		}
	}
}
