/*
 * Groups string length checks as nested subclasses of AbstractValidator<string>, created through
 * the static factory methods. Because the base Validate skips null strings, each OnValidate can
 * read Value.Length without a null check. A failing check calls Error(validatable), which takes
 * the subclass's ResourceKey and its VariablesMap. The map entries become the error's variables,
 * and the nested type's name is added as a second message key.
 */
using System.Collections.Generic;
using Workforce.LorlaTor.Validation;
using Workforce.LorlaTor.Validation.Validator;

namespace Workforce.LorlaTor.Validation.Validator
{
    public abstract class StringValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Fails when the length differs from the given one, so length 5 rejects "abcd" and
        /// "abcdef". It keeps the base VariablesMap, so its error carries an empty variables map.
        /// </summary>
        public class ExactLengthValidator : StringValidator
        {
            private int length;

            public ExactLengthValidator(int length)
            {
                this.length = length;
            }

            public int Length
            {
                get { return length; }
            }

            protected override void OnValidate(IValidatable<string> validatable)
            {
                if (validatable.Value.Length != length) {
                    Error(validatable);
                }
            }

            /// <summary>
            /// Because this key differs from the type name, the error gets "StringValidatorExact"
            /// first and "ExactLengthValidator" second.
            /// </summary>
            protected override string ResourceKey {
                get { return "StringValidatorExact"; }
            }
        }

        /// <summary>
        /// Both bounds are inclusive: with minimum 2 and maximum 4, lengths 2 through 4 pass, while
        /// "a" (length 1) and "abcde" (length 5) fail.
        /// </summary>
        public class LengthBetweenValidator : StringValidator
        {
            private int maximum;
            private int minimum;

            public LengthBetweenValidator(int minimum, int maximum)
            {
                this.minimum = minimum;
                this.maximum = maximum;
            }

            public int Maximum
            {
                get { return maximum; }
            }

            public int Minimum
            {
                get { return minimum; }
            }

            protected override void OnValidate(IValidatable<string> validatable)
            {
                string test = validatable.Value;
                if (test.Length < minimum || test.Length > maximum) {
                    Error(validatable);
                }
            }

            protected override string ResourceKey {
                get { return "StringValidatorRange"; }
            }
            
            /// <summary>
            /// Extends the base map with the input, both bounds and the measured length so a
            /// message can show them; input "abcde" gives length 5.
            /// </summary>
            protected override Dictionary<string, object> VariablesMap(IValidatable<string> validatable)
            {
				Dictionary<string, object> vars = base.VariablesMap(validatable);
				vars.Add("input", validatable.Value);
				vars.Add("minimum", minimum);
				vars.Add("maximum", maximum);
				vars.Add("length", validatable.Value.Length);
				return vars;
            }
        }

        public class MaximumLengthValidator : StringValidator
        {
            private int maximum;

            public MaximumLengthValidator(int maximum)
            {
                this.maximum = maximum;
            }

            public int Maximum
            {
                get { return maximum; }
            }

            /// <summary>
            /// An equal length passes, so maximum 3 accepts "abc" and rejects "abcd".
            /// </summary>
            protected override void OnValidate(IValidatable<string> validatable)
            {
                if (validatable.Value.Length > maximum) {
                    Error(validatable);
                }
            }

            protected override string ResourceKey {
                get { return "StringValidatorMaximum"; }
            }
            
            /// <summary>
            /// Supplies input, maximum and the measured length as the error variables.
            /// </summary>
            protected override Dictionary<string, object> VariablesMap(IValidatable<string> validatable)
            {
				Dictionary<string, object> vars = base.VariablesMap(validatable);
				vars.Add("input", validatable.Value);
				vars.Add("maximum", maximum);
				vars.Add("length", validatable.Value.Length);
				return vars;
            }
        }

        public class MinimumLengthValidator : StringValidator
        {
            private int minimum;

            public MinimumLengthValidator(int minimum)
            {
                this.minimum = minimum;
            }

            public int Minimum
            {
                get { return minimum; }
            }

            protected override void OnValidate(IValidatable<string> validatable)
            {
                // Minimum 3 rejects "ab" (length 2) and accepts "abc".
                if (validatable.Value.Length < minimum) {
                    Error(validatable);
                }
            }

            protected override string ResourceKey {
                get { return "StringValidatorMinimum"; }
            }

            /// <summary>
            /// Each key is added once. Dictionary.Add throws on a repeated key, so any further
            /// entries added here need new keys.
            /// </summary>
            protected override Dictionary<string, object> VariablesMap(IValidatable<string> validatable)
            {
				Dictionary<string, object> vars = base.VariablesMap(validatable);
				vars.Add("input", validatable.Value);
				vars.Add("minimum", minimum);
				vars.Add("length", validatable.Value.Length);
				return vars;
            }
        }

        /// <summary>
        /// The factory methods return the nested validators typed as StringValidator, so callers
        /// see only the members inherited from the base class.
        /// </summary>
        public static StringValidator ExactLength(int length)
        {
            return new ExactLengthValidator(length);
        }

        public static StringValidator LengthBetween(int minimum, int maximum)
        {
            return new LengthBetweenValidator(minimum, maximum);
        }

        public static StringValidator MaximumLength(int maximum)
        {
            return new MaximumLengthValidator(maximum);
        }

        public static StringValidator MinimumLength(int minimum)
        {
            return new MinimumLengthValidator(minimum);
        }
    }
}
