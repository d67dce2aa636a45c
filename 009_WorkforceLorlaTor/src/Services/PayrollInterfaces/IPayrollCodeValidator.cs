namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   /// <summary>
   /// Client implementations need to have these common codes
   /// validated.
   /// </summary>
   public interface IPayrollCodeValidator
   {
      /// <summary>
      /// Validates that the Location/Section code is properly formatted for the 
      /// current application
      /// </summary>
      /// <param name="entitlementCode">Input ASCII string to be validated</param>
      /// <returns>returns true if input is valid for the implemented application, false otherwise</returns>
      bool IsValidEntitlementCode(string entitlementCode);

      /// <summary>
      /// Validates that the Dept/Journal code is properly formatted for the 
      /// current application
      /// </summary>
      /// <param name="departmentCode">Input ASCII string to be validated</param>
      /// <returns>returns true if input is valid for the implemented application, false otherwise</returns>
      bool IsValidDepartmentCode(string departmentCode);

      /// <summary>
      /// Validates that the Conditions/Tasks code is properly formatted for the 
      /// current application
      /// </summary>
      /// <param name="itemCode">Input ASCII string to be validated</param>
      /// <returns>returns true if input is valid for the implemented application, false otherwise</returns>
      bool IsValidItemCode(string itemCode);

      /// <summary>
      /// Validates that the PayRate code is properly formatted for the 
      /// current application
      /// </summary>
      /// <param name="wageRate">Input ASCII string to be validated</param>
      /// <returns>returns true if input is valid for the implemented application, false otherwise</returns>
      bool IsValidWageRate(string wageRate);

      /// <summary>
      /// Validates that the Employee Number is properly formatted for the 
      /// current application
      /// </summary>
      /// <param name="employeeCode">Input ASCII string to be validated</param>
      /// <returns>returns true if input is valid for the implemented application, false otherwise</returns>
      bool IsValidEmployeeCode(string employeeCode);

      /// <summary>
      /// Returns the last error after a operation has returned false.
      /// </summary>
      string LastError { get; }

      /// <summary>
      /// Max length of a generated entitlement/location code
      /// </summary>
      int MaximumDepartmentCodeLength
      {
         get;
      }

      /// <summary>
      /// Max length of a generated pay rate code
      /// </summary>
      int MaximumWageRateCodeLength
      {
         get;
      }

      /// <summary>
      /// Max length of a generated employee number
      /// </summary>
      int MaximumEmployeeCodeLength
      {
         get;
      }

      /// <summary>
      /// Max length of a generated item/penalty code
      /// </summary>
      int MaximumPayItemCodeLength
      {
         get;
      }
   }
}
