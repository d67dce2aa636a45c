using RENDALOR.Security;
using Xunit;

namespace Base.Tests
{
    public class SecurityTests
    {
        private class Permissions : AbstractPermissionDictionary
        {
        }

        // Rostering: group "All" bit 1, item "All" bit 2, View bit 3, Edit bit 4; Payroll: group bit 9, Export bit 10.
        private static IPermissionDictionary Dictionary()
        {
            var dictionary = new Permissions();
            var rostering = dictionary.AddGroup(new PermissionGroup("Rostering", 1));
            rostering.AddPermision(new PermissionItem("Rosters", 2, new[]
            {
                new PermissionItemEntry(PermissionFlag.View, 3),
                new PermissionItemEntry(PermissionFlag.Edit, 4)
            }));
            var payroll = dictionary.AddGroup(new PermissionGroup("Payroll", 9));
            payroll.AddPermision(new PermissionItem("Export", 0, new[] { new PermissionItemEntry(PermissionFlag.Execute, 10) }));
            return dictionary;
        }

        private static SecurityManager Manager(params int[] grantedBits)
        {
            var manager = new SecurityManager(Dictionary());
            manager.SetUserToken(new UserToken(new byte[4]));
            foreach (int bit in grantedBits)
            {
                manager.SetAccess(bit, true);
            }
            return manager;
        }

        [Fact]
        public void AccessIsGrantedByTheItemBitOrAnAllBitAndRefusedOtherwise()
        {
            var itemOnly = Manager(3);
            Assert.True(itemOnly.HasAccessTo(3));
            Assert.False(itemOnly.HasAccessTo(4));
            Assert.False(itemOnly.HasAccessTo(10));
            Assert.True(itemOnly.HasAccessToAny(10, 3));
            Assert.True(itemOnly.HasAccessTo(0));

            var groupAll = Manager(1);
            Assert.True(groupAll.HasAccessTo(3));
            Assert.True(groupAll.HasAccessTo(4));
            Assert.False(groupAll.HasAccessTo(10));
            Assert.Equal(new[] { 2, 1, 4 }, Dictionary().ValidKeys(4));

            var itemAll = Manager(2, 9);
            Assert.True(itemAll.HasAccessTo(4));
            Assert.True(itemAll.HasAccessTo(10));

            itemAll.SetAccess(2, false);
            Assert.False(itemAll.HasAccessTo(4));

            var noToken = new SecurityManager(new Permissions());
            Assert.False(noToken.HasAccessTo(3));
        }
    }
}
