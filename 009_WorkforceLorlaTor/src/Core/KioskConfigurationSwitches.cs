/*
 * Holds the string keys of a kiosk's own settings (its KioskConfiguration), in the style of
 * SiteSettingConfigSwitches: the string value, not the field name, is the key.
 */
namespace Workforce.LorlaTor.Core
{
    public static class KioskConfigurationSwitches
    {
        /// <summary>
        /// The device's network address; FaceID devices are reached through it.
        /// </summary>
        public static readonly string IPAddress = "Kiosk.IPAddress";
        public static readonly string ConnectionType = "Kiosk.ConnectionType";
        public static readonly string ExternalReferenceCode = "Kiosk.ExternalReferenceCode";

        /// <summary>
        /// The kiosk's prompts, all read with a default of false.
        /// </summary>
        public static readonly string PromptForBreakType = "Kiosk.PromptForBreakType";
        public static readonly string IsEarlyStartPromptEnabled = "Kiosk.Prompt.EarlyStart";
        public static readonly string IsLateFinishPromptEnabled = "Kiosk.Prompt.LateFinish";
        public static readonly string IsBreakTakenPromptEnabled = "Kiosk.Prompt.BreakTaken";

        /// <summary>
        /// Read with a default of true.
        /// </summary>
        public static readonly string EnableOngoingAvailabilityFunctions = "Kiosk.OngoingAvailabilityFunctions.Enabled";
    }
}
