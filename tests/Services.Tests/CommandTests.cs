using System;
using Workforce.LorlaTor.Services.Commands;
using Workforce.LorlaTor.Services.Interfaces;
using Xunit;
using Workforce.Tests;

namespace Services.Tests
{
    /// <summary>
    /// The two commands executed against the managers they are given.
    /// </summary>
    public class CommandTests
    {
        private sealed class ServerClock : IServerTimeRequest
        {
            public DateTime CurrentTime { get; set; }
        }

        [Fact]
        public void ServerTimeIsRetrieved()
        {
            var now = new DateTime(2025, 6, 11, 8, 59, 30);
            var command = new RetrieveServerTimeCommand(new ServerClock { CurrentTime = now });

            IStatus status = command.Execute();

            Assert.True(status.IsOk());
            Assert.Equal(now, command.Result.ReturnValue);
        }

        [Fact]
        public void TimeAttendanceRosterDetailIsDeleted()
        {
            Guid deleted = Guid.Empty, id = Guid.NewGuid();
            var manager = new Fake<ITimeAttendanceRosterManager>().On("Delete", a => { deleted = (Guid)a[0]; return null; });
            var command = new DeleteTimeAttendanceRosterDetail(manager.Object) { Id = id };

            IStatus status = command.Execute();

            Assert.Equal(Severity.Ok, status.Severity);
            Assert.Equal(id, deleted);
        }
    }
}
