/*
 * Reports an error keyed "MinimumValidator", with the minimum and input variables, when a non-null
 * value compares below the bound. A value equal to the minimum passes.
 */
using System;

namespace Workforce.LorlaTor.Validation.Validator
{
	public class MinimumValidator<T> : IValidator<T> where T : IComparable<T>
	{
		private T minimum;

		public MinimumValidator(T minimum)
		{
			this.minimum = minimum;
		}

		public void Validate(IValidatable<T> validatable)
		{
            T input = validatable.Value;
            // Null values are never compared, so a null input produces no error here.
            if (input == null) {
                return;
            }
            if (input.CompareTo(minimum) < 0) {
                ValidationError error = new ValidationError();
                error.AddMessageKey("MinimumValidator");
                error.SetVariable("minimum", minimum);
                error.SetVariable("input", input);
                validatable.Error(error);
            }
		}

		public T Minimum
		{
			get { return minimum; }
		}
	}
}
