using System.IO;

namespace Workforce.LorlaTor.Services.Rosters
{
   /// <summary>
   /// Exports the roster data in a given upper-level format such as HTML, PDF, etc.
   /// </summary>
   public interface IRosterExporter
   {
      /// <summary>
      /// Outputs the formatted roster into a continuous stream
      /// </summary>
      /// <returns>A stream of data representing the formatted roster</returns>
      Stream ExportRoster();
   }
}
