namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// An error that can return a localised message for the Validation Engine
   /// </summary>
   public interface IValidationError
   {
      /// <summary>
      /// Retrieves the most suitable error message localised to the users culture
      /// </summary>
      /// <param name="messageSource">A IErrorMessageSource to be used to check for and load the suitable error message</param>
      /// <returns>An error message appropriate for the users locale</returns>
      string GetErrorMessage( IErrorMessageSource messageSource );
   }
}
