namespace Workforce.LorlaTor.Validation
{
   /// <summary>
   /// A validator that says whether it also validates a null value.
   /// </summary>
   /// <typeparam name="T">Object to be validated</typeparam>
   public interface INullAcceptingValidator<T> : IValidator<T>
   {
      /// <summary>
      /// True when Validate also checks a null value; otherwise a null value passes.
      /// </summary>
      bool IsValidateOnNullValue
      {
         get;
      }
   }
}
