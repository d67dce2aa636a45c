/*
 * Holds one band of weekly hours with its loading and a target id, and can be copied by shallow
 * clone.
 */
using System;

namespace Workforce.LorlaTor.Core.Penalties
{
	public class HoursPerWeekRange : ICloneable
	{
		#region Private Fields

		private double hoursFrom;
		private double hoursTo;
		private double loading;
		private int targetId;

		#endregion

		#region Constructors

		public HoursPerWeekRange()
		{
		}

		public HoursPerWeekRange(double hoursFrom, double hoursTo, double loading)
		{
			this.hoursFrom  = hoursFrom;
			this.hoursTo    = hoursTo;
			this.loading    = loading;
		}

		#endregion

		#region Public Properties

		public double HoursFrom
		{
			get { return hoursFrom; }
			set { hoursFrom = value; }
		}

		public double HoursTo
		{
			get { return hoursTo; }
			set { hoursTo = value; }
		}

		public double Loading
		{
			get { return loading; }
			set { loading = value; }
		}

        public bool IsDefined
        {
            get
            {
                // A range counts as defined when either bound is non-zero, so a default instance
                // (0 to 0) is undefined while 0 to 38 is defined.
                return (hoursFrom != 0 || hoursTo != 0);
            }
        }


		public int TargetId
		{
			get { return targetId; }
			set { targetId = value; }
		}

		#endregion

		#region ICloneable Members

		public object Clone()
		{
			// MemberwiseClone copies each value field into a new, independent instance.
			return MemberwiseClone();
		}

		#endregion
	}
}
