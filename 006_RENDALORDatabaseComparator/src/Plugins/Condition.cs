namespace RENDALOR.Database.Comparator.Plugins
{
    /// <summary>
    /// A condition a plugin needs before it runs: the evaluator (a type name of an
    /// IConditionEvaluator) compares what it looks at with Value.
    /// </summary>
    public class Condition
    {
        public Condition()
        {
            Evaluator = string.Empty;
            Comparison = ComparisonType.Equal;
            Value = string.Empty;
        }

        /// <summary>
        /// The type name of the IConditionEvaluator that decides this condition.
        /// </summary>
        public string Evaluator { get; set; }

        public ComparisonType Comparison { get; set; }

        public string Value { get; set; }
    }
}
