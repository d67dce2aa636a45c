using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// A plain code (duty, reason, state, ...) from a code list.
    /// </summary>
    public class BaseCode : ICode
    {
        public BaseCode()
        {
            Clear();
        }

        public Guid Id { get; set; }

        public string Description { get; set; }

        public bool IsStatic { get; set; }

        public bool IsNoLongerUsed { get; set; }

        public void Clear()
        {
            Id = Guid.Empty;
            Description = string.Empty;
            IsStatic = false;
            IsNoLongerUsed = false;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override string ToString()
        {
            return Description;
        }
    }
}
