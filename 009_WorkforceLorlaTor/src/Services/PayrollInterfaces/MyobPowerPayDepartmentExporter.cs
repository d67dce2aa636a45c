/*
 * Writes a tab-separated department list for one group to a stream. The output is a header row,
 * then one row for each active area under each site, giving the area's department code, its
 * shortened label and the site's location code. Each export also clears and refills the user
 * messages, so Messages reflects only the latest run.
 */
using System.Globalization;
using System.IO;
using System;
using System.Collections.Generic;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;

namespace Workforce.LorlaTor.Services.PayrollInterfaces
{
    public class MyobPowerPayDepartmentExporter
    {
        #region Private Variables
        private IPayrollInterface m_payrollInterface;
        private IAreaManager m_areaManager;
        /// <summary>
        /// Holds the instructions from the most recent ExportDepartments call; the list is empty
        /// until the first export.
        /// </summary>
        private List<PayrollMessage> m_messages = new List<PayrollMessage>();
        #endregion

        #region Constructor
        public MyobPowerPayDepartmentExporter(IPayrollInterface payrollInterface, IAreaManager areaManager)
        {
            if (payrollInterface == null)
                throw new ArgumentNullException("payrollInterface");
            m_payrollInterface = payrollInterface;
            
            if (areaManager == null)
                throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;
        }
        #endregion

        #region Location Code General
        private static string WriteLocationHeader()
        {
            return "Department Code\tDescription\tLocation Code";
        }

        private string WriteLocationDetail(string siteCode, Area area)
        {
            DepartmentCode departmentCode = m_payrollInterface.DepartmentCodeManager.DepartmentCode(area.Id);

            // Fields are written in the same order as the header. The label is passed through
            // StringUtilities.Left with a length of 30, and invariant culture keeps the formatting
            // independent of the machine's locale.
            return string.Format(CultureInfo.InvariantCulture, "{0}\t{1}\t{2}",departmentCode.Code, StringUtilities.Left(departmentCode.Label, 30), siteCode);
        }
        #endregion

        #region Export Location Codes

        public void ExportDepartments(Stream output, Guid groupId)
        {
            m_messages.Clear();
            m_messages.Add(new PayrollMessage("Enter the expense details for each department"));
            m_messages.Add(new PayrollMessage("Update other details as required."));

            // Disposing the StreamWriter also closes the caller's output stream, so that stream
            // cannot be written to after this call.
            using (StreamWriter sw = new StreamWriter(output))
            {
                sw.WriteLine(WriteLocationHeader());

                // retrieve the sites
                var sites = m_areaManager.RetrieveSiteList(groupId);
                // Rows are grouped by site, and the site's location code is looked up once and
                // repeated on each of its department rows.
                foreach (Area site in sites)
                {
                    string siteCode = m_payrollInterface.LocationCodeManager.LocationCode(site.Id);

                    // get a list of departments for this site
                    var departments = m_areaManager.RetrieveActiveAreaList(site.Id);
                    foreach (Area department in departments)
                    {
                        sw.WriteLine(WriteLocationDetail(siteCode, department));
                    }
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
