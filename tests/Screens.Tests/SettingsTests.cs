using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Core.Notes;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Tests;
using Workforce.Views.Core;
using Workforce.Views.Interfaces;
using Workforce.Views.Presenters;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The settings screen: the site settings of the logged-in group, shown in groups by the
    /// settings model, saved to the database for the group, checked before they are saved, and read
    /// by the rest of the program (the session's configuration, the login).
    /// </summary>
    [Collection("Program")]
    public class SettingsTests
    {
        private readonly ProgramFixture m_program;
        private readonly List<PropertyGroup> m_groups = new List<PropertyGroup>();
        private readonly List<string> m_errors = new List<string>();
        private bool m_allowEdit;

        public SettingsTests(ProgramFixture program)
        {
            m_program = program;
            var view = new Fake<IConfigurationView>()
                .On("AttachPresenter", a => null).On("Dispose", a => null).On("Group", a => null).On("Display", a => null)
                .On("Clear", a => { m_groups.Clear(); return null; })
                .On("AddPropertyGroup", a => { m_groups.Add((PropertyGroup)a[0]); return null; })
                .On("set_AllowEdit", a => { m_allowEdit = (bool)a[0]; return null; })
                .On("DisplayValidationError", a => { m_errors.Add((string)a[0]); return null; });
            m_program.Container.RegisterInstance<IConfigurationView>(view.Object);
            m_program.Container.RegisterInstance<IReportBatchEditorView>(TestViews.Quiet<IReportBatchEditorView>().Object);
        }

        private Property Setting(string key)
        {
            return m_groups.SelectMany(o => o.Properties).Single(o => o.ConfigKey == key);
        }

        /// <summary>
        /// The rows kept in the database for the group.
        /// </summary>
        private WorkforceDatabaseConfiguration Stored()
        {
            return new WorkforceDatabaseConfiguration(BaseDBManager.GlobalConnectionString, m_program.GroupId);
        }

        [Fact]
        public void ChangedSettingsAreSavedForTheGroupAndReadByTheProgramAndTheLogin()
        {
            using (var presenter = m_program.Container.Resolve<ConfigurationPresenter>())
            {
                presenter.Display();
                Assert.True(m_allowEdit);
                Assert.Contains(m_groups, o => o.Name == "Synchronisation" && o.IsSupportOnly);
                Assert.IsType<ReportBatchPresenter>(m_groups.Single(o => o.Name == "Reports").Properties.Single(o => o.PropertyEditor == PropertyEditorType.Custom).CustomEditor);
                Assert.Equal("Sunday", Setting(SiteSettingConfigSwitches.StartDayOfWeek).Value);
                Assert.Equal("True", Setting(SiteSettingConfigSwitches.IsSecurityEnabled).Value);
                Assert.Equal("Weekly", Setting(SiteSettingConfigSwitches.PayrollCycle).Value);

                Assert.Equal("Monday", presenter.SetPropertyValue(Setting(SiteSettingConfigSwitches.StartDayOfWeek), "Monday"));
                Assert.Equal("Fortnightly", presenter.SetPropertyValue(Setting(SiteSettingConfigSwitches.PayrollCycle), "Fortnightly"));
                presenter.SetPropertyValue(Setting(SiteSettingConfigSwitches.BreakColour), "-65536");
                presenter.SetPropertyValue(Setting(SiteSettingConfigSwitches.IsSecurityEnabled), "False");
                Assert.True(presenter.RequiresSaves);
                Assert.True(presenter.Save());
                Assert.False(presenter.RequiresSaves);
            }

            WorkforceDatabaseConfiguration stored = Stored();
            Assert.Equal("Monday", stored.GetString(SiteSettingConfigSwitches.StartDayOfWeek));
            Assert.Equal((int)PayrollCycle.Fortnightly, stored.GetInt(SiteSettingConfigSwitches.PayrollCycle));
            Assert.Equal(-65536, stored.GetInt(SiteSettingConfigSwitches.BreakColour));
            Assert.Null(stored.GetProperty(SiteSettingConfigSwitches.SmtpPort));
            Assert.Empty(m_errors);

            Assert.Equal(DayOfWeek.Monday, m_program.Container.Resolve<IConfiguration>().GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
            bool? securityEnabled = null;
            var loginView = new Fake<ILoginView>().On("Dispose", a => null)
                .On("set_IsSecurityEnabled", a => { securityEnabled = (bool)a[0]; return null; });
            m_program.Container.RegisterInstance<ILoginView>(loginView.Object);
            using (var login = m_program.Container.Resolve<LoginPresenter>())
            {
                login.ChangeGroup(new Area(m_program.GroupId, "Site"));
            }

            Assert.False(securityEnabled);

            using (var presenter = m_program.Container.Resolve<ConfigurationPresenter>())
            {
                presenter.Display();
                Assert.Equal("Monday", Setting(SiteSettingConfigSwitches.StartDayOfWeek).Value);
                Assert.Equal("Fortnightly", Setting(SiteSettingConfigSwitches.PayrollCycle).Value);
                Assert.Equal("-65536", Setting(SiteSettingConfigSwitches.BreakColour).Value);
            }
        }

        [Fact]
        public void SettingThatIsNeededIsAskedForAndNothingIsSavedWithoutIt()
        {
            using (var presenter = m_program.Container.Resolve<ConfigurationPresenter>())
            {
                presenter.Display();
                Property leaveEmails = Setting(SiteSettingConfigSwitches.LeaveEmailsEnabled);
                Property fromAddress = Setting(SiteSettingConfigSwitches.EmailFromAddress);
                Assert.Equal(string.Empty, fromAddress.Value);

                presenter.SetPropertyValue(leaveEmails, "True");
                Assert.False(presenter.Save());
                Assert.Equal(new[] { "Email from address must be configured to e-mail leave changes" }, m_errors);
                Assert.Null(Stored().GetProperty(SiteSettingConfigSwitches.LeaveEmailsEnabled));

                presenter.SetPropertyValue(fromAddress, "rosters@example.com");
                Assert.True(presenter.Save());
                Assert.Equal("rosters@example.com", Stored().GetString(SiteSettingConfigSwitches.EmailFromAddress));

                m_errors.Clear();
                presenter.SetPropertyValue(fromAddress, string.Empty);
                Assert.Equal(new[] { "Email from address must be configured to e-mail leave changes" }, m_errors);
                Assert.Equal("rosters@example.com", fromAddress.Value);

                presenter.SetPropertyValue(leaveEmails, "False");
                Assert.True(presenter.Save());
            }

            Assert.False(Stored().GetBoolean(SiteSettingConfigSwitches.LeaveEmailsEnabled));
        }

        /// <summary>
        /// The money settings are read with GetDecimal: text that is not a number is refused, so
        /// the screen still opens.
        /// </summary>
        [Fact]
        public void MoneySettingThatIsNotANumberIsRefused()
        {
            using (var presenter = m_program.Container.Resolve<ConfigurationPresenter>())
            {
                presenter.Display();
                Property maxTargetPay = Setting(SiteSettingConfigSwitches.MaxTargetPayAmount);
                Property onCost = Setting(SiteSettingConfigSwitches.OnCostPercentage);

                Assert.Equal(Convert.ToString(decimal.MaxValue), presenter.SetPropertyValue(maxTargetPay, "abc"));
                Assert.Equal("0", presenter.SetPropertyValue(onCost, "12%"));
                Assert.Equal(new[] { "The maximum target pay amount must be a number", "The on-cost percentage must be a number" }, m_errors);

                presenter.SetPropertyValue(maxTargetPay, "2500.50");
                presenter.SetPropertyValue(onCost, "12.5");
                Assert.True(presenter.Save());
                presenter.Display();
                Assert.Equal("2500.50", Setting(SiteSettingConfigSwitches.MaxTargetPayAmount).Value);
            }

            Assert.Equal(12.5m, Stored().GetDecimal(SiteSettingConfigSwitches.OnCostPercentage));
        }

        [Fact]
        public void SavingPurgesTheWarningsWhoseSwitchIsOff()
        {
            var notes = m_program.Container.Resolve<ISystemNoteManager>();
            Func<Note> penaltyWarning = () => new AreaNote
            {
                GroupId = m_program.GroupId, NoteType = NoteType.PenaltyPaid, IsWarning = true,
                Weekending = new DateTime(2024, 5, 12), NoteDate = DateTime.Now, Area = { Id = Guid.NewGuid() }
            };

            Note kept = penaltyWarning();
            notes.Create(kept);
            using (var presenter = m_program.Container.Resolve<ConfigurationPresenter>())
            {
                presenter.Display();
                presenter.SetPropertyValue(Setting(SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty), "True");
                Assert.True(presenter.Save());
                Assert.Contains(notes.RetrieveList(m_program.GroupId), o => o.Id == kept.Id);

                presenter.SetPropertyValue(Setting(SiteSettingConfigSwitches.WarningsEmployeeRosteredInPenalty), "False");
                Assert.True(presenter.Save());
            }

            Assert.DoesNotContain(notes.RetrieveList(m_program.GroupId), o => o.NoteType == NoteType.PenaltyPaid);
        }
    }
}
