/*
 * Base for validators that never look at null values. Validate calls the subclass's OnValidate
 * only when the value is non-null or IsValidateOnNullValue is true, and here that property returns
 * false. Subclasses report failures through the Error overloads, and all of them end in the
 * four-argument form. That form builds a ValidationError whose first message key is the resource
 * key, adds the concrete type name when it differs, attaches the variables map and passes the
 * error to the validatable.
 */
using System;
using System.Collections.Generic;

namespace Workforce.LorlaTor.Validation.Validator
{
	public abstract class AbstractValidator<T> : INullAcceptingValidator<T>
	{
		public bool IsValidateOnNullValue
		{
			get { return false; }
		}

		public void Validate(IValidatable<T> validatable)
		{
			if (validatable.Value != null || IsValidateOnNullValue) {
				OnValidate(validatable);
			}
		}
		
		public void Error(IValidatable<T> validatable)
		{
			Error(validatable, ResourceKey, VariablesMap(validatable));
		}

		public void Error(IValidatable<T> validatable, string resourceKey)
		{
			if(resourceKey == null) {
				throw new ArgumentNullException("resourceKey");
			}
			Error(validatable, resourceKey, VariablesMap(validatable));
		}

		public void Error(IValidatable<T> validtable, Dictionary<string, object> vars)
		{
			if(vars == null) {
				throw new ArgumentNullException("vars");
			}
			Error(validtable, ResourceKey, vars);
		}

		public void Error(IValidatable<T> validatable, string resourceKey, Dictionary<string, object> vars)
		{
			if(validatable == null) {
				throw new ArgumentNullException("validatable");
			}
			if(vars == null) {
				throw new ArgumentNullException("vars");
			}
			if(resourceKey == null) {
				throw new ArgumentNullException("resourceKey");
			}
			ValidationError error = new ValidationError().AddMessageKey(resourceKey);
			string type_name = GetType().Name;
			// With the default ResourceKey the key equals the type name, so this check stops the
			// same key being added twice.
			if(resourceKey.Equals(type_name) == false) {
				error.AddMessageKey(type_name);
			}
            error.SetVariables(vars);
			validatable.Error(error);
		}

		protected abstract void OnValidate(IValidatable<T> validatable);

		protected virtual string ResourceKey
		{
			get{ return GetType().Name; }
		}

		protected virtual Dictionary<string, object> VariablesMap(IValidatable<T> validatable)
		{
			// Returns a fresh empty map that overriding subclasses fill with their own entries.
			return new Dictionary<string, object>(1);
		}
	}
}
