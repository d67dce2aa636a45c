using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using RENDALOR.Configuration;
using Workforce.Alvoto.FaceID;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;
using Workforce.Tests;

namespace Workforce.Alvoto.Tests
{
    /// <summary>
    /// DeviceImporter's jobs against the FaceID time clock stand-in (stubs/FaceIdDevice), whose state
    /// file each test gets fresh through HWDEV_STATE_FILE.
    /// </summary>
    public class DeviceImporterTests : IDisposable
    {
        private const string IpAddress = "10.1.2.3";

        private readonly string m_stateFile;
        private readonly Kiosk m_kiosk;
        private readonly Employee m_employee;
        private readonly AlvotoFaceIdEmployee m_faceId;
        private readonly List<AlvotoFaceIdEmployee> m_savedFaceIds = new List<AlvotoFaceIdEmployee>();
        private readonly List<TimeAttendanceLog> m_logs = new List<TimeAttendanceLog>();
        private readonly List<Kiosk> m_updatedKiosks = new List<Kiosk>();
        private readonly DeviceImporter m_importer;

        public DeviceImporterTests()
        {
            m_stateFile = Path.Combine(Path.GetTempPath(), "hwdev-" + Guid.NewGuid().ToString("N") + ".txt");
            Environment.SetEnvironmentVariable("HWDEV_STATE_FILE", m_stateFile);

            m_kiosk = new Kiosk { Id = Guid.NewGuid(), Name = "Front door", Description = "FaceID at the front door" };
            m_kiosk.DeviceType.Id = 5;
            m_kiosk.LastPoll = DateTime.Today.AddDays(-1).AddHours(12);

            m_employee = new Employee { Id = Guid.NewGuid(), GroupId = Guid.NewGuid(), FirstName = "Mia", GivenName = "Amelia" };
            m_faceId = new AlvotoFaceIdEmployee { FaceId = 7, Employee = m_employee, GroupId = m_employee.GroupId, FaceData = AlvotoFaceIdEmployee.DefaultFaceData() };

            BaseConfiguration kioskConfig = new BaseConfiguration();
            kioskConfig.SetProperty(KioskConfigurationSwitches.IPAddress, IpAddress);

            IKioskManager kiosks = new Fake<IKioskManager>()
                .On("Retrieve", a => m_kiosk)
                .On("RetrieveList", a => new Collection<Kiosk> { m_kiosk })
                .On("RetrieveListByGroup", a => new Collection<Kiosk> { m_kiosk })
                .On("RetrieveKioskConfiguration", a => kioskConfig)
                .On("Update", a => { m_updatedKiosks.Add((Kiosk)a[1]); return null; }).Object;
            IAlvotoFaceIdManager faceIds = new Fake<IAlvotoFaceIdManager>()
                .On("Retrieve", a => (a[0] is int && (int)a[0] == m_faceId.FaceId) || (a[0] is Guid && (Guid)a[0] == m_employee.Id) ? m_faceId : null)
                .On("Save", a => { m_savedFaceIds.Add((AlvotoFaceIdEmployee)a[0]); return null; }).Object;
            ITimeAttendanceRosterManager taRosters = new Fake<ITimeAttendanceRosterManager>()
                .On("Create", a => { m_logs.Add((TimeAttendanceLog)a[0]); return null; }).Object;

            m_importer = new DeviceImporter(kiosks, new Fake<IEmployeeManager>().Object, new Fake<ISecurityUserManager>().Object,
                new Fake<IRosterManager>().Object, taRosters, faceIds);
        }

        public void Dispose()
        {
            File.Delete(m_stateFile);
        }

        private FaceIDDevice Device()
        {
            return new FaceIDDevice(m_kiosk.Id, System.Net.IPAddress.Parse(IpAddress));
        }

        private List<DeviceRecord> DeviceRecords()
        {
            return ResponseParser.ParseAllDeviceRecordsResponse(Device().SendCommand(CommandBuilder.AllDeviceRecordsCommand, false));
        }

        private void PutClockRecords(params string[] records)
        {
            File.AppendAllLines(m_stateFile, records.Select(r => "record " + r));
        }

        private static string At(DateTime time)
        {
            return time.ToString(FaceIDDevice.DateTimeFormat);
        }

        [Fact]
        public void SetIPAddress_WritesTheWorkCodesToTheKiosk()
        {
            File.WriteAllText(m_stateFile, "workcode id=\"9\" name=\"Old code\"\n");
            Kiosk kiosk = m_kiosk;

            m_importer.SetIPAddress(ref kiosk, IpAddress);

            Dictionary<int, string> codes = ResponseParser.ParseWorkCodeListResponse(Device().SendCommand(CommandBuilder.WorkCodeListCommand, false));
            Assert.Equal(new[] { "1:Clock On", "2:Clock Off", "3:Start Break", "4:End Break", "5:Exit" },
                codes.OrderBy(c => c.Key).Select(c => c.Key + ":" + c.Value));
        }

