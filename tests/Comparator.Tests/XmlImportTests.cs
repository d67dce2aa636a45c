using System;
using System.IO;
using System.Linq;
using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Plugins;
using RENDALOR.Database.Comparator.Xml;
using Xunit;

namespace Comparator.Tests
{
    /// <summary>
    /// A table plugin as plugins.xml names one.
    /// </summary>
    public class StaffCleanupPlugin : SkeletonDbPlugin
    {
        public StaffCleanupPlugin()
        {
            PluginType = PluginType.Table;
        }

        public bool Initialised { get; private set; }

        public override void Init()
        {
            Initialised = true;
        }

        public override string Execute(object sender)
        {
            return "DELETE FROM [" + Options["CurrentTable"] + "] WHERE [Name] = ''";
        }
    }

    /// <summary>
    /// A database plugin as plugins.xml names one.
    /// </summary>
    public class ReindexPlugin : SkeletonDbPlugin
    {
        public override string Execute(object sender)
        {
            return "EXEC sp_updatestats";
        }
    }

    public class XmlImportTests : IDisposable
    {
        private readonly string m_file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(m_file);
        }

        [Fact]
        public void PluginsXmlGivesPluginsWithTheirMappingsOptionsAndConditions()
        {
            File.WriteAllText(m_file,
                "<InstallationPackage>" +
                "  <!-- run order as listed -->" +
                "  <Plugins>" +
                "    <Plugin name=\"Comparator.Tests.StaffCleanupPlugin, Comparator.Tests\" executionpoint=\"BeforeAndAfter\" alias=\"StaffCleanup\" isexecutionrecorded=\"false\">" +
                "      <Mapping key=\"Staff\" value=\"1\" />" +
                "      <Option name=\"BatchSize\" value=\"500\" />" +
                "      <Condition evaluator=\"Workforce.VersionEvaluator, Workforce\" comparison=\"&gt;=\" value=\"3.2\" />" +
                "    </Plugin>" +
                "    <Plugin name=\"Comparator.Tests.ReindexPlugin, Comparator.Tests\" executionpoint=\"AfterMarkedForDeath\" />" +
                "  </Plugins>" +
                "</InstallationPackage>");

            PluginList plugins = new PluginXMLImporter().DoImport(m_file);

            Assert.Equal(2, plugins.Count);
            var cleanup = Assert.IsType<StaffCleanupPlugin>(plugins[0]);
            Assert.True(cleanup.Initialised);
            Assert.Equal(ExecutionPoint.BeforeAndAfter, cleanup.ExecutionPoint);
            Assert.Equal("StaffCleanup", cleanup.Alias);
            Assert.False(cleanup.IsExecutionRecorded);
            Assert.Equal("1", cleanup.Mappings["STAFF"]);
            Assert.Null(cleanup.Mappings["Roster"]);
            Assert.Equal("500", cleanup.Options["BatchSize"]);
            Condition condition = Assert.Single(cleanup.Conditions);
            Assert.Equal("Workforce.VersionEvaluator, Workforce", condition.Evaluator);
            Assert.Equal(ComparisonType.GreaterEqual, condition.Comparison);
            Assert.Equal("3.2", condition.Value);

            var reindex = Assert.IsType<ReindexPlugin>(plugins[1]);
            Assert.True(reindex.IsExecutionRecorded);

            // What DatabaseInstaller asks for at each point of an install.
            Assert.Same(cleanup, Assert.Single(plugins.Plugins(PluginType.Table, ExecutionPoint.Before)));
            Assert.Same(cleanup, Assert.Single(plugins.Plugins(PluginType.Table, ExecutionPoint.After)));
            Assert.Empty(plugins.Plugins(PluginType.Database, ExecutionPoint.After));
            Assert.Same(reindex, Assert.Single(plugins.Plugins(PluginType.Database, ExecutionPoint.AfterMarkedForDeath)));
        }

        [Fact]
        public void ExternalFilesXmlGivesFileListsByType()
        {
            File.WriteAllText(m_file,
                "<ExternalFiles>" +
                "  <FileList type=\"StoredProcs\" basedir=\"StoredProcs\">" +
                "    <File name=\"GetRosterWeek.sql\">" +
                "      <Version>3.2.1</Version>" +
                "      <Date>2015-03-01</Date>" +
                "      <Author>wfm</Author>" +
                "      <Purpose>Roster for one week</Purpose>" +
                "    </File>" +
                "    <!-- kept in order -->" +
                "    <File name=\"SaveUserMessage.sql\" />" +
                "  </FileList>" +
                "  <FileList type=\"Functions\" basedir=\"Functions\">" +
                "    <File name=\"RetrieveItemCode.sql\" neverdrop=\"true\" />" +
                "  </FileList>" +
                "</ExternalFiles>");

            ExternalFiles files = new ExternalFileXMLImporter().DoImport(m_file);

            Assert.Equal(2, files.Count);
            SQLFileList procs = files[0];
            Assert.Equal(SQLFileType.StoredProcedure, procs.FileType);
            Assert.Equal("StoredProcs", procs.BaseDirectory);
            Assert.Equal(new[] { "GetRosterWeek", "SaveUserMessage" }, procs.Select(o => o.SQLObjectName));
            SQLFile first = procs.File(0);
            Assert.Equal("GetRosterWeek.sql", first.Name);
            Assert.Equal("3.2.1", first.Version);
            Assert.Equal(new DateTime(2015, 3, 1), first.Date);
            Assert.Equal("wfm", first.Author);
            Assert.Equal("Roster for one week", first.Purpose);
            Assert.False(first.NeverDrop);

            SQLFileList functions = files[1];
            Assert.Equal(SQLFileType.Function, functions.FileType);
            Assert.True(functions.File(0).NeverDrop);
            Assert.Equal("RetrieveItemCode", functions.File(0).SQLObjectName);
        }
    }
}
