using System;
using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
   /// <summary>
   /// Interface to defined the base usages when sending and receiving payroll files from 
   /// a payroll system.
   /// </summary>
   public interface IAutomaticPayroll
   {
      /// <summary>
      /// Responsible for sending the payroll data to the payroll application
      /// </summary>
      /// <param name="filename">Filename of the payroll file that will contain the data</param>
      void SendPayroll(string filename);

      /// <summary>
      /// Responsible for sending the payroll data to the payroll application
      /// </summary>
      /// <param name="filename">Filename of the payroll file that will contain the data</param>
      void SendEmployee(string filename);

      /// <summary>
      /// Responsible for sending the payroll data to the payroll application
      /// </summary>
      /// <param name="filename">Filename of the payroll file that will contain the data</param>
      void SendArea(string filename);

      /// <summary>
      /// Responsible for creating a payroll file from the the last payroll calculation data
      /// </summary>
      /// <returns>A file that contains the data from the payroll calculation engine</returns>
      string ReceivePayroll(DateTime weekending);
   }
}
