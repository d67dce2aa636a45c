using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Workforce.Tests
{
    /// <summary>
    /// An interface implementation for tests: answers the methods given by name with On, and throws
    /// NotSupportedException for any other.
    /// </summary>
    public class Fake<T> : RealProxy
    {
        private readonly Dictionary<string, Func<object[], object>> m_calls = new Dictionary<string, Func<object[], object>>();

        public Fake() : base(typeof(T))
        {
        }

        public Fake<T> On(string method, Func<object[], object> answer)
        {
            m_calls[method] = answer;
            return this;
        }

        public T Object
        {
            get { return (T)GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            Func<object[], object> answer;
            if (!m_calls.TryGetValue(call.MethodName, out answer))
                return new ReturnMessage(new NotSupportedException(call.MethodName), call);

            return new ReturnMessage(answer(call.Args), null, 0, call.LogicalCallContext, call);
        }
    }
}
