using System;
using System.Runtime.ExceptionServices;

namespace Screens.Tests
{
    /// <summary>
    /// What the user does while a test view is displayed. A failure inside a test view does not
    /// cross the view's proxy intact, so it is kept and thrown again once the presenter returns.
    /// </summary>
    internal sealed class ViewUser
    {
        private ExceptionDispatchInfo m_failure;

        public object Does(Action action, object result)
        {
            if (m_failure == null)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    m_failure = ExceptionDispatchInfo.Capture(e);
                }
            }

            return result;
        }

        public void ThrowFailure()
        {
            if (m_failure != null)
            {
                m_failure.Throw();
            }
        }
    }
}
