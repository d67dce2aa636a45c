using System;
using System.Drawing;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Xunit;

namespace Database.Tests
{
    /// <summary>
    /// Grace periods, break-time setups, time and attendance adjustments, fingerprints, UareU readers
    /// and images, each through its data manager's own SQL on the SQL Server stand-in.
    /// </summary>
    [Collection("Database")]
    public class TimeAndAttendanceSetupTests
    {
        [Fact]
        public void GracePeriodIsCreatedReadUpdatedAndDeleted()
        {
            var manager = new GracePeriodDbManager();
            Guid areaId = Guid.NewGuid();
            var gracePeriod = new GracePeriod
            {
                ReferenceCode = GracePeriodReferenceCode.Area, ReferenceId = areaId,
                ClockOn = 5, ClockOff = 10, TotalLength = 15, StartIncrement = 15, EndIncrement = 5, BreakLengthIncrement = 1
            };

            manager.LinkGracePeriod(gracePeriod);
            Assert.NotEqual(Guid.Empty, gracePeriod.Id);

            GracePeriod read = manager.RetrieveByReference(areaId);
            Assert.Equal(gracePeriod.Id, read.Id);
            Assert.Equal(GracePeriodReferenceCode.Area, read.ReferenceCode);
            Assert.Equal(new[] { 5, 10, 15, 15, 5, 1 },
                new[] { read.ClockOn, read.ClockOff, read.TotalLength, read.StartIncrement, read.EndIncrement, read.BreakLengthIncrement });

            read.ClockOn = 7;
            manager.LinkGracePeriod(read);
            Assert.Equal(7, manager.Retrieve(gracePeriod.Id).ClockOn);
            Assert.Contains(manager.RetrieveList(), o => o.Id == gracePeriod.Id);

            manager.Delete(areaId, GracePeriodReferenceCode.Kiosk);
            Assert.NotNull(manager.Retrieve(gracePeriod.Id));
            manager.Delete(areaId, GracePeriodReferenceCode.Area);
            Assert.Null(manager.Retrieve(gracePeriod.Id));
        }

        [Fact]
        public void BreakTimeSetupIsSavedWithItsBreaksAndFoundForAnEmployee()
        {
            var manager = new BreakTimeSetupDbManager();
            var setup = new BreakTimeSetup { Description = "Two breaks " + Guid.NewGuid().ToString("N").Substring(0, 8) };
            BreakTimeSetupDetail meal = setup.GetBreakSetup(1);
            meal.IsEnabled = true;
            meal.MinutesWorked = 300;
            meal.Entitlement = 30;
            BreakTimeSetupDetail rest = setup.GetBreakSetup(2);
            rest.IsEnabled = true;
            rest.MinutesWorked = 600;
            rest.Entitlement = 10;
            rest.IsPaid = true;
            rest.DefaultMintuesAfterRestart = 120;
            setup.GetBreakSetup(3).MinutesWorked = 900;

            manager.Persist(setup);

            BreakTimeSetup read = manager.Retrieve(setup.Id);
            Assert.Equal(setup.Description, read.Description);
            Assert.Equal(new[] { 1, 2 }, read.Details.Select(o => o.BreakNumber).ToArray());
            BreakTimeSetupDetail readRest = read.GetBreakSetup(2);
            Assert.True(readRest.IsEnabled && readRest.IsPaid && !readRest.IsFromStartOfDay);
            Assert.Equal(new[] { 600, 10, 120 }, new[] { readRest.MinutesWorked, readRest.Entitlement, readRest.DefaultMintuesAfterRestart });

            read.Description += " (changed)";
            read.GetBreakSetup(2).IsEnabled = false;
            manager.Persist(read);
            read = manager.RetrieveList().Single(o => o.Id == setup.Id);
            Assert.EndsWith("(changed)", read.Description);
            Assert.Equal(300, read.Details.Single().MinutesWorked);

            Guid employeeId = Guid.NewGuid();
            Guid employeeTypeId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO EmployeeType (Id, BreakTimeSetupId) VALUES (@p0, @p1)", employeeTypeId, setup.Id);
            DatabaseFixture.Execute("INSERT INTO EmployeeEmployeeType (EmployeeId, EmployeeTypeId, WageRateDetailId, IsFirst) VALUES (@p0, @p1, @p2, 1)",
                employeeId, employeeTypeId, Guid.NewGuid());
            Assert.Equal(1, manager.EmployeeTypeCount(setup.Id));
            BreakTimeSetup employeeSetup = manager.RetrieveBreakTimeSetup(employeeId);
            Assert.Equal(read.Description, employeeSetup.Description);
            Assert.Single(employeeSetup.Details);

            manager.Remove(setup.Id);
            Assert.Null(manager.Retrieve(setup.Id));
        }

