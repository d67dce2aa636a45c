using System.ComponentModel;

namespace RENDALOR.Database.Comparator.Plugins
{
    /// <summary>
    /// Defines the interface for comparing two values based on one of the comparison types.
    /// </summary>
    [TypeConverter(typeof(ComparisonTypeStringConverter))]
    public enum ComparisonType
    {
        /// <summary>
        /// Left side is smaller than or equal to the right side.
        /// </summary>
        LessEqual,
        /// <summary>
        /// Left side is smaller than the right side
        /// </summary>
        Less,
        /// <summary>
        /// Left side is equal to the right side.
        /// </summary>
        Equal,
        /// <summary>
        /// Left side is not equal to the right side.
        /// </summary>
        NotEqual,
        /// <summary>
        /// Left side is greater than the right side.
        /// </summary>
        Greater,
        /// <summary>
        /// Left side is greater than or equal to the right side.
        /// </summary>
        GreaterEqual
    }

    /// <summary>
    /// Defines the execution point for a plugin.
    /// </summary>
    public enum ExecutionPoint
    {
        /// <summary>
        /// The plugins should only be executed once the pre-upgrade is started.
        /// </summary>
        Before,
        /// <summary>
        /// Plugins should be executed once the post-upgrade is started.
        /// </summary>
        After,
        /// <summary>
        /// Plugins that need to be executed for both scenarios.
        /// </summary>
        BeforeAndAfter,
        /// <summary>
        /// These plugins wont be executed unless they are marked for death.
        /// They are executed after a post-upgrade and only if the plugin is
        /// marked for death.
        /// </summary>
        AfterMarkedForDeath
    }

    /// <summary>
    /// Defines the types of plugins that can be utilized
    /// </summary>
    public enum PluginType
    {
        /// <summary>
        /// Plugins that work on the table level.
        /// </summary>
        Table,
        /// <summary>
        /// Plugins that work on the column level.
        /// </summary>
        Column,
        /// <summary>
        /// Plugins that work on the database level.
        /// </summary>
        Database
    }
}
