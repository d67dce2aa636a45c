using System;
using System.Collections.Generic;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Database;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Database.Tests
{
    [Collection("Database")]
    public class LoginTests
    {
        /// <summary>
        /// A login dialog that picks the test's group and tries each password in turn.
        /// </summary>
        private sealed class LoginDialog : ILoginView
        {
            private LoginPresenter presenter;
            public readonly List<Area> Groups = new List<Area>();
            public Guid GroupToPick;
            public string Name;
            public string[] Passwords;
            public readonly List<bool> Results = new List<bool>();

            public string Username { get; set; }
            public string Password { get; set; }
            public bool IsSecurityEnabled { get; set; }

            public void Display()
            {
                presenter.ChangeGroup(Groups.Single(g => g.Id == GroupToPick));
                Username = Name;
                foreach (string password in Passwords)
                {
                    bool success = presenter.AttemptLogin(Username, password);
                    Results.Add(success);
                    if (success)
                    {
                        break;
                    }
                }
            }

            public void AttachPresenter(LoginPresenter presenter) { this.presenter = presenter; }
            public void RemovePresenter() { presenter = null; }
            public void ClearGroups() { Groups.Clear(); }
            public void AddGroup(Area group, bool isSelected) { Groups.Add(group); }
            public void Dispose() { }
        }

        [Fact]
        public void RightPasswordLogsInAfterAWrongOneIsRefusedAndCounted()
        {
            var groupId = Guid.NewGuid();
            DatabaseFixture.Execute("INSERT INTO Area (Id, GroupId, Description, ADesc, AreaType, IsActive) VALUES (@p0, @p0, 'Login test group', 'LTG', 0, 1)", groupId);
            var users = new SecurityUserDbManager();
            var user = new SecurityUser(Guid.NewGuid(), "login" + groupId.ToString("N").Substring(0, 8), false)
            {
                Password = "right".MD5(SecurityUser.PasswordSalt),
                IsActive = true
            };
            user.Group.Id = SecurityGroup.AdminGroup.Id;
            users.Create(user);

            var view = new LoginDialog { GroupToPick = groupId, Name = user.UserName, Passwords = new[] { "wrong", "right" } };
            using (var presenter = new LoginPresenter(view, users, new AreaDbManager()))
            {
                Assert.Equal(groupId, presenter.Login());
                Assert.True(view.IsSecurityEnabled);
                Assert.Equal(new[] { false, true }, view.Results);
                Assert.Equal(2, presenter.LoginCount);
                Assert.Equal(user.UserName, presenter.ConnectedUser.UserName);
                Assert.Equal(128, presenter.ConnectedUser.Group.AccessKey.Length);
            }
        }
    }
}
