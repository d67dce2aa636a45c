using System;
using System.Collections.Generic;
using Workforce.Alvoto.Core;
using Workforce.Alvoto.FaceID;
using Xunit;

namespace Workforce.Alvoto.Tests
{
    public class ResponseParserTests
    {
        [Fact]
        public void ParseAllDeviceRecordsResponse_ReadsEveryRecordOfTheReply()
        {
            string reply = "GetRecord(result=\"success\" time=\"2024-05-06 08:59:00\" id=\"3\" name=\"bob\" workcode=\"1\" status=\"0\""
                + " time=\"2024-05-06 12:30:15\" id=\"12\" name=\"amy (late)\" workcode=\"3\" status=\"2\""
                + " time=\"2024-05-06 17:02:00\" id=\"3\" name=\"bob\" workcode=\"\" status=\"\")";

            List<DeviceRecord> records = ResponseParser.ParseAllDeviceRecordsResponse(reply);

            Assert.Equal(3, records.Count);
            Assert.Equal(new DateTime(2024, 5, 6, 8, 59, 0), records[0].RecordTime);
            Assert.Equal(3, records[0].User.FaceIdEmployee.FaceId);
            Assert.Equal("bob", records[0].User.Name);
            Assert.Equal(1, records[0].WorkCode);
            Assert.Equal(new DateTime(2024, 5, 6, 12, 30, 15), records[1].RecordTime);
            Assert.Equal(12, records[1].User.FaceIdEmployee.FaceId);
            Assert.Equal("amy (late)", records[1].User.Name);
            Assert.Equal(3, records[1].WorkCode);
            Assert.Equal(2, records[1].WorkStatus);
            Assert.Equal(0, records[2].WorkCode);
        }

        [Fact]
        public void ParseAllDeviceRecordsResponse_OnAFailureReply_ThrowsWithTheDevicesReason()
        {
            string reply = "GetRecord(result=\"fail\" reason=\"record memory error\")";

            DeviceException e = Assert.Throws<DeviceException>(() => ResponseParser.ParseAllDeviceRecordsResponse(reply));

            Assert.Contains("Device said: \"record memory error\"", e.Message);
            Assert.False(ResponseParser.ParseClearDeviceRecordsResponse(reply));
            Assert.Equal("record memory error", ResponseParser.FailureReason(reply));
        }
    }
}
