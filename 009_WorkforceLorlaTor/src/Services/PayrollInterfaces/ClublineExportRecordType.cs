/*
 * Export record kinds, converted to and from strings by ClublineExportRecordTypeStringConverter.
 */
using System.ComponentModel;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   [TypeConverter( typeof ( ClublineExportRecordTypeStringConverter ) )]
   public enum ClublineExportRecordType
   {
      None,
      In,
      Out,
      Break,

      /// <summary>
      /// SignIn, SignOut and BreakOut equal In, Out and Break (1, 2, 3).
      /// </summary>
      SignIn = In,
      SignOut = Out,
      BreakOut = Break
   }
}
