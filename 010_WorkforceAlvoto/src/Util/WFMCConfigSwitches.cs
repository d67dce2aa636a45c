namespace Workforce.Alvoto.Util
{
    /// <summary>
    /// Keys of the WFMC events settings kept in WorkforceWFMCConfiguration
    /// </summary>
    public static class WFMCConfigSwitches
    {
        public static readonly string WFMCEventsEnabled = "WFMC.Events.Enabled";
        public static readonly string WFMCEventsEnvironment = "WFMC.Events.Environment";
        public static readonly string WFMCEventsAuth0ClientId = "WFMC.Events.Auth0.ClientId";
        public static readonly string WFMCEventsAuth0ClientSecret = "WFMC.Events.Auth0.ClientSecret";
        public static readonly string WFMCEventsSubsriptionId = "WFMC.Events.SubscriptionId";
    }
}
