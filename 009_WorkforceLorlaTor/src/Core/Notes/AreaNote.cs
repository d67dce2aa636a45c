/*
 * Warning note for an area that missed its wage cost percentage target in a week. It supplies a
 * fixed warning type and a message naming the target, the area and the week-ending date.
 */
using System.Globalization;

namespace Workforce.LorlaTor.Core.Notes
{
    public class AreaNote : Note
    {
        public AreaNote()
        {
            Area = new SimpleArea();
        }
        public SimpleArea Area { get; set; }

        public decimal TargetWageCostPercentage { get; set; }

        protected override string GetWarningMessage()
        {
            // The {0:0%} format multiplies the fraction by 100, so a target of 0.3 shows as 30%.
            return string.Format(CultureInfo.InvariantCulture, "Wage Cost Pct Target of {0:0%} has not been met for Area '{1}' in W/E: {2}",
                TargetWageCostPercentage, Area.ToString(), Weekending.ToShortDateString());
        }

        protected override string GetWarningType()
        {
            return "Wage Targets not met";
        }

        public override string ToString()
        {
            return GetWarningType();
        }
    }
}
