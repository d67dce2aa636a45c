using System;
using Microsoft.Practices.Unity;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Xunit;

namespace Screens.Tests
{
    /// <summary>
    /// The session that the program starts after the login: the group's configuration and the user
    /// reach the presenters through the container.
    /// </summary>
    [Collection("Program")]
    public class LoginSessionTests
    {
        private readonly ProgramFixture m_program;

        public LoginSessionTests(ProgramFixture program)
        {
            m_program = program;
        }

        [Fact]
        public void SessionGivesTheGroupAndUserToPresenters()
        {
            Assert.Equal(m_program.GroupId, m_program.Container.Resolve<IConfiguration>().GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
            Assert.Equal(SecurityUser.SupportUser.Id, m_program.Container.Resolve<SecurityUser>().Id);
        }
    }
}
