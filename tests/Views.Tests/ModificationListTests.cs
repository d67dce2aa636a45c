using System;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Extensions;
using Workforce.Views.Core;
using Xunit;

namespace Views.Tests
{
    public class ModificationListTests
    {
        private static ItemCode Saved(string code)
        {
            return new ItemCode(Guid.NewGuid().ToComb(), code);
        }

        [Fact]
        public void InsertedRecordIsPendingUntilItIsRemovedAgain()
        {
            var list = new ModificationList<ItemCode>();
            var record = Saved("NEW");

            Assert.True(list.Insert(record));
            Assert.False(list.Insert(record));
            Assert.False(list.Update(record));
            Assert.True(list.RequiresSave);
            Assert.Same(record, list.InsertedRecords.Single());
            Assert.Same(record, list.UpdatedRecords.Single());

            // a record that was never saved is dropped, not queued for deletion
            Assert.False(list.Remove(record));
            Assert.Empty(list.InsertedRecords);
            Assert.Empty(list.RemovedRecords);
            Assert.False(list.RequiresSave);
        }

        [Fact]
        public void UpdateKeepsTheLatestInstanceAndRemoveQueuesASavedRecord()
        {
            var list = new ModificationList<ItemCode>();
            var first = Saved("A");
            var changed = new ItemCode(first.Id, "A2");
            var gone = Saved("B");

            Assert.True(list.Update(first));
            Assert.True(list.Update(changed));
            Assert.True(list.Remove(gone));

            Assert.Same(changed, list.UpdatedRecords.Single());
            Assert.Same(gone, list.RemovedRecords.Single());
            Assert.Empty(list.InsertedRecords);
            Assert.True(list.RequiresSave);

            // a removed record is not written as an update
            Assert.True(list.Remove(changed));
            Assert.Empty(list.UpdatedRecords);
            Assert.Equal(2, list.RemovedRecords.Count());
        }

        [Fact]
        public void RecordWithoutASavedIdIsNeverQueuedForDeletion()
        {
            var list = new ModificationList<ItemCode>();

            Assert.False(list.Remove(new ItemCode(Guid.Empty, "X")));
            Assert.False(list.RequiresSave);
        }

        [Fact]
        public void CommitEmptiesPendingWritesButKeepsRemovalsAndClearForgetsEverything()
        {
            var list = new ModificationList<ItemCode>();
            var updated = Saved("A");
            var removed = Saved("B");
            list.Insert(Saved("C"));
            list.Update(updated);
            list.Remove(removed);

            list.Commit();

            Assert.Empty(list.UpdatedRecords);
            Assert.Empty(list.InsertedRecords);
            Assert.Same(removed, list.RemovedRecords.Single());
            Assert.True(list.RequiresSave);

            list.Clear();

            Assert.Empty(list.RemovedRecords);
            Assert.False(list.RequiresSave);
        }

        [Fact]
        public void CommitDropsARemovalOfARecordThatWasWrittenAgain()
        {
            var list = new ModificationList<ItemCode>();
            var record = Saved("A");
            list.Remove(record);
            list.Update(record);

            list.Commit();

            Assert.Empty(list.RemovedRecords);
            Assert.False(list.RequiresSave);
        }
    }
}
