namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   /// <summary>
   /// Provides codes that identifies a specicific interface type
   /// </summary>
   public interface IPayrollIdentification
   {
      /// <summary>
      /// Returns the type id of the payroll interface
      /// </summary>
      int ApplicationId
      {
         get;
      }

      /// <summary>
      /// Returns the type code of the payroll interface
      /// </summary>
      string ApplicationCode
      {
         get;
      }

      /// <summary>
      /// Returns the friendly name of the application
      /// </summary>
      string Name
      {
         get;
      }

      bool AllowManualCodeSetup { get; }

      bool CreateSummaryData { get; }
   }
}
