using System.Globalization;
using System.IO;
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    /// <summary>
    /// Writes the sites' location codes for MYOB PowerPay: a tab-separated header, then the location
    /// code and the label (30 characters at most) of each site.
    /// </summary>
    public class MyobPowerPayLocationExporter
    {
        #region Private Variables
        private IPayrollInterface m_payrollInterface;
        private List<PayrollMessage> m_messages = new List<PayrollMessage>();
        #endregion

        #region Constructor
        public MyobPowerPayLocationExporter(IPayrollInterface payrollInterface)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
        }
        #endregion

        #region Location Code General
        private static string WriteLocationHeader()
        {
            return "Location Code\tDescription";
        }

        private string WriteLocationDetail(Area site)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}\t{1}", m_payrollInterface.LocationCodeManager.LocationCode(site.Id),
                StringUtilities.Left(m_payrollInterface.LocationCodeManager.LocationLabel(site.Id), 30));
        }
        #endregion

        #region Export Location Codes

        public void ExportLocation(Stream output, IEnumerable<Area> sites)
        {
            m_messages.Clear();
            m_messages.Add(new PayrollMessage("Enter the details for each location"));

            using (StreamWriter sw = new StreamWriter(output))
            {
                sw.WriteLine(WriteLocationHeader());

                foreach (Area site in sites)
                {
                    sw.WriteLine(WriteLocationDetail(site));
                }
            }
        }

        public IEnumerable<PayrollMessage> Messages
        {
            get { return m_messages; }
        }

        #endregion
    }
}
