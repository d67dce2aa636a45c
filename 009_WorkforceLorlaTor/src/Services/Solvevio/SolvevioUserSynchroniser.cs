/*
 * Writes one workforce employee into the Solvevio Users table and returns the matching
 * point-of-sale user record. Synchronise picks the path. If the employee has no linked
 * point-of-sale user, it picks a free short name with Exists, inserts a row through DbInsert and
 * records the new user through the user manager. Otherwise it updates the existing row through
 * DbUpdate. DbInsert first calls ThisSiteId and NextUserId. Each helper opens and closes its own
 * connection, so these steps do not run in a single transaction.
 */
using System;
using System.Data;
using System.Data.Common;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Database.Core;
using RENDALOR.Security;

namespace Workforce.LorlaTor.Services.Solvevio
{
    /// <summary>
    /// Synchronises new employees with the POS
    /// </summary>
    public class SolvevioUserSynchroniser : BaseDBManager, IUserSynchronisationInterface
    {
        private IPointOfSaleUserManager m_userManager;
        
        /// <summary>
        /// Initialises a new instance of the <see cref="SolvevioUserSynchroniser"/> class.
        /// </summary>
        public SolvevioUserSynchroniser(string connectionString, IPointOfSaleUserManager userManager)
            : base(connectionString)
        {
            if (userManager == null) throw new ArgumentNullException("userManager");
            m_userManager = userManager;
        }

        private int NextUserId()
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        // COALESCE makes an empty Users table give 1. Otherwise the result is the
                        // highest UserId plus one, for example 42 when the largest is 41.
                        command.CommandText = "SELECT COALESCE(MAX(UserId),0)+1 FROM Users";
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                return reader.GetInt32(0);
                            }
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            // Reached only if the query returns no row. An aggregate query without GROUP BY still
            // returns one row, so the value above is the usual result.
            return 0;
        }

        private int ThisSiteId()
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "SELECT ThisSiteId FROM Company WHERE CompanyId=1";
                        // ExecuteScalar returns null when no Company row has CompanyId 1, and
                        // Convert.ToInt32 turns null into 0. A DBNull value would throw instead.
                        return Convert.ToInt32(command.ExecuteScalar());
					}
				}
				finally
                {
                    connection.Close();
                }
            }

        }


        /// <summary>
        /// Overwrites the name, phone numbers and Active flag of the row with this UserId.
        /// ShortName and SiteId keep the values written when the row was inserted.
        /// </summary>
        private void DbUpdate(int userId, Employee employee)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"UPDATE Users SET Surname=@Surname, FirstName=@FirstName, 
                                                             MobilePhone=@MobilePhone,
                                                             HomePhone=@HomePhone,
                                                            Active=@Active
                                            WHERE UserId=@UserId";
                        DBUtilities.CreateParameter(command, "@UserId", DbType.Int32, userId);
                        DBUtilities.CreateParameter(command, "@Surname", DbType.String, employee.LastName);
                        DBUtilities.CreateParameter(command, "@FirstName", DbType.String, employee.FirstName);
                        DBUtilities.CreateParameter(command, "@MobilePhone", DbType.String, employee.MobilePhone);
                        DBUtilities.CreateParameter(command, "@HomePhone", DbType.String, employee.HomePhone);
                        // Any status other than Terminated counts as active, so a terminated
                        // employee stays in Users with Active false.
                        DBUtilities.CreateParameter(command, "@Active", DbType.Boolean, employee.EmployeeStatusCode != EmploymentStatus.Terminated);
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns true when at least one Users row has exactly this ShortName. Only the first row
        /// is read.
        /// </summary>
        private bool Exists(string shortname)
        {
            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = "SELECT UserId FROM Users WHERE ShortName=@Name";
                        DBUtilities.CreateParameter(command, "@Name", DbType.String, shortname);
                        using (DbDataReader reader = command.ExecuteReader())
                        {
                            return (reader.Read());
                        }
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }


        private int DbInsert(string shortName, Employee employee)
        {
            // Both values are read on their own connections before the insert opens its
            // connection. The new UserId is computed separately from the INSERT, not inside the
            // same statement.
            int siteId = ThisSiteId();
            int userId = NextUserId();

            using (DbConnection connection = GetConnection())
            {
                connection.Open();
                try
                {
                    using (DbCommand command = DBUtilities.CreateDefaultCommand(connection))
                    {
                        command.CommandText = @"INSERT INTO Users(UserId,ShortName,Surname,FirstName,WorkPhone,MobilePhone,HomePhone,SiteId,Active
                                                ) VALUES (
                                                @UserId,@ShortName,@Surname,@FirstName,@WorkPhone,@MobilePhone,@HomePhone,@SiteId,@Active)";
                        DBUtilities.CreateParameter(command, "@UserId", DbType.Int32, userId);
                        DBUtilities.CreateParameter(command, "@ShortName", DbType.String, shortName);
                        DBUtilities.CreateParameter(command, "@Surname", DbType.String, employee.LastName);
                        DBUtilities.CreateParameter(command, "@FirstName", DbType.String, employee.FirstName);
						// WorkPhone is always inserted as an empty string, and DbUpdate never
						// changes it later.
						DBUtilities.CreateParameter(command, "@WorkPhone", DbType.String, string.Empty);
						DBUtilities.CreateParameter(command, "@MobilePhone", DbType.String, employee.MobilePhone);
                        DBUtilities.CreateParameter(command, "@HomePhone", DbType.String, employee.HomePhone);
                        DBUtilities.CreateParameter(command, "@SiteId", DbType.Int32, siteId);
                        DBUtilities.CreateParameter(command, "@Active", DbType.Boolean, (employee.EmployeeStatusCode != EmploymentStatus.Terminated));
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }

            return userId;
        }


        /// <summary>
        /// Synchronise the specified employee.
        /// </summary>
        /// <param name="employee">The employee.</param>
        /// <returns>The created or updated pos user</returns>
        public PointOfSaleUser Synchronise(Employee employee)
        {
            // Reads employee.PointOfSaleUser.Id, so neither the employee nor its PointOfSaleUser
            // may be null.
            PointOfSaleUser user = new PointOfSaleUser();
		    
			// An empty Guid means no point-of-sale user has been linked yet, so a new Users row is
			// created.
			if (employee.PointOfSaleUser.Id == Guid.Empty)
            {
            		int n = 1;
                user.ShortName = employee.FirstName;

                // Adds an increasing suffix until the name is free. For example, if "Ann" and
                // "Ann_1" exist, the name becomes "Ann_2".
                while (Exists(user.ShortName))
                {
                    user.ShortName = employee.FirstName + "_" + n;
                    n++;
                }

                // The UserId returned by DbInsert is the one written to the Solvevio row, so the
                // workforce record and the Users row share that id.
                user.UserId = DbInsert(user.ShortName, employee);

                // Create pos user
                m_userManager.Create(user);
            }
            else
            {
                // Update
                user = (PointOfSaleUser)employee.PointOfSaleUser.Clone();
                // The update uses the UserId from the clone of the linked record. The user
                // returned is that clone, and it is not saved through the user manager.
                DbUpdate(user.UserId, employee);
            }

            return user;
        }
    }
}
