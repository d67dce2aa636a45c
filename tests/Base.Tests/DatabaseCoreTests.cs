using System;
using System.Data;
using System.Data.Odbc;
using System.Data.SqlClient;
using RENDALOR.Database.Core;
using Xunit;

namespace Base.Tests
{
    public class DatabaseCoreTests
    {
        [Fact]
        public void ConnectionComesFromTheProviderFactoryOfTheManagersSettings()
        {
            string oldProvider = BaseDBManager.GlobalProvider;
            string oldConnection = BaseDBManager.GlobalConnectionString;
            try
            {
                BaseDBManager.GlobalProvider = "System.Data.SqlClient";
                BaseDBManager.GlobalConnectionString = "Data Source=db01;Initial Catalog=Workforce;User ID=wfm;Password=secret";

                using (var conn = new BaseDBManager().GetConnection())
                {
                    var sql = Assert.IsType<SqlConnection>(conn);
                    Assert.Equal(ConnectionState.Closed, sql.State);
                    Assert.Equal("Workforce", sql.Database);
                    Assert.Equal("db01", sql.DataSource);
                }

                var odbc = new BaseDBManager("Driver={PostgreSQL};Server=127.0.0.1", "System.Data.Odbc");
                using (var conn = odbc.GetConnection())
                {
                    Assert.IsType<OdbcConnection>(conn);
                    Assert.Equal("Driver={PostgreSQL};Server=127.0.0.1", conn.ConnectionString);
                }

                BaseDBManager.GlobalConnectionString = string.Empty;
                Assert.Throws<ArgumentException>(() => new BaseDBManager().GetConnection());
                Assert.Throws<ArgumentException>(() => new BaseDBManager("Server=db01;Database"));
            }
            finally
            {
                BaseDBManager.GlobalProvider = oldProvider;
                BaseDBManager.GlobalConnectionString = oldConnection;
            }
        }

        [Fact]
        public void ConnectionInfoParsesAndRebuildsConnectionStrings()
        {
            using (var info = new ConnectionInfo())
            {
                info.Parse("Data Source=db01\\SQL2019;Initial Catalog=Workforce;Integrated Security=SSPI;Application Name=WFM;Connect Timeout=30;Pooling=TRUE;Bogus=1");

                Assert.Equal("db01", info.DataSourceServer);
                Assert.Equal("Workforce", info.InitialCatalog);
                Assert.Equal(ConnectionInfo.IntegratedSecurityArgument.SSPI, info.IntegratedSecurity);
                Assert.Equal(30, info.ConnectTimeout);
                Assert.Equal("Application Name=WFM;Connect Timeout=30;Data Source=db01\\SQL2019;Initial Catalog=Workforce;Integrated Security=sspi;Pooling=true;", info.ToString());
            }

            using (var info = new ConnectionInfo())
            {
                info.Parse("Server=db02,1433;Database=Payroll;Uid=sa;Pwd=a==b");
                Assert.Equal("a==b", info.Pwd);
                Assert.Equal("Server=db02,1433;Database=Payroll;Pwd=a==b;Uid=sa;", info.ToString());

                // Later settings are merged in, and the first synonym of each group wins.
                info.Parse("Data Source=(local);User ID=wfm");
                info.Password = "secret";
                Assert.Equal("127.0.0.1", info.DataSourceServer);
                Assert.Equal("Data Source=(local);Database=Payroll;Password=secret;User ID=wfm;", info.ToString());
            }
        }
    }
}
