using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using RENDALOR.Configuration;
using Xunit;

namespace Base.Tests
{
    public class ConfigurationTests
    {
        [Fact]
        public void IniFileIsSavedAndLoadedBack()
        {
            string path = Path.Combine(Path.GetTempPath(), "base-tests-" + Guid.NewGuid().ToString("N"), "connection.ini");
            try
            {
                var ini = new IniConfiguration();
                ini.Filename = path;
                ini.AddProperty("Database.Server", "db01");
                ini.AddProperty("Database.Name", "Workforce");
                ini.AddProperty("Options.Sites", "1, 2");
                ini.AddProperty("Options.Note", "closed; see #4");
                ini.Save();

                string text = File.ReadAllText(path);
                Assert.Contains("[Database]", text);
                Assert.Contains("Server = db01", text);
                Assert.Contains("Note = \"closed; see #4\"", text);

                var loaded = new IniConfiguration(path);
                Assert.Equal(new[] { "Database", "Options" }, loaded.Sections.ToArray());
                Assert.Equal("db01", loaded.GetString("Database.Server"));
                Assert.Equal("Workforce", loaded.GetString("Database.Name"));
                Assert.Equal(new[] { "1", "2" }, loaded.GetStringArray("Options.Sites"));
                Assert.Equal("closed; see #4", loaded.GetString("Options.Note"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(path), true);
            }
        }

        [Fact]
        public void CompositeLooksUpAddedConfigurationsInOrderThenInMemory()
        {
            var first = new BaseConfiguration();
            first.AddProperty("colour", "red");
            var second = new BaseConfiguration();
            second.AddProperty("colour", "blue");
            second.AddProperty("size", "L");

            var composite = new CompositeConfiguration();
            composite.AddProperty("colour", "green");
            composite.AddProperty("shape", "round");
            composite.AddConfiguration(first);
            composite.AddConfiguration(second);

            Assert.Equal(3, composite.NumberOfConfigurations);
            Assert.Equal("red", composite.GetString("colour"));
            Assert.Equal("L", composite.GetString("size"));
            Assert.Equal("round", composite.GetString("shape"));
            Assert.Equal(new object[] { "red", "blue", "green" }, composite.GetList("colour").Cast<object>().ToArray());
            Assert.Equal(new[] { "colour", "shape", "size" }, composite.GetKeys().OrderBy(k => k).ToArray());

            composite.RemoveConfiguration(first);
            Assert.Equal("blue", composite.GetString("colour"));
        }

        [Fact]
        public void SubsetShowsAndChangesKeysUnderAPrefix()
        {
            var config = new BaseConfiguration();
            config.AddProperty("Warning.Late", "15");
            config.AddProperty("Warning.Early", "5");
            config.AddProperty("WarningX.Other", "1");
            config.AddProperty("Other", "x");

            IConfiguration warning = config.Subset("Warning");

            Assert.Equal(new[] { "Early", "Late" }, warning.GetKeys().OrderBy(k => k).ToArray());
            Assert.Equal(15, warning.GetInt("Late"));
            Assert.False(warning.ContainsKey("Other"));

            warning.SetProperty("Late", "20");
            warning.AddProperty("Absent", "1");

            Assert.Equal("20", config.GetString("Warning.Late"));
            Assert.True(config.GetBoolean("Warning.Absent", false));
            Assert.Equal(3, warning.GetKeys().Count());
        }

        [Fact]
        public void RegistryConfigurationStoresValuesUnderItsKey()
        {
            string location = @"Software\RENDALOR.BaseTests." + Guid.NewGuid().ToString("N");
            try
            {
                var config = new RegistryConfiguration(Registry.CurrentUser, location);
                Assert.True(config.IsEmpty());

                config.SetProperty("LastExport", "2024-07-07");
                config.AddProperty("BatchNo", 42);

                var reread = new RegistryConfiguration(Registry.CurrentUser, location);
                Assert.Equal(new[] { "BatchNo", "LastExport" }, reread.GetKeys().OrderBy(k => k).ToArray());
                Assert.Equal("2024-07-07", reread.GetString("LastExport"));
                Assert.Equal(42, reread.GetInt("BatchNo"));

                reread.ClearProperty("LastExport");
                Assert.False(config.ContainsKey("LastExport"));
                Assert.Null(config.GetString("LastExport"));
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(location, false);
            }
        }
    }
}
