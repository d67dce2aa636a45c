using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// Fills the variables of a map into a message: "{name}" takes the value of that name, and
   /// "{0}", "{1}", ... take the values in the order they were put into the map. A token with no
   /// value stays as it is.
   /// </summary>
   public class MapVariableInterpolator
   {
      private static readonly Regex Token = new Regex( @"\{(\w+)\}" );

      private string m_text;
      private Dictionary<string, object> m_variables;

      public MapVariableInterpolator( string text, Dictionary<string, object> variables )
      {
         m_text = text ?? string.Empty;
         m_variables = variables ?? new Dictionary<string, object>();
      }

      public override string ToString()
      {
         object[] values = m_variables.Values.ToArray();
         return Token.Replace( m_text, match =>
         {
            string name = match.Groups[1].Value;
            object value;
            int index;
            if ( m_variables.TryGetValue( name, out value ) )
            {
               return System.Convert.ToString( value );
            }
            if ( int.TryParse( name, out index ) && index < values.Length )
            {
               return System.Convert.ToString( values[index] );
            }
            return match.Value;
         } );
      }
   }
}
