/*
 * Checks that a non-null value lies within the inclusive range from minimum to maximum. Otherwise
 * it reports one "RangeValidator" error carrying minimum, maximum and input, so with bounds 1 and
 * 10 the value 10 passes and 11 fails.
 */
using System;

namespace Workforce.LorlaTor.Validation.Validator
{
	public class RangeValidator<T> : IValidator<T> where T : IComparable<T>
	{
		private T minimum;
		private T maximum;

		public RangeValidator(T minimum, T maximum)
		{
			SetRange(minimum, maximum);
		}

		/// <summary>
		/// Lets a subclass construct first and supply the bounds later through SetRange. Until then
		/// both bounds hold the default of T.
		/// </summary>
		protected RangeValidator()
		{
		}

		protected void SetRange(T minimum, T maximum)
		{
			this.minimum = minimum;
			this.maximum = maximum;
		}

		public void Validate(IValidatable<T> validatable)
		{
			T input = validatable.Value;
			if (input != null && (input.CompareTo(minimum) < 0 || input.CompareTo(maximum) > 0)) {
			    ValidationError error=new ValidationError();
			    error.AddMessageKey("RangeValidator");
			    error.SetVariable("minimum", minimum);
			    error.SetVariable("maximum", maximum);
			    error.SetVariable("input", input);
				validatable.Error(error);
			}
		}

		public T Maximum {
			get { return maximum; }
		}

		public T Minimum {
			get { return minimum; }
		}
	}
}