        [Fact]
        public void SendEmployeeDetailsToKiosk_ThenPollEmployeeDetailsFromDevice_ReadsTheEmployeeBack()
        {
            m_faceId.FaceData[0] = "QUJDREVGRw==";

            Assert.True(m_importer.SendEmployeeDetailsToKiosk(m_employee));
            Assert.True(m_importer.PollEmployeeDetailsFromDevice(m_faceId.FaceId, m_employee, m_kiosk.Id));

            AlvotoFaceIdEmployee saved = Assert.Single(m_savedFaceIds);
            Assert.Equal(7, saved.FaceId);
            Assert.Same(m_employee, saved.Employee);
            Assert.Equal(m_employee.GroupId, saved.GroupId);
            Assert.Equal((int)Authority.TimeAttendanceAndAccessControl, saved.Authority);
            Assert.Equal("QUJDREVGRw==", saved.FaceData[0]);
            Assert.Equal("mia", ResponseParser.ParseEmployeeByIdResponse(Device().SendCommand(CommandBuilder.EmployeeByIdCommand(7), false)).Name);
        }

        [Fact]
        public void PollKiosks_TurnsClockRecordsIntoTimeAttendanceLogs_AndMovesTheLastPollOn()
        {
            DateTime day = DateTime.Today.AddDays(-1);
            PutClockRecords(
                "time=\"" + At(day.AddDays(-2).AddHours(9)) + "\" id=\"7\" workcode=\"1\" status=\"0\"",
                "time=\"" + At(day.AddHours(9)) + "\" id=\"7\" workcode=\"1\" status=\"0\"",
                "time=\"" + At(day.AddHours(12)) + "\" id=\"7\" workcode=\"3\" status=\"0\"",
                "time=\"" + At(day.AddHours(12.5)) + "\" id=\"7\" workcode=\"4\" status=\"0\"",
                "time=\"" + At(day.AddHours(17)) + "\" id=\"7\" workcode=\"2\" status=\"0\"",
                "time=\"" + At(day.AddHours(17.1)) + "\" id=\"7\" workcode=\"5\" status=\"0\"",
                "time=\"" + At(day.AddHours(18)) + "\" id=\"99\" workcode=\"1\" status=\"0\"");
            DateTime before = DateTime.Now;

            // The worker reports to the thread pool, not to xunit's context, which this thread blocks below.
            SynchronizationContext.SetSynchronizationContext(null);
            BackgroundWorker worker = new BackgroundWorker { WorkerReportsProgress = true };
            ManualResetEvent done = new ManualResetEvent(false);
            Exception error = null;
            worker.RunWorkerCompleted += (s, e) => { error = e.Error; done.Set(); };
            m_importer.PollKiosks(Guid.NewGuid(), worker);

            Assert.True(done.WaitOne(TimeSpan.FromSeconds(30)));
            Assert.Null(error);
            Assert.Equal(new List<TimeAttendanceType> { TimeAttendanceType.ClockOn, TimeAttendanceType.BreakBegin, TimeAttendanceType.BreakEnd, TimeAttendanceType.ClockOff },
                m_logs.Select(l => l.ActivityType).ToList());
            Assert.Equal(new[] { day.AddHours(9), day.AddHours(12), day.AddHours(12.5), day.AddHours(17) }, m_logs.Select(l => l.ActivityDateTime));
            Assert.All(m_logs, l => Assert.Equal("7", l.PayrollNumber));
            Assert.All(m_logs, l => Assert.Equal("Front door", l.TerminalName));
            Assert.All(m_logs, l => Assert.Equal("FACEID", l.ApplicationCode));
            Assert.Same(m_kiosk, Assert.Single(m_updatedKiosks));
            Assert.True(m_kiosk.LastPoll >= before);
        }

        [Fact]
        public void ClearRecords_EmptiesTheKiosksRecords()
        {
            PutClockRecords(
                "time=\"" + At(DateTime.Today.AddHours(8)) + "\" id=\"7\" workcode=\"1\" status=\"0\"",
                "time=\"" + At(DateTime.Today.AddHours(16)) + "\" id=\"7\" workcode=\"2\" status=\"0\"");
            Assert.Equal(2, DeviceRecords().Count);

            m_importer.ClearRecords(Guid.NewGuid());

            // ClearRecords runs on its own background worker; wait for the device to be empty.
            DateTime until = DateTime.Now.AddSeconds(30);
            while (DeviceRecords().Count > 0 && DateTime.Now < until)
                Thread.Sleep(100);
            Assert.Empty(DeviceRecords());
        }
    }
}
