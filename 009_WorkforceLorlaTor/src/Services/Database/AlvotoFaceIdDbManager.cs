using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using System.Data.Common;

namespace Workforce.LorlaTor.Services.Database
{
	/// <summary>
	/// Access class to manage AlvotoFaceId
	/// </summary>
	public class AlvotoFaceIdDbManager : BaseDBManager, IAlvotoFaceIdManager
	{
		/// <summary>
		/// Column list for use in SELECT queries with joining to other tables where the column names may not be unique.
		/// Use ColumnSelectList("aliasName", Columns) in the SELECT clause of the SQL.
		/// </summary>
		public static readonly string Columns = @"FaceId, AlvotoFaceId.EmployeeId AS AFI_EmployeeId, AlvotoFaceId.GroupId AS AFI_GroupId, Authority, FaceData1, FaceData2, 
            FaceData3, FaceData4, FaceData5, FaceData6, FaceData7, FaceData8, FaceData9, FaceData10, FaceData11, FaceData12, FaceData13, FaceData14, FaceData15, FaceData16, 
            FaceData17, FaceData18";

		private IEmployeeManager m_employeeManager = null;

		#region Constructors

		/// <summary>
		/// Default Class Constructor, uses a default connection string
		/// </summary>
		public AlvotoFaceIdDbManager(IEmployeeManager employeeManager)
		{
			this.InitialiseDatabaseAccess(employeeManager);
		}

		/// <summary>
		/// Overloaded Class Constructor
		/// </summary>
		/// <param name="connectionString">Database connection string to use rather than default option</param>
		public AlvotoFaceIdDbManager(IEmployeeManager employeeManager, string connectionString) : base (connectionString)
		{
			this.InitialiseDatabaseAccess(employeeManager);
		}

        private void InitialiseDatabaseAccess(IEmployeeManager employeeManager)
        {
            if (employeeManager == null)
                throw new ArgumentNullException("employeeManager");

            this.m_employeeManager = employeeManager;
        }
        #endregion

		#region Read Methods

		/// <summary>
		/// Static method that reads and converts a dataset row into a populated AlvotoFaceIdEmployee instance
		/// </summary>
		/// <param name="reader">Dataset object containing StoredProcedure row to read</param>
		/// <returns>Populated AlvotoFaceIdEmployee instance representing the alvoto Face Id settings</returns>
		public static AlvotoFaceIdEmployee ReadCurrentFaceData(DbDataReader reader)
		{
			AlvotoFaceIdEmployee afi = new AlvotoFaceIdEmployee();

			afi.FaceId	  = DBUtilities.ValueAsInt(reader, "FaceId");
			afi.GroupId	  = DBUtilities.ValueAsUniqueIdentifier(reader, "AFI_GroupId");
			afi.Authority = DBUtilities.ValueAsInt(reader, "Authority");
			afi.Employee  = EmployeeDbManager.ReadCurrentDBEmployee("emp", reader);

			for (int i = 0; i < AlvotoFaceIdEmployee.FaceDataImageCount; i++)
				afi.FaceData[i] = DBUtilities.ValueAsString(reader, "FaceData" + (i + 1).ToString(CultureInfo.InvariantCulture));
            
			return afi;
		}
        /// <summary>
        /// Returns the face id and authority of the employee, or an empty dictionary when none is stored
        /// </summary>
        /// <param name="employeeId">Employee Id</param>
        /// <returns>Face Id</returns>
        public Dictionary<string, int> RetrieveFaceId(Guid employeeId)
        {
            Dictionary<string, int> employeeValues = new Dictionary<string, int>(2);
            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = @"SELECT FaceID, Authority FROM AlvotoFaceId WHERE EmployeeId = @EmployeeId";

                        cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);

