using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// An option of a tracking category.
    /// </summary>
    public class TrackingCategoryOption
    {
        public TrackingCategoryOption()
        {
            Name = string.Empty;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Active { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
