using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace RENDALOR.Database.Comparator.Plugins
{
    /// <summary>
    /// The base of every database plugin that plugins.xml names. DatabaseInstaller runs a plugin at
    /// its execution point, for a table plugin only on the tables in its mappings, and executes the
    /// SQL text it returns line by line.
    /// </summary>
    public abstract class SkeletonDbPlugin
    {
        protected SkeletonDbPlugin()
        {
            Name = GetType().Name;
            Alias = string.Empty;
            ConnectionString = string.Empty;
            PluginType = PluginType.Database;
            ExecutionPoint = ExecutionPoint.After;
            IsExecutionRecorded = true;
            Conditions = new Collection<Condition>();
            Mappings = new NameValueCollection();
            Options = new NameValueCollection();
        }

        public string Name { get; protected set; }
        public string Alias { get; set; }
        public PluginType PluginType { get; protected set; }
        public ExecutionPoint ExecutionPoint { get; set; }
        public bool IsExecutionRecorded { get; set; }
        public bool TestMode { get; set; }
        public string ConnectionString { get; private set; }

        public Collection<Condition> Conditions { get; private set; }

        /// <summary>
        /// Table names (any case) that a table plugin runs for.
        /// </summary>
        public NameValueCollection Mappings { get; private set; }

        /// <summary>
        /// Settings from plugins.xml; the installer adds CurrentTable for table plugins.
        /// </summary>
        public NameValueCollection Options { get; private set; }

        /// <summary>
        /// Called once the plugin is created from plugins.xml.
        /// </summary>
        public virtual void Init()
        {
        }

        public virtual void Setup(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// Does the plugin's work and returns the SQL to execute, one statement per line.
        /// </summary>
        public abstract string Execute(object sender);
    }
}
