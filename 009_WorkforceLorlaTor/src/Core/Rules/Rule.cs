namespace Workforce.LorlaTor.Core.Rules
{
    /// <summary>
    /// A condition that a RuleEngine checks; Description says what is wrong when it fails.
    /// </summary>
    public abstract class Rule
    {
        protected Rule(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }

        public abstract bool Verify();
    }
}
