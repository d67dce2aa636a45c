using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The default revenue forecast settings of a site.
    /// </summary>
    public class RevenueForecastDefault
    {
        public Guid Id { get; set; }

        public Guid SiteId { get; set; }
    }
}
