using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   /// <summary>
   /// Generates a code from a given inputs that match the ASCII-7 format
   /// </summary>
   public interface IPayrollCodeGenerater
   {
      /// <summary>
      /// Specifies the Hash seed based generator is in use
      /// </summary>
      int Seed { get; set; }

      /// <summary>
      /// Given an input, create a hash code of a maximum length
      /// </summary>
      /// <param name="input">Input to be hashed</param>
      /// <param name="maximumLength">Length of string</param>
      /// <param name="level">Data collision retry count</param>
      /// <returns></returns>
      string GenerateCode(string input, int maximumLength, int level);

      string GenerateEmployeeCode(string locationCode, Employee employee, int level);
   }
}
