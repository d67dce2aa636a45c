using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Database.Core;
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
            string name = SiteScreensTests.NewName("Managers");
            GroupEditor(name, Key(SecurityFlag.SecurityAdd, SecurityFlag.SecurityEdit), shown);
            using (var presenter = m_program.Container.Resolve<UserGroupPresenter>())
            {
                Assert.True(presenter.Add());
            }

            Assert.Equal(string.Empty, shown["Description"]);
            SecurityGroup added = groups.RetrieveList().Single(o => o.Description == name);
            Assert.Equal(Key(SecurityFlag.SecurityAdd, SecurityFlag.SecurityEdit), added.AccessKey);

            string newName = SiteScreensTests.NewName("Supervisors");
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
            string name = SiteScreensTests.NewName("Kitchen");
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

        /// <summary>
        /// A user editor that answers with the details given and keeps what the presenter shows it;
        /// its Display does what the form's user does before OK.
        /// </summary>
        private void UserEditor(Dictionary<string, object> details, Dictionary<string, object> shown, Action<UserDetailsPresenter> beforeOk)
        {
            UserDetailsPresenter attached = null;
            var view = new Fake<IUserDetailView>()
                .On("AttachPresenter", a => { attached = (UserDetailsPresenter)a[0]; return null; })
                .On("RemovePresenter", a => null).On("Dispose", a => null).On("SetEditDisplay", a => null)
                .On("SetUserList", Keep(shown, "PointOfSaleUsers")).On("FillGroupCombo", Keep(shown, "Groups"))
                .On("SelectGroup", Keep(shown, "GroupId")).On("set_Group", Keep(shown, "Group"))
                .On("set_IsActive", Keep(shown, "IsActive")).On("set_AreaSecurity", Keep(shown, "AreaSecurity"))
                .On("set_AreaNotification", Keep(shown, "AreaNotification")).On("set_Caption", Keep(shown, "Caption"))
                .On("set_IsEditEnabled", Keep(shown, "IsEditEnabled")).On("set_UserName", Keep(shown, "UserName"))
                .On("set_Email", Keep(shown, "Email"))
                .On("get_UserName", a => details["UserName"]).On("get_Password", a => details["Password"])
                .On("get_Group", a => details["Group"]).On("get_AreaSecurity", a => details["AreaSecurity"])
                .On("get_PointOfSaleUser", a => new PointOfSaleUser { Id = Guid.Empty, ShortName = "None" })
                .On("get_IsActive", a => details["IsActive"]).On("get_Email", a => details["Email"])
                .On("Display", a => { beforeOk(attached); return true; });
            m_program.Container.RegisterInstance<IUserDetailView>(view.Object);
        }

        /// <summary>
        /// Logs in to a group whose security is on (no setting says otherwise), as the login form
        /// does; gives the user logged in, or null.
        /// </summary>
        private SecurityUser LogIn(string userName, string password)
        {
            var view = new Fake<ILoginView>().On("Dispose", a => null).On("set_IsSecurityEnabled", a => null);
            m_program.Container.RegisterInstance<ILoginView>(view.Object);
            using (var login = m_program.Container.Resolve<LoginPresenter>())
            {
                login.ChangeGroup(new Area(Guid.NewGuid(), "Site"));
                return login.AttemptLogin(userName, password) ? login.ConnectedUser : null;
            }
        }

        [Fact]
        public void UserIsAddedWithItsDepartmentsLogsInAndIsEditedAndDeleted()
        {
            var groups = m_program.Container.Resolve<ISecurityGroupManager>();
            var users = m_program.Container.Resolve<ISecurityUserManager>();
            var group = new SecurityGroup { Description = SiteScreensTests.NewName("Bar"), AccessKey = Key(SecurityFlag.SecurityAdd) };
            groups.Create(group);
            group = groups.RetrieveList().Single(o => o.Description == group.Description);
            string name = SiteScreensTests.NewName("anna");
            Guid department = Guid.NewGuid();
            var details = new Dictionary<string, object>
            {
                { "UserName", name }, { "Password", "secret" }, { "Group", group }, { "AreaSecurity", true }, { "IsActive", true }, { "Email", "anna@example.com" }
            };
            var shown = new Dictionary<string, object>();

            UserEditor(details, shown, p => p.SelectAreas(new[] { new Area(department, "Bar") }));
            using (var presenter = m_program.Container.Resolve<UserDetailsPresenter>())
            {
                presenter.Add(group);
            }

            Assert.Equal("Add User", shown["Caption"]);
            Assert.Equal(group.Id, shown["GroupId"]);
            Assert.Contains((IEnumerable<SecurityGroup>)shown["Groups"], o => o.Id == group.Id);
            SecurityUser added = users.RetrieveInGroup(group.Id, false).Single();
            Assert.Equal(new object[] { name, "anna@example.com", true }, new object[] { added.UserName, added.Email, added.AreaSecurity });
            Assert.Equal(new[] { department }, users.RetrieveUserDepartments(added.Id));

            SecurityUser loggedIn = LogIn(name, "secret");
            Assert.Equal(added.Id, loggedIn.Id);
            Assert.Equal(group.AccessKey, loggedIn.Group.AccessKey);
            Assert.Null(LogIn(name, "wrong"));

            details["Password"] = string.Empty;
            details["Email"] = "anna.b@example.com";
            details["AreaSecurity"] = false;
            details["IsActive"] = false;
            UserEditor(details, shown, p => p.SelectAreas(new Area[0]));
            using (var presenter = m_program.Container.Resolve<UserDetailsPresenter>())
            {
                presenter.Edit(added);
            }

            Assert.Equal(name, shown["UserName"]);
            Assert.Equal("anna@example.com", shown["Email"]);
            Assert.Equal(true, shown["AreaSecurity"]);
            Assert.Empty(users.RetrieveInGroup(group.Id, false));
            SecurityUser edited = users.RetrieveInGroup(group.Id, true).Single();
            Assert.Equal("anna.b@example.com", edited.Email);
            Assert.Empty(users.RetrieveUserDepartments(added.Id));
            Assert.Null(LogIn(name, "secret"));
            Assert.Equal(added.Id, users.Retrieve(name, "secret").Id);

            using (var presenter = m_program.Container.Resolve<UserDetailsPresenter>())
            {
                presenter.Delete(edited);
            }

            Assert.Null(users.Retrieve(added.Id));
        }

        [Fact]
        public void UserChangesItsPassword()
        {
            var users = m_program.Container.Resolve<ISecurityUserManager>();
            var user = new SecurityUser { UserName = SiteScreensTests.NewName("ben"), Password = "old".MD5(SecurityUser.PasswordSalt) };
            user.Group.Id = SecurityGroup.AdminGroup.Id;
            users.Create(user);

            string shownName = null;
            var view = new Fake<IUserPasswordEditorView>()
                .On("AttachPresenter", a => null).On("RemovePresenter", a => null).On("Dispose", a => null)
                .On("set_Username", a => { shownName = (string)a[0]; return null; }).On("set_Password", a => null)
                .On("Display", a => true);
            m_program.Container.RegisterInstance<IUserPasswordEditorView>(view.Object);
            using (var presenter = m_program.Container.Resolve<UserPasswordEditorPresenter>(new DependencyOverride<SecurityUser>(user)))
            {
                presenter.Edit();
                presenter.Save("new");
            }

            Assert.Equal(user.UserName, shownName);
            Assert.Null(LogIn(user.UserName, "old"));
            Assert.Equal(user.Id, LogIn(user.UserName, "new").Id);
        }
    }
}
