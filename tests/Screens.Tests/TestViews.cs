using System;
using System.Data.Common;
using System.Linq;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.Tests;

namespace Screens.Tests
{
    /// <summary>
    /// What the screen tests share: a test view that takes every call that returns nothing, and
    /// the work types, which the program reads but does not make.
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

        /// <summary>
        /// Adds the work type unless the database has it.
        /// </summary>
        public static void EnsureWorkType(WorkTypeCode workType, string description)
        {
            using (DbConnection connection = new BaseDBManager().GetConnection())
            {
                connection.Open();
                using (DbCommand command = connection.CreateDefaultCommand())
                {
                    command.CommandText = "INSERT INTO WorkType (Id, Description) SELECT @Id, @Description WHERE NOT EXISTS (SELECT 1 FROM WorkType WHERE Id = @Id)";
                    DBUtilities.CreateParameter(command, "@Id", System.Data.DbType.Int32, (int)workType);
                    DBUtilities.CreateParameter(command, "@Description", System.Data.DbType.String, description);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
