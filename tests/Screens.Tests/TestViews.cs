using System;
using System.Linq;
using Workforce.Tests;

namespace Screens.Tests
{
    /// <summary>
    /// What the screen tests share: a test view that takes every call that returns nothing.
    /// </summary>
    internal static class TestViews
    {
        /// <summary>
        /// A test view of T that answers every member returning nothing (property setters too);
        /// a test adds the members that it reads or that drive the presenter with On.
        /// </summary>
        public static Fake<T> Quiet<T>()
        {
            var fake = new Fake<T>();
            foreach (var method in typeof(T).GetMethods().Concat(typeof(IDisposable).GetMethods()).Where(o => o.ReturnType == typeof(void)))
            {
                fake.On(method.Name, a => null);
            }

            return fake;
        }
    }
}
