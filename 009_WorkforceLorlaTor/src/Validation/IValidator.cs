using System;

namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// Validates a validatable value
   /// </summary>
   /// <typeparam name="T">Object to be validated</typeparam>
   public interface IValidator<T>
   {
      /// <summary>
      /// Validate the validatable object
      /// </summary>
      /// <param name="validatable">Validatable to check</param>
      void Validate(IValidatable<T> validatable);
   }
}
