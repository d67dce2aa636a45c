using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The users and groups screen: the security groups with their rights, the users in them, and
    /// the logged-in user's password, through their presenters as the forms drive them.
    /// </summary>
    [Collection("Program")]
    public class UsersAndGroupsTests
    {
        private readonly ProgramFixture m_program;

        public UsersAndGroupsTests(ProgramFixture program)
        {
            m_program = program;
        }

        private static string NewName(string prefix)
        {
            return prefix + " " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        private static byte[] Key(params int[] bits)
        {
            var key = new byte[128];
            foreach (int bit in bits)
            {
                key[bit / 8] |= (byte)(1 << (bit % 8));
            }

            return key;
        }

        /// <summary>
        /// Keeps the first argument of a call under the name given.
        /// </summary>
        private static Func<object[], object> Keep(Dictionary<string, object> kept, string name)
        {
            return a => { kept[name] = a[0]; return null; };
        }

        /// <summary>
        /// A security group editor that answers with the description and rights given, and keeps
        /// what the presenter shows it.
        /// </summary>
        private Fake<IUserGroupView> GroupEditor(string description, byte[] accessKey, Dictionary<string, object> shown)
        {
            var view = new Fake<IUserGroupView>()
                .On("AttachPresenter", a => null).On("RemovePresenter", a => null).On("Dispose", a => null)
                .On("set_Description", Keep(shown, "Description"))
                .On("SetAccessKey", Keep(shown, "AccessKey"))
                .On("set_IsEditEnabled", Keep(shown, "IsEditEnabled"))
                .On("get_Description", a => description)
                .On("GetAccessKey", a => accessKey)
                .On("Display", a => true);
            m_program.Container.RegisterInstance<IUserGroupView>(view.Object);
            return view;
        }

        [Fact]
        public void GroupIsAddedEditedAndDeletedWithItsRights()
        {
            var groups = m_program.Container.Resolve<ISecurityGroupManager>();
            var shown = new Dictionary<string, object>();
            string name = NewName("Managers");
            GroupEditor(name, Key(SecurityFlag.SecurityAdd, SecurityFlag.SecurityEdit), shown);
            using (var presenter = m_program.Container.Resolve<UserGroupPresenter>())
            {
                Assert.True(presenter.Add());
            }

            Assert.Equal(string.Empty, shown["Description"]);
            SecurityGroup added = groups.RetrieveList().Single(o => o.Description == name);
            Assert.Equal(Key(SecurityFlag.SecurityAdd, SecurityFlag.SecurityEdit), added.AccessKey);

            string newName = NewName("Supervisors");
            GroupEditor(newName, Key(SecurityFlag.SecurityDelete), shown);
            using (var presenter = m_program.Container.Resolve<UserGroupPresenter>())
            {
                presenter.Edit(added);
                Assert.Equal(name, shown["Description"]);
                Assert.Equal(added.AccessKey, shown["AccessKey"]);
                Assert.Equal(true, shown["IsEditEnabled"]);

                SecurityGroup edited = groups.Retrieve(added.Id);
                Assert.Equal(newName, edited.Description);
                Assert.Equal(Key(SecurityFlag.SecurityDelete), edited.AccessKey);
                Assert.False(presenter.HasChildren(added.Id));

                presenter.Delete(edited);
            }

            Assert.DoesNotContain(groups.RetrieveList(), o => o.Id == added.Id);
        }

        [Fact]
        public void ScreenListsTheGroupsWithTheCountsAndLocksTheAdminGroup()
        {
            var groups = m_program.Container.Resolve<ISecurityGroupManager>();
            string name = NewName("Kitchen");
            groups.Create(new SecurityGroup { Description = name, AccessKey = new byte[128] });

            Collection<SecurityGroup> listed = null;
            string status = null;
            var enabled = new Dictionary<string, object>();
            var view = new Fake<ISystemSecurityView>()
                .On("AttachPresenter", a => null).On("RemovePresenter", a => null).On("Dispose", a => null)
                .On("set_IsAddEnabled", Keep(enabled, "Add"))
                .On("set_IsEditEnabled", Keep(enabled, "Edit"))
                .On("set_IsDeleteEnabled", Keep(enabled, "Delete"))
                .On("set_Status", a => { status = (string)a[0]; return null; })
                .On("LoadUserGroup", a => { listed = (Collection<SecurityGroup>)a[0]; return null; })
                .On("Display", a => true);
            m_program.Container.RegisterInstance<ISystemSecurityView>(view.Object);

            using (var presenter = m_program.Container.Resolve<SystemSecurityPresenter>())
            {
                presenter.Display();
                Assert.True(presenter.IsLocked(SecurityGroup.AdminGroup));
                Assert.False(presenter.IsLocked(listed.Single(o => o.Description == name)));
                Assert.True(presenter.IsLocked(SecurityUser.SupportUser));
            }

            Assert.Contains(listed, o => o.Description == name);
            Assert.Equal(string.Format("{0} users in {1} groups", groups.CountNumberOfUsers(), groups.CountNumberOfGroups()), status);
            Assert.Equal(new object[] { true, true, true }, new[] { enabled["Add"], enabled["Edit"], enabled["Delete"] });
        }
    }
}
