using System;

namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// Given the ability to set an validation error, allows the Validation Engine to update errors
   /// and retrieve value
   /// </summary>
   /// <typeparam name="T">Object to validate</typeparam>
   public interface IValidatable<T>
   {
      /// <summary>
      /// Property for the current validatable value to be validated
      /// </summary>
      T Value
      {
         get;
      }

      /// <summary>
      /// Allows a validatable object to set an error if there is validation failure
      /// </summary>
      /// <param name="error">The error message attributed to the validation failure</param>
      void Error( IValidationError error );

      /// <summary>
      /// The errors set so far
      /// </summary>
      System.Collections.Generic.IList<IValidationError> Errors
      {
         get;
      }

      bool IsValid();
   }
}
