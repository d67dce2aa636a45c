using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Select;
using Select.Presentation;
using Services.Tests;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Database;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using WorkforceManagement;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The messages to employees: the sent messages' list and the message editor it opens, through
    /// their presenters, the messages kept in a Solvevio POS database of this run for the point of
    /// sale users that the sender and the employees are linked to.
    /// </summary>
    [Collection("Program")]
    public sealed class EmployeeMessageScreensTests : IClassFixture<SolvevioDatabase>, IDisposable
    {
        private readonly ProgramFixture m_program;
        private readonly SolvevioDatabase m_pos;
        private readonly IUnityContainer m_session;
        private readonly SecurityUser m_sender;
        private readonly int m_senderUserId = NewUserId();
        private readonly Guid m_areaId = Guid.NewGuid();

        public EmployeeMessageScreensTests(ProgramFixture program, SolvevioDatabase pos)
        {
            m_program = program;
            m_pos = pos;
            pos.Execute("INSERT INTO Company (CompanyId, ThisSiteId, DatabaseVersion) SELECT 1, 7, '5.2.1' WHERE NOT EXISTS (SELECT 1 FROM Company)");

            // A user of the program linked to a point of sale user, logged in to the group.
            var posUser = new PointOfSaleUser { UserId = m_senderUserId, ShortName = "Boss" };
            program.Container.Resolve<IPointOfSaleUserManager>().Create(posUser);
            m_sender = new SecurityUser(Guid.Empty, "Sender " + Guid.NewGuid().ToString("N").Substring(0, 8), true) { IsActive = true };
            m_sender.Group = new SecurityGroup(SecurityGroup.AdminGroup.Id, SecurityGroup.AdminGroup.Description);
            m_sender.Group.AccessKey = Enumerable.Repeat((byte)0xFF, m_sender.Group.AccessKey.Length).ToArray();
            m_sender.PointOfSaleUser = posUser;
            program.Container.Resolve<ISecurityUserManager>().Create(m_sender);

            m_session = program.Container.CreateChildContainer();
            Program.StartSession(m_session, program.GroupId, m_sender);
            // The message manager on this run's Solvevio database, as the data link file names it to the program.
            m_session.RegisterType<SolvevioMessageDbManager>(new InjectionConstructor(pos.ConnectionString,
                typeof(IPointOfSaleUserManager), typeof(IEmployeeManager), typeof(ISecurityUserManager)));
            IoC.Container = m_session;

            Sql.Execute("INSERT INTO Area (Id, SiteId, GroupId, Description, AreaType, IsActive) VALUES (@p0, @p0, @p1, 'Bar', 2, 1)", m_areaId, program.GroupId);
        }

        public void Dispose()
        {
            IoC.Container = m_program.Container;
        }

        private static int NewUserId()
        {
            return 100000 + Math.Abs(Guid.NewGuid().GetHashCode() % 100000000);
        }

        /// <summary>
        /// An employee of the group in the area, linked to a new point of sale user.
        /// </summary>
        private Employee LinkedEmployee(string lastName, out int userId)
        {
            var employee = new Employee { GroupId = m_program.GroupId, FirstName = "SAM", LastName = lastName + Guid.NewGuid().ToString("N").Substring(0, 6).ToUpperInvariant(), EmployeeStatusCode = EmploymentStatus.Current };
            employee.DefaultArea.Id = m_areaId;
            m_program.Container.Resolve<IEmployeeManager>().Create(employee);
            var user = new PointOfSaleUser { UserId = userId = NewUserId(), ShortName = lastName };
            m_program.Container.Resolve<IPointOfSaleUserManager>().Create(user);
            m_program.Container.Resolve<IEmployeeManager>().IntegrateWithPointOfSale(employee.Id, user.Id, true);
            return employee;
        }

        /// <summary>
        /// The sent messages' list, whose user does what is given while it is shown; the messages it
        /// lists are kept.
        /// </summary>
        private List<EmployeeMessage> ShowList(Action<SentMessageListPresenter, Func<IEnumerable<EmployeeMessage>>> user, List<EmployeeMessageRecipient> recipientsShown = null)
        {
            var messages = new List<EmployeeMessage>();
            SentMessageListPresenter attached = null;
            var view = TestViews.Quiet<ISentMessageListView>().Keeping("Administrator", "CurrentUser", "IsDisplayingSentMessages", "IsUserSelectionVisible",
                    "IsAddEnabled", "IsEditEnabled", "IsRetractEnabled")
                .On("AttachPresenter", a => { attached = (SentMessageListPresenter)a[0]; return null; })
                .On("AddMessage", a => { messages.Add((EmployeeMessage)a[0]); return null; })
                .On("ClearMessageList", a => { messages.Clear(); return null; })
                .On("SetRecipientList", a => { if (recipientsShown != null) recipientsShown.AddRange((IEnumerable<EmployeeMessageRecipient>)a[0]); return null; })
                .On("Display", a => { user(attached, () => messages.Where(o => attached.IsVisible(o)).ToList()); return true; });
            m_session.RegisterInstance<ISentMessageListView>(view.Object);

            using (var presenter = m_session.Resolve<SentMessageListPresenter>())
            {
                presenter.Display();
            }

            return messages;
        }

        /// <summary>
        /// The message editor, whose user does what is given; the errors it shows are kept.
        /// </summary>
        private void Editor(Func<EmployeeMessagePresenter, IEmployeeMessageView, bool> user, List<string> errors)
        {
            var recipients = new List<EmployeeMessageRecipient>();
            EmployeeMessagePresenter attached = null;
            IEmployeeMessageView view = null;
            view = TestViews.Quiet<IEmployeeMessageView>().Keeping("Subject", "Message", "MessageType", "Importance", "MessageDate", "MessageExpiry")
                .On("AttachPresenter", a => { attached = (EmployeeMessagePresenter)a[0]; return null; })
                .On("InitialiseRecipientList", a => { recipients.Clear(); recipients.AddRange((IEnumerable<EmployeeMessageRecipient>)a[0]); return null; })
                .On("AddRecipient", a => { recipients.Add((EmployeeMessageRecipient)a[0]); return null; })
                .On("get_Recipients", a => new ReadOnlyCollection<EmployeeMessageRecipient>(recipients))
                .On("DisplayError", a => { errors.Add((string)a[0]); return null; })
                .On("Display", a => user(attached, view)).Object;
            m_session.RegisterInstance<IEmployeeMessageView>(view);
        }

        /// <summary>
        /// The recipient picker, choosing the records with these ids among those it lists.
        /// </summary>
        private void Picker(params Guid[] chosen)
        {
            var records = new List<SQLFilterResult>();
            m_session.RegisterInstance<ISelectView>(TestViews.Quiet<ISelectView>()
                .On("SetRecords", a => { records.Clear(); records.AddRange((IEnumerable<SQLFilterResult>)a[0]); return null; })
                .On("get_SelectedRecords", a => records.Where(o => chosen.Contains(new Guid(o.FieldByName("Id").ToString()))).ToList())
                .On("Display", a => true).Object);
        }

        [Fact]
        public void MessageSentToTwoEmployeesIsListedWithItsRecipients()
        {
            int annUser, bobUser;
            Employee ann = LinkedEmployee("ANN", out annUser), bob = LinkedEmployee("BOB", out bobUser);
            string subject = "Staff meeting " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var errors = new List<string>();
            Picker(ann.Id, bob.Id);
            Editor((presenter, view) =>
            {
                presenter.AddRecipients();
                view.Subject = subject;
                view.Message = "Monday 9am in the bistro.";
                presenter.ChangeImportance(EmployeeMessageImportance.High);
                return presenter.SendMessage();
            }, errors);

            var recipientsShown = new List<EmployeeMessageRecipient>();
            List<EmployeeMessage> listed = null;
            ShowList((presenter, visible) =>
            {
                presenter.NewMessage();
                listed = visible().ToList();
                presenter.SelectMessage(listed.Single(o => o.Subject == subject));
            }, recipientsShown);

            Assert.Empty(errors);
            EmployeeMessage sent = listed.Single(o => o.Subject == subject);
            Assert.Equal(EmployeeMessageSentStatus.Sent, sent.SentStatus);
            Assert.Equal(EmployeeMessageImportance.High, sent.Importance);
            Assert.Equal(m_sender.Id, sent.Sender.Id);
            Assert.Equal(new[] { ann.ToString(), bob.ToString() }.OrderBy(o => o), recipientsShown.Select(o => o.Description).OrderBy(o => o));
            Assert.Equal(m_senderUserId, Convert.ToInt32(m_pos.Scalar("SELECT FromUserId FROM UserMessages WHERE Subject=@p0", subject)));
            Assert.Equal(2L, Convert.ToInt64(m_pos.Scalar("SELECT COUNT(*) FROM UserMessagesRecipients r INNER JOIN UserMessages m ON m.MessageId = r.MessageId WHERE m.Subject=@p0 AND r.UserId IN (@p1, @p2)", subject, annUser, bobUser)));
        }

        [Fact]
        public void MessageNeedsASubjectTextAndRecipientsToBeSentADraftIsKeptApartAndASentOneRetracted()
        {
            int annUser;
            Employee ann = LinkedEmployee("ANN", out annUser);
            string draft = "Draft " + Guid.NewGuid().ToString("N").Substring(0, 8);
            string sent = "Sent " + Guid.NewGuid().ToString("N").Substring(0, 8);
            var errors = new List<string>();
            Picker(ann.Id);
            Editor((presenter, view) =>
            {
                Assert.False(presenter.SendMessage());
                view.Subject = draft;
                Assert.False(presenter.SendMessage());
                view.Message = "Roster out Friday.";
                Assert.False(presenter.SendMessage());
                return presenter.SaveDraft();
            }, errors);
            ShowList((presenter, visible) => presenter.NewMessage());
            Assert.Equal(new[]
            {
                "Please enter a subject for the message.",
                "Please enter some text for the message.",
                "Please select some employee(s) to receive the message before attempting to send it."
            }, errors);

            Editor((presenter, view) =>
            {
                presenter.AddRecipients();
                view.Subject = sent;
                view.Message = "Roster is out.";
                return presenter.SendMessage();
            }, errors);
            ISentMessageListView listView = null;
            List<EmployeeMessage> sentList = null, draftList = null;
            ShowList((presenter, visible) =>
            {
                presenter.NewMessage();
                sentList = visible().ToList();
                listView = m_session.Resolve<ISentMessageListView>();
                listView.IsDisplayingSentMessages = false;
                draftList = visible().ToList();
                listView.IsDisplayingSentMessages = true;
                presenter.RetractMessage(sentList.Single(o => o.Subject == sent));
            });

            Assert.Contains(sentList, o => o.Subject == sent);
            Assert.DoesNotContain(sentList, o => o.Subject == draft);
            Assert.Contains(draftList, o => o.Subject == draft && o.SentStatus == EmployeeMessageSentStatus.NotSent);
            Assert.Equal((int)EmployeeMessageSentStatus.Retracted, Convert.ToInt32(m_pos.Scalar("SELECT SentStatus FROM UserMessages WHERE Subject=@p0", sent)));
            Assert.Equal(m_senderUserId, Convert.ToInt32(m_pos.Scalar("SELECT RetractedUserId FROM UserMessages WHERE Subject=@p0", sent)));
        }

        [Fact]
        public void UserNotLinkedToThePointOfSaleIsWarnedWhenTheMessagesGoThroughIt()
        {
            var unlinked = new SecurityUser(Guid.NewGuid(), "Unlinked", true);
            unlinked.Group = m_sender.Group;
            IUnityContainer session = m_session.CreateChildContainer();
            Program.StartSession(session, Guid.NewGuid(), unlinked);
            session.Resolve<IConfiguration>().SetProperty(SiteSettingConfigSwitches.GarlaZaMessageIntegration, true);
            IoC.Container = session;
            var warnings = new List<string>();
            session.RegisterInstance<ISentMessageListView>(TestViews.Quiet<ISentMessageListView>()
                .On("DisplayWarning", a => { warnings.Add((string)a[0]); return null; }).Object);

            using (var presenter = session.Resolve<SentMessageListPresenter>())
            {
                presenter.NewMessage();
            }

            Assert.Equal(new[] { "User is required to be linked to a point of sale account" }, warnings);
        }
    }
}
