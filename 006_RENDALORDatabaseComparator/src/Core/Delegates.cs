using RENDALOR.Database.Comparator.Core;
using RENDALOR.Database.Comparator.Plugins;

namespace RENDALOR.Database.Comparator.Core
{
    /// <summary>
    /// Delegate signature for executing a plugin
    /// </summary>
    /// <param name="sender">sender of the event</param>
    /// <param name="plugin">the plugin to execute</param>
    public delegate void ExecutePlugin(object sender, SkeletonDbPlugin plugin);

    /// <summary>
    /// Column change event method signature.
    /// </summary>
    /// <param name="sender">the sender of the event.</param>
    /// <param name="column">the column to use to replicate the change.</param>
    /// <returns>the resulting statement.</returns>
    public delegate string ColumnChangeEvent(object sender, DbColumn column);

    /// <summary>
    /// Table change event method signature.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="table">The table to use to replicate the change.</param>
    /// <returns>the resulting statement.</returns>
    public delegate string TableChangeEvent(object sender, DbTable table);

    /// <summary>
    /// Index change event method signature.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="index">The index to use to replicate the change.</param>
    /// <returns>the resulting statement.</returns>
    public delegate string IndexChangeEvent(object sender, DbIndex index);

    /// <summary>
    /// Constraint chagne event method signature.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="constraint">The constraint to use to replicate the change.</param>
    /// <returns>the resulting statement.</returns>
    public delegate string ConstraintChangeEvent(object sender, DbConstraint constraint);
}
