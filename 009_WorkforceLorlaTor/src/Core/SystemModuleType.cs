/*
 * Names the security flag that the roster export screen checks, as the SecurityFlag number that
 * SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class SystemModuleType
    {
        public const int ExportRoster = SecurityFlag.RosterExportExecute;
    }
}
