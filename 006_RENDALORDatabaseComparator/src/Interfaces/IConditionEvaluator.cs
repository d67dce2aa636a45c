using System;
using RENDALOR.Database.Comparator.Plugins;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the interface for a condition evaluator.
    /// </summary>
    public interface IConditionEvaluator
    {
        /// <summary>
        /// Determines if the evaluator can evaluate the specific condition.
        /// </summary>
        /// <param name="condition">the condition to evaluate.</param>
        /// <returns>true if the condition can be evaluated by this evaluator.</returns>
        bool IsValidFor(Condition condition);

        /// <summary>
        /// Setup the condition evaluator.
        /// </summary>
        /// <param name="connectionString">the target database.</param>
        /// <param name="provider">the database provider.</param>
        void Setup(string connectionString, Type provider);
    }
}
