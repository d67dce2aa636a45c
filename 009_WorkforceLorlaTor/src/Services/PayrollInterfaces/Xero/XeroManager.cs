/*
 * Builds, signs and sends OAuth-signed requests to the Xero API, and turns Xero's XML replies into
 * pay calendar, pay run and payslip identifiers, linked employee lists, stored employee codes and
 * payroll error messages. A caller first gets a session from XeroSession, then builds a request
 * with XeroRequest, XeroGetRequest or XeroFilteredRequest, all of which reach the five-argument
 * XeroRequest that signs with the caller's access token. SendRequest runs the request and reports
 * whether the reply carries an OK status. Its reply text is then given to the Record and Parse
 * methods, which each parse it again with XElement.Parse. The class keeps no state of its own
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using DevDefined.OAuth.Consumer;
using DevDefined.OAuth.Framework;
using System.Net;
using System.Xml.XPath;
using System.IO;
using System.Globalization;
using XeroApi.OAuth;
using DevDefined.OAuth.Storage.Basic;
using Workforce.LorlaTor.Core;
using System.Web;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces.WFMXero;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.Xero
{
    public static class XeroManager
    {
        [CLSCompliant(false)]
        public static XeroApiPublicSession XeroSession()
        {
            string appName = "WorkforceManagement";

            // The token store lives only in memory, so tokens held by this session are not kept
            // once the session object is gone.
            var store = new InMemoryTokenRepository();
            XeroApiPublicSession session = new XeroApiPublicSession(appName, "YOUR_CONSUMER_KEY", "YOUR_CONSUMER_SECRET", store);

            return session;
        }

        [CLSCompliant(false)]
        public static IConsumerRequest XeroRequest(XeroApiPublicSession session, IToken accessToken, string requestMethod, string endpoint, string xml)
        {
            // Each call starts a new request from the session, so settings made here apply to this
            // request only.
            var req = session.Request();
            req.Context.RequestMethod = requestMethod;
            req.Context.RawUri = new Uri(endpoint);

            // A body is attached only when XML is given, and it goes as a single form field named
            // "xml"; an empty string, as the four-argument overload passes, sends no body at all.
            if (!string.IsNullOrEmpty(xml))
            {
                Dictionary<string, string> Parameters = new Dictionary<string, string>();
                Parameters["xml"] = xml;
                req.WithFormParameters(Parameters);
            }

            // Signing comes last so that the method, URI and form parameters set above are part of
            // what the signature covers.
            req.SignWithToken(accessToken, true);

            return req;
        }

        [CLSCompliant(false)]
        public static IConsumerRequest XeroRequest(XeroApiPublicSession session, IToken accessToken, string requestMethod, string endpoint)
        {
            // Passing string.Empty means no form body is added, which suits GET requests.
            return XeroRequest(session, accessToken, requestMethod, endpoint, string.Empty);
        }

        [CLSCompliant(false)]
        public static IConsumerRequest XeroFilteredRequest(XeroApiPublicSession session, IToken accessToken, string endpoint, string filter)
        {
            StringBuilder uri = new StringBuilder();

            uri.Append(endpoint);
            // With a null or empty filter the endpoint is used unchanged and every record it
            // returns comes back.
            if (!string.IsNullOrEmpty(filter))
            {
                // UrlPathEncode handles spaces, and the two Replace calls then escape '=' and '"'
                // by hand. For example, CalendarType=="WEEKLY" becomes
                // ?where=CalendarType%3d%3d%22WEEKLY%22.
                string filterValue = "?where=" + HttpUtility.UrlPathEncode(filter).Replace("=", "%3d").Replace("\"", "%22");
                uri.Append(filterValue);
            }

            return XeroGetRequest(session, accessToken, uri.ToString());
        }

        [CLSCompliant(false)]
        public static IConsumerRequest XeroGetRequest(XeroApiPublicSession session, IToken accessToken, string endpoint)
        {
            return XeroRequest(session, accessToken, "GET", endpoint);
        }

        [CLSCompliant(false)]
        public static bool SendRequest(IConsumerRequest request, out string response)
        {
            // Calling ToString on the consumer request sends it and returns the response body, so
            // any network or HTTP failure shows up here as a WebException.
            try
            {
                response = request.ToString();
            }
            catch (WebException ex)
            {
                // With no HTTP response, as after a connection failure, only the exception message
                // is available to return.
                if (ex.Response == null)
                {
                    response = ex.Message;
                    return false;
                }

                // An HTTP error still carries a body, and Xero's error XML in it is returned so
                // that the Record methods can parse it.
                using (StreamReader httpReader = new StreamReader(ex.Response.GetResponseStream()))
                {
                    response = httpReader.ReadToEnd();
                }

                return false;
            }

            // A body that is not well-formed XML makes XElement.Parse throw here, so that case
            // leaves the method as an exception and not as false.
            XElement root = XElement.Parse(response);
            var status = root.XPathSelectElement("/Status");
            // A reply with no Status node counts as a failure, just like any status other than the
            // exact text "OK".
            if (status == null) return false;

            string statusValue = status.Value;
            return statusValue == "OK";
        }

        [CLSCompliant(false)]
        public static void RecordErrorFromResponse(string response, ref Collection<PayrollMessage> messages)
        {
            var err = new StringBuilder();

            XElement root = XElement.Parse(response);
            var numberNode = root.XPathSelectElement("/ErrorNumber");
            if (numberNode != null)  err.AppendFormat("[{0}] ", numberNode.Value);

            var typeNode = root.XPathSelectElement("/Type");
            if (typeNode != null) err.AppendFormat("{0}: ", typeNode.Value);

            var messageNode = root.XPathSelectElement("/Message");
            if (messageNode != null) err.Append(messageNode.Value);

            var vNodes = root.XPathSelectElements(".//ValidationError");
            foreach (var vn in vNodes) err.AppendFormat(" ({0})", vn.Value);

            PayrollMessage message = new PayrollMessage();
            // The message is put under the signed-in user, taken from the IoC container, because
            // this reply is not split by employee.
            SecurityUser user = IoC.Resolve<SecurityUser>();
            message.Employee = user.ToString();
            message.Message = err.ToString();

            // If the reply held none of the nodes read above, the text falls back to a generic
            // message so that no entry is left blank.
            if (string.IsNullOrEmpty(message.Message))
                message.Message = "Unknown Error Occurred";

            messages.Add(message);
        }

        [CLSCompliant(false)]
        public static void RecordErrorFromResponseByEmployee(string response, IEnumerable<Employee> employees, IEmployeeCodeManager codeManager, ref Collection<PayrollMessage> messages)
        {
            SecurityUser user = IoC.Resolve<SecurityUser>();

            var err = new StringBuilder();

            XElement root = XElement.Parse(response);
            var numberNode = root.XPathSelectElement("/ErrorNumber");
            if (numberNode != null) err.AppendFormat("[{0}] ", numberNode.Value);

            var typeNode = root.XPathSelectElement("/Type");
            if (typeNode != null) err.AppendFormat("{0}: ", typeNode.Value);


            // When this finds no nodes, the else branch below falls back to one message built from
            // the top-level Message node.
            var eNodes = root.XPathSelectElements(".//Employee[//ValidationErrors]");
            if (eNodes != null && eNodes.Any())
            {
                foreach (var e in eNodes)
                {
                    // Each employee starts from a fresh copy of the shared "[number] type: "
                    // prefix, so errors from one employee do not leak into the next.
                    var pErr = new StringBuilder(err.ToString());

                    var fName = e.XPathSelectElement("FirstName");
                    var lName = e.XPathSelectElement("LastName");

                    string empName = string.Empty;
                    // The name is built as "Last, First". If only a first name exists it is used
                    // alone, and if both are missing the name stays empty and the current user is
                    // used in its place.
                    if (lName != null) empName = string.Format("{0}, ", lName.Value);
                    if (fName != null) empName += fName.Value;

                    var vNodes = e.XPathSelectElements(".//ValidationErrors/ValidationError");
                    // An employee node that has no ValidationError children adds no message at
                    // all.
                    if (vNodes != null && vNodes.Count() > 0)
                    {
                        var vList = new List<string>();
                        foreach (var vn in vNodes) vList.Add(vn.Value);
                        pErr.Append(string.Join(",", vList));

                        var message = new PayrollMessage();
                        message.Employee = empName;
                        message.Message = pErr.ToString();
                        
                        if (string.IsNullOrEmpty(message.Employee))
                            message.Employee = user.ToString();

                        if (string.IsNullOrEmpty(message.Message))
                            message.Message = "Unknown Error Occurred";
                            
                        messages.Add(message);

                    }

                }
            }
            else
            {
                var messageNode = root.XPathSelectElement("/Message");
                if (messageNode != null) err.Append(messageNode.Value);

                var message = new PayrollMessage();
                message.Employee = user.ToString();
                message.Message = err.ToString();

                if (string.IsNullOrEmpty(message.Message))
                    message.Message = "Unknown Error Occurred";

                messages.Add(message);
            }

        }

        [CLSCompliant(false)]
        public static void RecordEmployeeCodes(string response, IEnumerable<Employee> employees, IEmployeeCodeManager manager)
        {
            
            XElement root = XElement.Parse(response);
            var eNodes = root.XPathSelectElements("/Employees/Employee");
            // Nodes lacking an EmployeeID, or having an empty one, are skipped, so only employees
            // Xero has given an ID are linked.
            if (eNodes == null) return;
            
            foreach (var e in eNodes)
            {
                var cNode = e.XPathSelectElement("EmployeeID");
                if (cNode == null) continue;

                string code = cNode.Value;
                if (string.IsNullOrEmpty(code)) continue;

                var fName = e.XPathSelectElement("FirstName");
                var lName = e.XPathSelectElement("LastName");

                string firstName = string.Empty;
                if (fName != null) firstName = fName.Value;

                string lastName = string.Empty;
                if (lName != null) lastName = lName.Value;

                // Matching is by exact, case-sensitive name, and only the first local employee
                // with that name gets the code, so two local employees sharing a name cannot both
                // be linked from one reply.
                var xmlEmployee = employees.FirstOrDefault(o => o.FirstName == firstName && o.LastName == lastName);
                if (xmlEmployee == null) continue;
                // If the employee already holds this code nothing is written, which avoids a store
                // update when nothing has changed.
                if (xmlEmployee.PayrollCode == code) continue;

                // An existing code record is updated in place; otherwise a new one is created, so
                // each employee has at most one record through this path.
                if (manager.Exists(xmlEmployee.Id)) 
                    manager.UpdateCode(xmlEmployee.Id, code);
                else 
                    manager.Create(xmlEmployee.Id, code);

                // Setting the code on the in-memory employee also makes the check above skip any
                // later node in the same reply that carries the same name and code.
                xmlEmployee.PayrollCode = code;   //must set payroll code here!
            }

        }

        [CLSCompliant(false)]
        public static IEnumerable<XeroLinkedEmployeeContainer> ResponseToXeroEmployeeList(string response)
        {
            var linkedEmps = new List<XeroLinkedEmployeeContainer>();

            XElement root = XElement.Parse(response);
            var eNodes = root.XPathSelectElements("/Employees/Employee");
            if (eNodes == null) return linkedEmps;
            
            foreach (var e in eNodes)
            {
                var cNode = e.XPathSelectElement("EmployeeID");
                if (cNode == null) continue;

                string code = cNode.Value;
                if (string.IsNullOrEmpty(code)) continue;

                Guid id = Guid.Empty;
                if (Guid.TryParse(code, out id) == false) continue;

                var fName = e.XPathSelectElement("FirstName");
                var lName = e.XPathSelectElement("LastName");

                string firstName = string.Empty;
                if (fName != null) firstName = fName.Value;

                string lastName = string.Empty;
                if (lName != null) lastName = lName.Value;

                var linkedEmp = new XeroLinkedEmployeeContainer();
                linkedEmp.Id = id;
                linkedEmp.FirstName = firstName;
                linkedEmp.LastName = lastName;

                linkedEmps.Add(linkedEmp);
            }

            return linkedEmps;
        }

        [CLSCompliant(false)]
        public static Guid RetrievePayrollCalendarId(XeroApiPublicSession session, IToken accessToken, PayrollCycle cycle)
        {
            string XeroCycle = string.Empty;

            // Cycles other than weekly, fortnightly and monthly leave XeroCycle empty, which skips
            // the request and returns Guid.Empty.
            switch (cycle)
            {
                case PayrollCycle.Weekly: XeroCycle = "WEEKLY"; break;
                case PayrollCycle.Fortnightly: XeroCycle = "FORTNIGHTLY"; break;
                case PayrollCycle.Monthly: XeroCycle = "MONTHLY"; break;
            }

            if (string.IsNullOrEmpty(XeroCycle) == false)
            {
                string requestFilter = string.Format("CalendarType==\"{0}\"", XeroCycle);
                var request = XeroFilteredRequest(session, accessToken, XeroConstants.PayrollCalendarsEndpoint, requestFilter);
                string rqResponse = string.Empty;
                if (SendRequest(request, out rqResponse))
                {
                    XElement root = XElement.Parse(rqResponse);
                    var plNodes = root.XPathSelectElements("/PayrollCalendars/PayrollCalendar");
                    if (plNodes != null)
                    {
                        foreach (var pl in plNodes)
                        {
                            var guidNode = pl.XPathSelectElement("PayrollCalendarID");
                            if (guidNode != null)
                            {
                                string strGuid = guidNode.Value;
                                Guid guid = Guid.Empty;
                                if (Guid.TryParse(strGuid, out guid))
                                    return guid;
                            }

                        }
                    }
                }
            }

            // Guid.Empty is the "not found" result, returned for an unmapped cycle, a failed
            // request or a reply with no usable calendar ID.
            return Guid.Empty;
        }

        [CLSCompliant(false)]
        public static Guid RetrievePostedPayRunId(XeroApiPublicSession session, IToken accessToken, DateTime weekending, Guid payrollCalendarId)
        {
            // The date is written as DateTime(year, month, day) with plain numbers, so month 3
            // appears as 3 and not 03. The filter selects only posted pay runs of the given
            // calendar.
            string requestFilter = string.Format("PayRunStatus==\"Posted\" AND PayrollCalendarID = Guid(\"{0}\") AND PayRunPeriodEndDate = DateTime({1}, {2}, {3})",
                payrollCalendarId, weekending.Year, weekending.Month, weekending.Day);
            var request = XeroFilteredRequest(session, accessToken, XeroConstants.PayRunsEndpoint, requestFilter);
            string rqResponse = string.Empty;
            if (SendRequest(request, out rqResponse))
            {
                // The reply is checked again by ParsePayRunResponse, which compares end dates
                // itself and does not rely on the server-side filter alone.
                return ParsePayRunResponse(weekending, rqResponse);
            }

            return Guid.Empty;
        }

        public static Guid ParsePayRunResponse(DateTime weekending, string response)
        {
            XElement root = XElement.Parse(response);
            var prNodes = root.XPathSelectElements("/PayRuns/PayRun");
            if (prNodes != null)
            {
                foreach (var pr in prNodes)
                {
                    var endDateNode = pr.XPathSelectElement("PayRunPeriodEndDate");
                    if (endDateNode != null)
                    {
                        string strEndDate = endDateNode.Value;
                        DateTime endDate = DateTime.MinValue;
                        // The "s" format needs yyyy-MM-ddTHH:mm:ss exactly, so an end date with
                        // fractional seconds or a time zone suffix fails to parse, and that pay
                        // run is skipped.
                        if (DateTime.TryParseExact(strEndDate, "s", CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out endDate))
                        {
                            // Only the date parts are compared, so a difference in time of day
                            // does not stop a match.
                            if (weekending.Date == endDate.Date)
                            {
                                var idNode = pr.XPathSelectElement("PayRunID");
                                if (idNode != null)
                                {
                                    string strPayRunId = idNode.Value;
                                    Guid payRunId = Guid.Empty;
                                    if (Guid.TryParse(strPayRunId, out payRunId))
                                        return payRunId;
                                }

                            }
                        }
                    }
                }
            }

            return Guid.Empty;
        }

        public static IEnumerable<Guid> ParsePayRunDetailResponse(string response)
        {
            var payslipIds = new List<Guid>();

            XElement root = XElement.Parse(response);
            var prNodes = root.XPathSelectElements("/PayRuns/PayRun");
            if (prNodes != null)
            {
                foreach (var pr in prNodes)
                {
                    var payslips = pr.XPathSelectElements("Payslips/Payslip");
                    if (payslips != null)
                    {
                        foreach (var p in payslips)
                        {
                            var idNode = p.XPathSelectElement("PayslipID");
                            if (idNode != null)
                            {
                                string strPayslipId = idNode.Value;
                                Guid payslipId = Guid.Empty;
                                if (Guid.TryParse(strPayslipId, out payslipId))
                                    payslipIds.Add(payslipId);
                            }
                        }
                    }
                }
            }

            return payslipIds;
        }
    }

}
