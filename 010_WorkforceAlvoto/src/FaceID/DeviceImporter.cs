/*
 * Connects kiosk records whose DeviceType.Id is 5 to FaceID devices reached by IP address, using
 * CommandBuilder to form commands and ResponseParser to read replies. It configures a device's
 * work codes, pushes employee face IDs and names to the kiosks of a group, reads a single user
 * back into storage, clears device records, and turns clock records into time-attendance logs.
 * PollKiosks and ClearRecords store the filtered kiosk query in a shared field that their
 * BackgroundWorker handlers then enumerate. The work codes that SetIPAddress writes are the same
 * numbers PollFaceIDDevice maps to attendance types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.ComponentModel;

using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Alvoto.Core;
using RENDALOR.Configuration;
using RENDALOR.Common.Extensions;

namespace Workforce.Alvoto.FaceID
{
    public class DeviceImporter
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(DeviceImporter));

        private IKioskManager m_kioskManager;
        private ISecurityUserManager m_userManager;
        private IRosterManager m_rosterManager;
        private ITimeAttendanceRosterManager m_taRosterManager;
        private IAlvotoFaceIdManager m_faceIdManager;
        private IEmployeeManager m_employeeManager;

        /// <summary>
        /// Shared by PollKiosks, ClearRecords and both worker handlers. It holds a deferred LINQ
        /// query, so its filter runs again on each Count() or foreach. Whichever method ran last
        /// decides which kiosks a running handler sees.
        /// </summary>
        private IEnumerable<Kiosk> m_faceIdList;

        public DeviceImporter(IKioskManager kioskManager,
            IEmployeeManager employeeManager,
            ISecurityUserManager userManager,
            IRosterManager rosterManager,
            ITimeAttendanceRosterManager taRosterManager,
            IAlvotoFaceIdManager faceIdManager)
        {
            // All six managers are required, so each is checked before any field is set.
            if (kioskManager == null) throw new ArgumentNullException("kioskManager");
            if (employeeManager == null) throw new ArgumentNullException("employeeManager");
            if (userManager == null) throw new ArgumentNullException("userManager");
            if (rosterManager == null) throw new ArgumentNullException("rosterManager");
            if (taRosterManager == null) throw new ArgumentNullException("taRosterManager");
            if (faceIdManager == null) throw new ArgumentNullException("faceIdManager");

            m_kioskManager = kioskManager;
            m_employeeManager = employeeManager;
            m_userManager = userManager;
            m_rosterManager = rosterManager;
            m_taRosterManager = taRosterManager;
            m_faceIdManager = faceIdManager;
        }

        #region Public interface methods

        /// <summary>
        /// Does nothing beyond logging when the kiosk is null or the address is empty. An address
        /// that is not valid IP text makes IPAddress.Parse throw FormatException, and that
        /// exception is not caught here.
        /// </summary>
        public void SetIPAddress(ref Kiosk kiosk, string ipAddress)
        {
            log.DebugFormat("Set kiosk {0} IP Address to {1}", kiosk != null ? kiosk.Description : null, ipAddress);

            if (kiosk != null && !string.IsNullOrEmpty(ipAddress))
            {
                FaceIDDevice device = new FaceIDDevice(kiosk.Id, System.Net.IPAddress.Parse(ipAddress));

                try
                {
                    // The device info request comes first, and it doubles as a reachability check:
                    // a DeviceException from it is rewrapped below with a hint to check the IP
                    // address.
                    string cmd = CommandBuilder.DeviceInfoCommand;
                    string response = device.SendCommand(cmd, true);

                    DeviceInfo info = ResponseParser.ParseDeviceInfoResponse(response);

                    // save the current device info to the general device struct
                    device.CurrentDeviceInfo = info;

                    // The work code list is cleared before the new list is set. If clearing fails,
                    // the set command is never sent, and the failure reason below comes from the
                    // clear response.
                    cmd = CommandBuilder.ClearWorkCodeCommand;
                    response = device.SendCommand(cmd, true);
                    bool success = ResponseParser.ParseClearWorkCodeResponse(response);

                    if (success)
                    {
                        // These codes match the switch in PollFaceIDDevice: 1 to 4 become clock
                        // and break events, and 5 "Exit" has no case there, so its records are
                        // skipped.
                        cmd = CommandBuilder.SetWorkCodeListCommand(
                            new Dictionary<int, string>()
                                 {
                                    {1, "Clock On"},
                                    {2, "Clock Off"},
                                    {3, "Start Break"},
                                    {4, "End Break"},
                                    {5, "Exit"}
                                 });

                        response = device.SendCommand(cmd, false);
                        success = ResponseParser.ParseSetWorkCodeListResponse(response);
                    }

                    if (!success)
                    {
                        log.ErrorFormat("Device rejected the work code configuration during SetIpAddress function. {0}.", ResponseParser.FailureReason(response));
                        // This is a plain Exception, not a DeviceException, so the catch below
                        // does not intercept it.
                        throw new Exception(string.Format("Error during device configuration, the work codes could not be set.\r\nDevice said: \"{0}\".", ResponseParser.FailureReason(response)));
                    }
                }
                catch (DeviceException e)
                {
                    log.ErrorFormat("Error occurred during SetIpAddress function. {0}.", e.Message);
                    // The device exception becomes the inner exception, and its message is passed
                    // through ResponseParser.FailureReason before being shown.
                    throw new Exception(string.Format("Error during device configuration, please check the IP Address of the device.\r\nDevice said: \"{0}\".", ResponseParser.FailureReason(e.Message)), e);
                }
            }
        }

        /// <summary>
        /// Call the device to get this user and save the result to the current 
        /// employee record.
        /// </summary>
        /// <param name="faceId">The face ID of the employee</param>
        /// <param name="employee">An Employee domain object which is to get the details</param>
        /// <param name="deviceId">The guid of the kiosk</param>
        /// <returns>True if the details are saved correctly</returns>
        public bool PollEmployeeDetailsFromDevice(int faceId, Employee employee, Guid deviceId)
        {
            // Returns false when the kiosk id is empty, when the kiosk has no IP address
            // configured, or when the device does not know the face ID. It returns true only after
            // the user has been saved.
            log.DebugFormat("Poll employee details from device for user number {0}.", faceId.ToString());

            if (deviceId == Guid.Empty)
            {
                log.Warn("Device ID is Guid.Empty");
                return false;
            }

            Kiosk kiosk = m_kioskManager.Retrieve(deviceId);
            IConfiguration kConfig = m_kioskManager.RetrieveKioskConfiguration(kiosk);
            string ipAddressString = kConfig.GetString(KioskConfigurationSwitches.IPAddress, string.Empty);

            if (string.IsNullOrEmpty(ipAddressString))
            {
                log.Warn("IP Address of device is not set");
                return false;
            }

            FaceIDDevice device = new FaceIDDevice(kiosk.Id, System.Net.IPAddress.Parse(ipAddressString));

            string cmd = CommandBuilder.EmployeeByIdCommand(faceId);
            string response = device.SendCommand(cmd, false);
            User user = ResponseParser.ParseEmployeeByIdResponse(response);

            if (user == null)
            {
                log.Debug("User not found in device");
                return false;
            }

            log.Debug("User found in device");

            // The record parsed from the device is linked to the given employee before saving. It
            // takes the employee's GroupId and stores the device's Authority enum as its int
            // value.
            user.FaceIdEmployee.Employee = employee;

            // Set the group ID to ensure existing employees are updated at the correct kiosks.
            user.FaceIdEmployee.GroupId = employee.GroupId;
            user.FaceIdEmployee.Authority = (int)user.Authority;

            m_faceIdManager.Save(user.FaceIdEmployee);

            return true;
        }

        public void PollKiosks(Guid siteId, BackgroundWorker worker)
        {
            log.DebugFormat("Poll kiosks.");

            // Kiosks with DeviceType.Id 5 are the ones treated as FaceID devices throughout this
            // class.
            m_faceIdList = from o in m_kioskManager.RetrieveList(siteId)
                           where o.DeviceType.Id == 5
                           select o;

            if (m_faceIdList == null || m_faceIdList.Count() == 0)
                return;

            // The caller's worker must have WorkerReportsProgress set to true, because
            // worker_DoWork calls ReportProgress. A handler is added on every call, so each call
            // made on the same worker object subscribes one more handler.
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.RunWorkerAsync();
        }

        public void ClearRecords(Guid siteId)
        {
            log.Debug("Clearing faceID records");

            m_faceIdList = from o in m_kioskManager.RetrieveList(siteId)
                           where o.DeviceType.Id == 5
                           select o;

            if (m_faceIdList == null || m_faceIdList.Count() == 0)
                return;

            // This uses its own worker without progress reporting, so the caller gets no notice of
            // completion or failure.
            BackgroundWorker bgWorker = new BackgroundWorker();
            bgWorker.WorkerReportsProgress = false;
            bgWorker.DoWork += new DoWorkEventHandler(bgWorker_DoWork);

            bgWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Kiosks without a configured IP address are skipped. The loop stops at the first device
        /// that reports a failed clear, so later devices keep their records.
        /// </summary>
        void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            foreach (Kiosk kiosk in m_faceIdList)
            {
                FaceIDDevice device = FaceIdDeviceFromKioskDetails(kiosk);
                if (device == null) continue;

                string cmd = CommandBuilder.ClearDeviceRecordsCommand;
                string response = device.SendCommand(cmd, false);

                if (!ResponseParser.ParseClearDeviceRecordsResponse(response))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Pick up all the records from the devices and store them in the database.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Progress advances by kiosk even when a kiosk has no IP address and is not polled.
            // For 3 kiosks the reports are 33, 66 and 100.
            int counter = 0;
            int kioskCount = m_faceIdList.Count();
            BackgroundWorker worker = sender as BackgroundWorker;

            foreach (Kiosk kiosk in m_faceIdList)
            {
                FaceIDDevice device = FaceIdDeviceFromKioskDetails(kiosk);
                if (device != null)
                    PollFaceIDDevice(kiosk, device, worker, counter);

                counter++;
                worker.ReportProgress(counter * 100 / kioskCount);
            }
        }

        /// <summary>
        /// Sends the given employee details to the kiosk which services the
        /// employees default area.
        /// </summary>
        /// <param name="employee">Required, employee to send details of</param>
        /// <returns>True if the employee can be inserted or updated</returns>
        public bool SendEmployeeDetailsToKiosk(Employee employee)
        {
            // A null or unsaved employee counts as nothing to send and returns true, as does a
            // group with no FaceID kiosks.
            if (employee == null || employee.Id == Guid.Empty)
            {
                log.Warn("No employee details to send to kiosk.");
                return true;
            }

            log.DebugFormat("Setting employee details in the FaceID devices for {0}.", employee.FirstName);

            IEnumerable<Kiosk> kiosks = (from o in m_kioskManager.RetrieveListByGroup(employee.GroupId)
                                         where o.DeviceType.Id == 5
                                         select o);

            if (kiosks == null || !kiosks.Any())
                return true;

            // Get employees face ID object or create a face id if none exists
            AlvotoFaceIdEmployee faceId = m_faceIdManager.Retrieve(employee.Id);
            // A face ID record is created and saved before any kiosk is contacted. It gets default
            // face data and the next face ID from the manager, so a later send failure still
            // leaves the record stored.
            if (faceId == null)
            {
                faceId = new AlvotoFaceIdEmployee();
                faceId.Employee = employee;
                faceId.GroupId = faceId.Employee.GroupId;
                faceId.FaceData = AlvotoFaceIdEmployee.DefaultFaceData();
                faceId.FaceId = m_faceIdManager.NextFaceId();
                m_faceIdManager.Save(faceId);
            }

            // Create the user object that is sent to the devices.
            User user = new User();
            user.FaceIdEmployee = faceId;
            user.Name = user.FaceIdEmployee.Employee.FirstName;
            user.CheckType = CheckMethod.Face;
            user.OpenDoorType = CheckMethod.Face;

            // The user is sent with face checking for both clock and door, full time-attendance
            // and access-control authority, and the first of the employee's cards, if there is
            // one.
            user.Authority = Authority.TimeAttendanceAndAccessControl;

            string card = employee.Cards.FirstOrDefault();
            if (!string.IsNullOrEmpty(card))
                user.CardNumber = card;

            // The result is that of the last kiosk contacted. Sending stops at the first
            // rejection, and if no kiosk has an IP address the method returns true.
            bool sendSuccessful = true;

            foreach (Kiosk kiosk in kiosks)
            {
                FaceIDDevice device = FaceIdDeviceFromKioskDetails(kiosk);
                if (device == null) continue;

                string cmd = CommandBuilder.SendEmployeeDetailsCommand(user);
                string response = device.SendCommand(cmd, false);
                sendSuccessful = ResponseParser.ParseSendEmployeeDetailsResponse(response);

                if (!sendSuccessful)
                {
                    log.WarnFormat("Error sending details to kiosk for employee {0} : {1} -- {2}", employee.Id, employee.ToString(), ResponseParser.FailureReason(response));
                    log.WarnFormat("Command sent :=> {0}", cmd);

                    break;
                }
            }

            return sendSuccessful;
        }

        public bool SetEmployeeNamesInKiosks(IEnumerable<Employee> employees)
        {
            if (employees == null || employees.Count() == 0)
                return true;

            log.DebugFormat("Sending {0} employee details to the FaceID kiosks.", employees.Count());

            // Kiosks are chosen by the first employee's DefaultArea.GroupId, so the list is
            // expected to come from one group. Face IDs created below use each employee's own
            // GroupId.
            Guid groupId = employees.FirstOrDefault().DefaultArea.GroupId;

            IEnumerable<Kiosk> kiosks = (from o in m_kioskManager.RetrieveListByGroup(groupId)
                                         where o.DeviceType.Id == 5
                                         select o);

            if (kiosks == null || kiosks.Count() == 0)
                return true;

            Dictionary<int, string> names = new Dictionary<int, string>();

            List<AlvotoFaceIdEmployee> faceIds = m_faceIdManager.RetrieveList(groupId).ToList();

            // First pass: every employee without a face ID record in the group gets a new saved
            // record, which is also added to the in-memory list.
            foreach (Employee employee in employees)
            {
                if (faceIds.FirstOrDefault(o => o.Employee.Id == employee.Id) == null)
                {
                    AlvotoFaceIdEmployee faceId = new AlvotoFaceIdEmployee();
                    faceId.Employee = employee;
                    faceId.FaceData = AlvotoFaceIdEmployee.DefaultFaceData();
                    faceId.GroupId = employee.GroupId;
                    faceId.FaceId = m_faceIdManager.NextFaceId();

                    m_faceIdManager.Save(faceId);

                    faceIds.Add(faceId);
                }
            }

            // Second pass: stored face IDs whose employee is not in the given list are deleted,
            // and the others are mapped as FaceId to GivenName. Two records sharing a FaceId make
            // Dictionary.Add throw ArgumentException.
            foreach (AlvotoFaceIdEmployee faceId in faceIds)
            {
                if (employees.FirstOrDefault(o => o.Id == faceId.Employee.Id) == null)
                    m_faceIdManager.Delete(faceId);
                else
                    names.Add(faceId.FaceId, faceId.Employee.GivenName);
            }

            if (names.Count == 0)
                return true;

            bool success = true;

            // Every kiosk receives the same full name map. The loop stops at the first kiosk that
            // rejects it.
            foreach (Kiosk kiosk in kiosks)
            {
                FaceIDDevice device = FaceIdDeviceFromKioskDetails(kiosk);
                if (device == null) continue;

                string cmd = CommandBuilder.SetEmployeeNamesCommand(names);
                string response = device.SendCommand(cmd, false);
                success = ResponseParser.ParseSetEmployeeNamesResponse(response);
                if (!success)
                {
                    break;
                }
            }

            return success;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Returns null for a kiosk whose DeviceType.Id is not 5 or whose configuration has no IP
        /// address key, so callers skip it. A key holding text that is not a valid address throws
        /// from IPAddress.Parse.
        /// </summary>
        private FaceIDDevice FaceIdDeviceFromKioskDetails(Kiosk kiosk)
        {
            if (kiosk.DeviceType.Id == 5)
            {
                IConfiguration config = m_kioskManager.RetrieveKioskConfiguration(kiosk);
                if (config.ContainsKey(KioskConfigurationSwitches.IPAddress))
                {
                    string ipAddressString = config.GetString(KioskConfigurationSwitches.IPAddress);
                    return new FaceIDDevice(kiosk.Id, System.Net.IPAddress.Parse(ipAddressString));
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a roster detail dated by the record's calendar day for the record's employee. The
        /// kiosk must serve that employee's default area, because detail.Area is read for the
        /// roster lookup. Returns null when no roster exists for the area in the week computed by
        /// DateExtensions.Weekending from shiftDate and startDayOfWeek.
        /// </summary>
        private RosterDetail KioskNewRecord(DeviceRecord record, Kiosk kiosk, DateTime shiftDate, DayOfWeek startDayOfWeek)
        {
            RosterDetail detail = new RosterDetail();
            detail.RosterDetailDate = record.RecordTime.Date;

            detail.Employee = m_employeeManager.Retrieve(record.User.FaceIdEmployee.Employee.Id);
            foreach (Area area in kiosk.KioskAreas)
            {
                if (area.Id == detail.Employee.DefaultArea.Id)
                {
                    detail.Area = area;
                    break;
                }
            }

            Roster roster = m_rosterManager.Retrieve(detail.Area.Id, DateExtensions.Weekending(shiftDate, startDayOfWeek));
            if (roster == null)
            {
                log.WarnFormat("No roster for the week, cannot create roster detail records for the T/A roster record at {0}", record.RecordTime.ToString("dd/MM/yyyy hh:mm:ss"));
                return null;
            }
            detail.RosterId = roster.Id;

            return detail;
        }

        /// <summary>
        /// Poll an FaceID device
        /// </summary>
        private void PollFaceIDDevice(Kiosk kiosk, FaceIDDevice device, BackgroundWorker worker, int currentKioskNumber)
        {
            log.DebugFormat("Polling FaceID device at IPAddress {0}", device.IPAddress.ToString());

            // The range starts at midnight of the last poll day and ends at midnight tomorrow, so
            // the whole last poll day is requested again along with everything up to now.
            DateTime startdate = kiosk.LastPoll.Date;
            DateTime enddate = DateTime.Today.AddDays(1);

            string cmd = CommandBuilder.DeviceRecordByDateRangeCommand(startdate, enddate);
            string response = device.SendCommand(cmd, false);
            var recordList = ResponseParser.ParseDeviceRecordByDateRangeResponse(response);

            // Each kiosk owns an equal share of 100 percent. totalLength spreads that share over
            // this kiosk's records, because records * 100 / (records * count) equals 100 / count.
            int count = m_faceIdList.Count();          // to get total number of kiosks
            int totalLength = recordList.Count * count;
            int progressCounter = 0;

            foreach (DeviceRecord record in recordList)
            {
                log.DebugFormat("Record found at {0} with work code {1} for {2}.", record.RecordTime.ToString("dd/MM/yyyy hh:mm:ss"), record.WorkCode, record.User.Name);

                // Records whose face ID has no stored employee are skipped, and they do not
                // advance progress.
                AlvotoFaceIdEmployee user = m_faceIdManager.Retrieve(record.User.FaceIdEmployee.FaceId);
                if (user == null)
                {
                    continue;
                }

                TimeAttendanceLog taLog = new TimeAttendanceLog();

                taLog.ActivityDateTime = record.RecordTime;
                switch (record.WorkCode)
                {
                    case 1:
                        taLog.ActivityType = TimeAttendanceType.ClockOn;
                        break;
                    case 2:
                        taLog.ActivityType = TimeAttendanceType.ClockOff;
                        break;
                    case 3:
                        taLog.ActivityType = TimeAttendanceType.BreakBegin;
                        break;
                    case 4:
                        taLog.ActivityType = TimeAttendanceType.BreakEnd;
                        break;
                    default:
                        // This continue applies to the foreach, not the switch, so any code other
                        // than 1 to 4 (for example 5, Exit) produces no log and no progress step.
                        continue;
                }

                taLog.TerminalName = kiosk.Name;
                // The face ID, not an employee payroll number, is written as the payroll number.
                taLog.PayrollNumber = record.User.FaceIdEmployee.FaceId.ToString();
                taLog.ApplicationCode = "FACEID";

                m_taRosterManager.Create(taLog);

                progressCounter++;

                // Example: with 4 kiosks, kiosk index 1 and 10 records, totalLength is 40. After
                // the fifth record, progress is 100/4 = 25 plus 500/40 = 12, giving 37. The cap
                // holds it at (1+1)*100/4 = 50, the end of this kiosk's share.
                int progress = currentKioskNumber * 100 / count + progressCounter * 100 / totalLength;
                if (progress > (currentKioskNumber + 1) * 100 / count) progress = (currentKioskNumber + 1) * 100 / count;

                worker.ReportProgress(progress);
            }

            // LastPoll is set to now after every completed pass, even when all records were
            // skipped. An empty record list never enters the loop, so totalLength = 0 is never
            // used as a divisor.
            kiosk.LastPoll = DateTime.Now;
            m_kioskManager.Update(kiosk.Id, kiosk);

            worker.ReportProgress((currentKioskNumber + 1) * 100 / count);
        }
        #endregion
    }
}
