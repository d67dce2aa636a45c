using System.Collections.Generic;

namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// Holds a value to validate and collects the errors that validators report for it.
   /// </summary>
   /// <typeparam name="T">Type of the value</typeparam>
   public class Validatable<T> : IValidatable<T>
   {
      private T m_value;
      private List<IValidationError> m_errors = new List<IValidationError>();

      public Validatable( T value )
      {
         m_value = value;
      }

      public T Value
      {
         get { return m_value; }
      }

      public IList<IValidationError> Errors
      {
         get { return m_errors; }
      }

      public void Error( IValidationError error )
      {
         m_errors.Add( error );
      }

      public bool IsValid()
      {
         return m_errors.Count == 0;
      }
   }
}
