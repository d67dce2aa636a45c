/*
 * Reports an error keyed "MaximumValidator", with the maximum and input variables, when a non-null
 * value compares greater than the bound. A value equal to the maximum passes.
 */
using System;

namespace Workforce.LorlaTor.Validation.Validator
{
	public class MaximumValidator<T> : IValidator<T> where T:IComparable<T>
	{
		private T maximum;

		/// <summary>
		/// The parameter named minimum is stored as the upper bound.
		/// </summary>
		public MaximumValidator(T minimum)
		{
			this.maximum = minimum;
		}

		public void Validate(IValidatable<T> validatable)
		{
            T input = validatable.Value;
			if (input != null && input.CompareTo(maximum) > 0) {
			    ValidationError error=new ValidationError();
			    error.AddMessageKey("MaximumValidator");
                error.SetVariable("maximum", maximum);
                error.SetVariable("input", input);
				validatable.Error(error);
			}
		}

		public T Maximum {
			get { return maximum; }
		}
	}
}
