/*
 * Stand-in for the registration code algorithm of the licence server, which is not part of this
 * program: there is no key and no generator here. The code it gives for a registration is never
 * the code that the registration holds, so a registration never validates, and the licence limits
 * that the program reads from the Registration.* settings stay as they are.
 */
namespace Workforce.LorlaTor.Core.Registration
{
    public static class Registrator
    {
        /// <summary>
        /// How the expiry date is written into the Registration.ExpiryDate setting.
        /// </summary>
        public const string DateFormat = "yyyy-MM-dd";

        /// <summary>
        /// The code that would belong to these details: no code for a given one, an empty code for
        /// a missing one, so it never equals details.RegistrationCode.
        /// </summary>
        public static string RetrieveRegistrationCode(RegistrationDetails details)
        {
            return details.RegistrationCode == null ? string.Empty : null;
        }

        /// <summary>
        /// No code can be generated without the licence server's key: the code is empty.
        /// </summary>
        public static string GenerateRegistrationCode(RegistrationDetails details)
        {
            return string.Empty;
        }
    }
}
