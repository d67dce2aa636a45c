/*
 * Chooses between backup and restore; Backup is the default value, 0.
 */
namespace Workforce.Views.Presenters
{
    public enum BackupMode
    {
        Backup,
        Restore
    }
}
