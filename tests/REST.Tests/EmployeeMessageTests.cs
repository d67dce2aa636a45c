using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.REST;
using Xunit;

namespace REST.Tests
{
    [Collection("WorkforceApi")]
    public class EmployeeMessageTests
    {
        [Fact]
        public void MessageIsReadAndMarked()
        {
            var manager = new EmployeeMessageRESTManager();

            EmployeeMessage message = manager.RetrieveUnreadMessageList(SampleData.Alice, SampleData.Group).Single();
            Assert.Equal("Roster change", message.Subject);
            Assert.Equal("manager", message.Sender.UserName);

            EmployeeMessageRecipient recipient = manager.RetrieveRecipientRecord(message.Id, SampleData.Alice);
            Assert.Equal(EmployeeMessageReadStatus.Unread, recipient.Status);
            recipient.Status = EmployeeMessageReadStatus.Read;
            recipient.LastActionDate = DateTime.Now;
            manager.SaveRecipient(message, recipient);

            Assert.False(manager.EmployeeHasUnreadMessages(SampleData.Alice, SampleData.Group));
            Assert.Single(manager.RetrieveMessageList(SampleData.Alice, SampleData.Group));
            Assert.Equal(EmployeeMessageReadStatus.Read, manager.RetrieveRecipientRecord(message.Id, SampleData.Alice).Status);
            // Bob's copy of the message is still unread.
            Assert.True(manager.EmployeeHasUnreadMessages(SampleData.Bob, SampleData.Group));
        }
    }
}
