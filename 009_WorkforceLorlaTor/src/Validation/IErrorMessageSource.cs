using System.Collections.Generic;

namespace Workforce.LorlaTor.Validation
{
   public interface IErrorMessageSource
   {
      /// <summary>
      /// Given a key to a message, return the message from the message source
      /// </summary>
      /// <param name="key">The error message key</param>
      /// <returns>The error message allociated with the key</returns>
      string GetMessage(string key);

      string Substitute(string str, Dictionary<string, object> vars);
   }
}
