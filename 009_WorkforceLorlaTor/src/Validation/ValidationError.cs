using System.Collections.Generic;

namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// A validation failure: the message keys to look up, most specific first, and the variables
   /// that the message text refers to.
   /// </summary>
   public class ValidationError : IValidationError
   {
      private List<string> m_keys = new List<string>();
      private Dictionary<string, object> m_variables = new Dictionary<string, object>();

      public ValidationError AddMessageKey( string key )
      {
         m_keys.Add( key );
         return this;
      }

      public IEnumerable<string> MessageKeys
      {
         get { return m_keys; }
      }

      public ValidationError SetVariable( string name, object value )
      {
         m_variables[name] = value;
         return this;
      }

      public ValidationError SetVariables( Dictionary<string, object> vars )
      {
         foreach ( KeyValuePair<string, object> pair in vars )
         {
            m_variables[pair.Key] = pair.Value;
         }
         return this;
      }

      public IDictionary<string, object> Variables
      {
         get { return m_variables; }
      }

      /// <summary>
      /// Takes the message of the first key that the message source knows and fills in the
      /// variables; when the source knows none of the keys, the first key is returned.
      /// </summary>
      public string GetErrorMessage( IErrorMessageSource messageSource )
      {
         foreach ( string key in m_keys )
         {
            string message = messageSource.GetMessage( key );
            if ( !string.IsNullOrEmpty( message ) )
            {
               return messageSource.Substitute( message, m_variables );
            }
         }
         return m_keys.Count > 0 ? m_keys[0] : string.Empty;
      }
   }
}