                        using (DbDataReader reader = cmd.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                employeeValues.Add("faceid", DBUtilities.ValueAsInt(reader, "FaceId", 0));
                                employeeValues.Add("authority", DBUtilities.ValueAsInt(reader, "Authority", 0));
                            }
                        }
                    }
                }
                finally
                {
                    conn.Close();
                }
            }
            return employeeValues;
            
        }

		/// <summary>
		/// Loads AlvotoFaceId Employee Data from the database for the given face id
		/// </summary>
		/// <param name="faceId">Face id to get data for</param>
		/// <returns>Populated AlvotoFaceIdEmployee instance representing the alvoto Face Id settings</returns>
		public AlvotoFaceIdEmployee Retrieve(int faceId)
		{
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{
						cmd.CommandText = "SELECT " + Columns + ", " + StringUtilities.ColumnSelectList("emp", EmployeeDbManager.Columns) + @" FROM AlvotoFaceId
                                           INNER JOIN Employee emp 
                                           ON AlvotoFaceId.EmployeeId = emp.Id 
                                           AND AlvotoFaceId.GroupId = emp.GroupId
                                           WHERE AlvotoFaceId.FaceId = @FaceId";

						cmd.CreateParameter("@FaceId", DbType.Int32, faceId);

				        using (DbDataReader reader = cmd.ExecuteReader())
				        {
				            if (reader.Read())
				                return ReadCurrentFaceData(reader);
				        }
					}
				}
				finally
				{
					conn.Close();
				}
			}

			return null;
		}
		
        /// <summary>
		/// Loads AlvotoFaceId Employee Data from the database for the given employee id
		/// </summary>
		/// <param name="employeeId">employeeId Id to get data for</param>
		/// <returns>Populated AlvotoFaceIdEmployee instance representing the alvoto Face Id settings</returns>
		public AlvotoFaceIdEmployee Retrieve(Guid employeeId)
		{
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{
						cmd.CommandText = "SELECT " + Columns + ", " + StringUtilities.ColumnSelectList("emp", EmployeeDbManager.Columns) + @" FROM AlvotoFaceId
                                           INNER JOIN Employee emp 
                                           ON AlvotoFaceId.EmployeeId = emp.Id 
                                           AND AlvotoFaceId.GroupId = emp.GroupId
                                           WHERE AlvotoFaceId.EmployeeId = @EmployeeId";

						cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);

				        using (DbDataReader reader = cmd.ExecuteReader())
				        {
				            if (reader.Read())
				                return ReadCurrentFaceData(reader);
				        }
					}
				}
				finally
				{
					conn.Close();
				}
			}

			return null;
		}
		
        /// <summary>
		/// Loads all Employee Data with Face Id information from the database for the given Group Id
		/// </summary>
		/// <param name="groupId">Group id to get data for</param>
		/// <returns>List of AlvotoFaceIdEmployee instances representing all employees within the specified group</returns>
		public IEnumerable<AlvotoFaceIdEmployee> RetrieveList(Guid groupId)
		{
			List<AlvotoFaceIdEmployee> records = new List<AlvotoFaceIdEmployee>();
			
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{
						cmd.CommandText = "SELECT " + Columns + ", " + StringUtilities.ColumnSelectList("emp", EmployeeDbManager.Columns) + @" FROM AlvotoFaceId
                                           INNER JOIN Employee emp 
                                           ON AlvotoFaceId.EmployeeId = emp.Id 
                                           AND AlvotoFaceId.GroupId = emp.GroupId
                                           WHERE AlvotoFaceId.GroupId = @GroupId";

						cmd.CreateParameter("@GroupId", DbType.Guid, groupId);

				        using (DbDataReader reader = cmd.ExecuteReader())
				        {
				            while (reader.Read())
								records.Add(ReadCurrentFaceData(reader));
				        }
					}
				}
				finally
				{
					conn.Close();
				}
			}

			return records;
		}
		
		/// <summary>
		/// Get next FaceId.
		/// </summary>
		/// <example>
		/// If MAX(FaceId) from from database is 255, this method returns 256
		/// </example>
		/// <returns>FaceId</returns>
		public int NextFaceId()
		{
			int nextFaceId = 0;

			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{
						cmd.CommandText = "SELECT COALESCE(MAX(FaceId), 0)+1 FROM AlvotoFaceId";

						nextFaceId = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture);
					}
				}
				finally
				{
					conn.Close();
				}
			}

			return nextFaceId;
		}

        /// <summary>
		/// Checks if an employee exists in the table by EmployeeId
		/// </summary>
        /// <param name="employeeId">employee Id to check for</param>
        /// <returns>Boolean value denoting if an employee record with a given employeeId exists</returns>
        public bool Exists(Guid employeeId)
        {
            bool exists = false;

            using (DbConnection conn = this.GetConnection())
            {
                conn.Open();

                try
                {
                    using (DbCommand cmd = conn.CreateDefaultCommand())
                    {
                        cmd.CommandText = "SELECT COUNT(*) FROM AlvotoFaceId WHERE EmployeeId = @EmployeeId";

                        cmd.CreateParameter("@EmployeeId", DbType.Guid, employeeId);

                        exists = Convert.ToInt32(cmd.ExecuteScalar(), CultureInfo.InvariantCulture) > 0;
                    }
                }
                finally
                {
                    conn.Close();
                }
            }

            return exists;
        }

        /// <summary>
        /// One functionality to update or create an EmployeeFace ID
        /// </summary>
        /// <param name="employee"></param>
        public void Save(AlvotoFaceIdEmployee employee)
        {
            if (this.Exists(employee.Employee.Id))
            {
                Update(employee);
            }
            else
            {
                Create(employee);
            }
        }

		/// <summary>
		/// Delete an employee face id info out of the table
		/// </summary>
		/// <param name="employee">employee to delete</param>
		public void Delete(AlvotoFaceIdEmployee employee)
		{
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{	// for this table we have multiple primary keys so we strinctly just want to select on the primary one
						cmd.CommandText = "DELETE FROM AlvotoFaceId WHERE FaceId = @FaceId";
						
                        cmd.CreateParameter("@FaceId", DbType.Int32, employee.FaceId);
                        
                        cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}
		
		/// <summary>
		/// Update existing face data entry
		/// </summary>
		/// <param name="employee">AlvotoFaceIdEmployee with updated data</param>
		private void Update(AlvotoFaceIdEmployee employee)
		{
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{
						cmd.CommandText = @"UPDATE AlvotoFaceId SET 
                                                Authority = @Authority,
                                                FaceData1 = @FaceData0,
                                                FaceData2 = @FaceData1,
                                                FaceData3 = @FaceData2,
                                                FaceData4 = @FaceData3,
                                                FaceData5 = @FaceData4,
                                                FaceData6 = @FaceData5,
                                                FaceData7 = @FaceData6,
                                                FaceData8 = @FaceData7,
                                                FaceData9 = @FaceData8,
                                                FaceData10 = @FaceData9,
                                                FaceData11 = @FaceData10,
                                                FaceData12 = @FaceData11,
                                                FaceData13 = @FaceData12,
                                                FaceData14 = @FaceData13,
                                                FaceData15 = @FaceData14,
                                                FaceData16 = @FaceData15,
                                                FaceData17 = @FaceData16,
                                                FaceData18 = @FaceData17 ";
		                cmd.CreateParameter("@Authority", DbType.Int32, employee.Authority);
		                if(employee.FaceId > 0)
		                {
                            cmd.CommandText += @"WHERE FaceId = @FaceId";
                            cmd.CreateParameter("@FaceId", DbType.Int32, employee.FaceId);
		                }
		                else
		                {
                            cmd.CommandText += @"WHERE EmployeeId = @EmployeeId";
                            cmd.CreateParameter("@EmployeeId", DbType.Guid, employee.Employee.Id);
		                }


                        for (int i = 0; i < AlvotoFaceIdEmployee.FaceDataImageCount; i++)
                            cmd.CreateParameter("@FaceData" + i.ToString(CultureInfo.InvariantCulture), DbType.String, employee.FaceData[i]);
                        

                        cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Create new employee face data entry
		/// </summary>
		/// <param name="employee">AlvotoFaceIdEmployee with data to create</param>
		private void Create(AlvotoFaceIdEmployee employee)
		{
			using (DbConnection conn = this.GetConnection())
			{
				conn.Open();

				try
				{
					using (DbCommand cmd = conn.CreateDefaultCommand())
					{
						cmd.CommandText = @"INSERT INTO AlvotoFaceId 
                                            ( 
                                                FaceId, EmployeeId, GroupId, Authority, FaceData1, FaceData2, FaceData3, FaceData4, FaceData5, FaceData6, FaceData7, FaceData8,
                                                FaceData9, FaceData10, FaceData11, FaceData12, FaceData13, FaceData14, FaceData15, FaceData16, FaceData17, FaceData18
                                            ) 
                                            VALUES 
                                            (
                                                @FaceId, @EmployeeId, @GroupId, @Authority, @FaceData0, @FaceData1, @FaceData2, @FaceData3, @FaceData4, @FaceData5, @FaceData6, @FaceData7, 
                                                @FaceData8, @FaceData9, @FaceData10, @FaceData11, @FaceData12, @FaceData13, @FaceData14, @FaceData15, @FaceData16, @FaceData17
                                            )";

						
						cmd.CreateParameter("@FaceId", DbType.Int32, employee.FaceId);
						cmd.CreateParameter("@EmployeeId", DbType.Guid, employee.Employee.Id);
						cmd.CreateParameter("@GroupId", DbType.Guid, employee.GroupId);
						cmd.CreateParameter("@Authority", DbType.Int32, employee.Authority);

                        for (int i = 0; i < AlvotoFaceIdEmployee.FaceDataImageCount; i++)
                            cmd.CreateParameter("@FaceData" + i.ToString(CultureInfo.InvariantCulture), DbType.String, employee.FaceData[i]);

					    cmd.ExecuteNonQuery();
					}
				}
				finally
				{
					conn.Close();
				}
			}
		}
		#endregion
	}
}