        [Fact]
        public void AdjustmentReasonsAreKeptAndAdjustmentsAudited()
        {
            var manager = new TimeAttendanceAdjustmentDbManager();
            string description = "Forgot to clock " + Guid.NewGuid().ToString("N").Substring(0, 8);
            Guid reasonId = manager.Create(description);
            Assert.Contains(manager.RetrieveReasons(), o => o.Id == reasonId && o.Description == description && o.IsStatic);

            manager.Update(reasonId, description + " on");
            Assert.Equal(description + " on", manager.RetrieveReason(reasonId));

            var shift = new DateTime(2024, 5, 6, 9, 0, 0);
            var adjustment = new TimeAttendanceAdjustment
            {
                UserId = Guid.NewGuid(), Source = TimeAttendanceAdjustmentSource.TimeAttendanceRosterEditor,
                AuditDateTime = new DateTime(2024, 5, 7, 10, 15, 0), AreaId = Guid.NewGuid(), EmployeeId = Guid.NewGuid(),
                RosterDetailId = Guid.NewGuid(), AdjustmentType = TimeAttendanceAdjustmentType.ChangedActuals
            };
            adjustment.AdjustmentReason.Id = reasonId;
            adjustment.Initial.Clock = new RosterTimeSpan(shift.AddMinutes(7), shift.AddHours(8));
            adjustment.Adjusted.Clock = new RosterTimeSpan(shift, shift.AddHours(8));
            adjustment.Adjusted.Break1 = new RosterTimeSpan(shift.AddHours(4), shift.AddHours(4.5));
            manager.WriteAdjustment(adjustment);

            TimeAttendanceAdjustment read = manager.RetrieveAdjustment(adjustment.Id);
            Assert.Equal(reasonId, read.AdjustmentReason.Id);
            Assert.Equal(TimeAttendanceAdjustmentSource.TimeAttendanceRosterEditor, read.Source);
            Assert.Equal(shift.AddMinutes(7), read.Initial.Clock.Start);
            Assert.Equal(shift, read.Adjusted.Clock.Start);
            Assert.Equal(shift.AddHours(4.5), read.Adjusted.Break1.End);
            Assert.Equal(DateTime.MinValue, read.Initial.Break1.Start);
            Assert.Equal(adjustment.RosterDetailId, read.RosterDetailId);
            Assert.Contains(manager.RetrieveAdjustments(), o => o.Id == adjustment.Id);

            manager.Delete(reasonId);
            Assert.Equal(string.Empty, manager.RetrieveReason(reasonId));
        }

        [Fact]
        public void FingerprintsAreEnrolledPerFingerAndRemoved()
        {
            var manager = new FingerprintDbManager();
            Guid employeeId = Guid.NewGuid();
            manager.Create(employeeId, new Fingerprint { FingerId = 3, FingerMask = 8, Features = new byte[] { 3, 1, 4, 1, 5 } });
            manager.Create(employeeId, new Fingerprint { FingerId = 1, FingerMask = 2, Features = new byte[] { 2, 7 } });

            var fingers = manager.RetrieveFingerprints(employeeId);
            Assert.Equal(new[] { 1, 3 }, fingers.Select(o => o.FingerId).ToArray());
            Assert.Equal(new byte[] { 3, 1, 4, 1, 5 }, manager.Retrieve(fingers[1].Id).Features);
            Assert.Equal(8, manager.Retrieve(employeeId, 3).FingerMask);
            Assert.Equal(10, manager.RetrieveEnrolledFingerMask(employeeId));

            manager.Delete(employeeId, 1);
            Assert.Null(manager.Retrieve(employeeId, 1));
            Assert.Single(manager.RetrieveFingerprints(employeeId));
            manager.Delete(employeeId);
            Assert.Empty(manager.RetrieveFingerprints(employeeId));
            Assert.Null(manager.Retrieve(fingers[1].Id));
        }

        [Fact]
        public void UareUReaderIsKeptPerKiosk()
        {
            var manager = new UareuDbManager();
            Guid kioskId = Guid.NewGuid();
            var device = new UareU { Far = 100, Threshold = 40, ImageDpi = 500, MinutiaCount = 12, KioskId = kioskId };
            manager.Create(device);
            UareU read = manager.Retrieve(device.Id);
            Assert.Equal(new[] { 100, 40, 500, 12 }, new[] { read.Far, read.Threshold, read.ImageDpi, read.MinutiaCount });

            device.Threshold = 55;
            manager.Update(device.Id, device);
            Assert.Equal(55, manager.RetrieveKioskUareU(kioskId).Threshold);

            manager.DeleteKioskUareU(kioskId);
            Assert.Null(manager.Retrieve(device.Id));
        }

        [Fact]
        public void ImageIsStoredReadReplacedAndDeleted()
        {
            var manager = new ImagesDbManager(RENDALOR.Database.Core.BaseDBManager.GlobalConnectionString, false);
            Guid id;
            using (var picture = new Bitmap(4, 3))
            {
                picture.SetPixel(1, 1, Color.Red);
                id = manager.Insert(picture);
            }

            DBImage read = manager.Read(id);
            Assert.Equal(new Size(4, 3), read.ImageData.Size);
            Assert.Equal(Color.Red.ToArgb(), ((Bitmap)read.ImageData).GetPixel(1, 1).ToArgb());

            using (var picture = new Bitmap(2, 5))
            {
                manager.Update(new DBImage(id, picture));
            }

            Assert.Equal(new Size(2, 5), manager.Read(id).ImageData.Size);
            Assert.Contains(manager.RetrieveList(), o => o.Id == id);

            manager.Delete(id);
            Assert.Null(manager.Read(id));
        }
    }
}
