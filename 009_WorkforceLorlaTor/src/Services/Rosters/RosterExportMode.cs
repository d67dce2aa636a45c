/*
 * Single equals Bulk (0) and Composite equals PerEmployee (1).
 */
namespace Workforce.LorlaTor.Services.Rosters
{
   public enum RosterExportMode
   {
      Bulk,
      PerEmployee,
      Single = Bulk,
      Composite = PerEmployee
   }
}
