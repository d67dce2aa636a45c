using System.Collections.Generic;
using System.Linq;

namespace RENDALOR.Database.Comparator.Plugins
{
    public class PluginList : List<SkeletonDbPlugin>
    {
        /// <summary>
        /// The plugins of a type that run at an execution point; BeforeAndAfter plugins run at both.
        /// </summary>
        public IEnumerable<SkeletonDbPlugin> Plugins(PluginType pluginType, ExecutionPoint executionPoint)
        {
            return this.Where(o => o.PluginType == pluginType &&
                (o.ExecutionPoint == executionPoint ||
                 (o.ExecutionPoint == ExecutionPoint.BeforeAndAfter && (executionPoint == ExecutionPoint.Before || executionPoint == ExecutionPoint.After))))
                .ToList();
        }
    }
}
