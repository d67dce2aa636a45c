/*
 * Gives display text for three PenaltyRuleProcessingInstruction values when converting to string;
 * other values and other target types fall through to the base TypeConverter.
 */
using System;
using System.ComponentModel;

namespace Workforce.LorlaTor.Core.Penalties
{
    public class PenaltyRuleProcessingInstructionStringConverter : TypeConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                // The value is unboxed to the enum without a check, so any other boxed type throws
                // InvalidCastException and null throws NullReferenceException.
                switch ((PenaltyRuleProcessingInstruction)value)
                {
                    case PenaltyRuleProcessingInstruction.NextBlockOfTimeSpecified:
                        return "Next";
                    case PenaltyRuleProcessingInstruction.ThenBlockOfTimeSpecified:
                        return "Then";
                    case PenaltyRuleProcessingInstruction.WorkingNormalHours:
                        return "Working Normal Hours";
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

}
