/*
 * Converts RosterListMode values to fixed display text when the destination type is string, and
 * passes every other destination type to TypeConverter's base implementation.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.Views.Presenters.RosterList
{
    public class RosterListStringConverter : TypeConverter
    {
         public override object ConvertTo(ITypeDescriptorContext context,CultureInfo culture,object value,Type destinationType)
         {
             if (destinationType == typeof(string))
            {
             

             // value must unbox to RosterListMode. A null or any other type makes the cast throw.
             switch ((RosterListMode)value)
             {
                 case RosterListMode.CompletedRosters:
                     return "Completed Rosters";

                 case RosterListMode.RostersBeingWorked:
                     return "Rosters being worked";

                 case RosterListMode.Schedules:
                     return "Schedules";

                 case RosterListMode.Shifts:
                     return "Shifts";

                 case RosterListMode.TemplateRosters:
                     return "Template Rosters";
                     
                 // Any value not listed above, including undefined numbers, is shown as "None".
                 default:
                     return "None";
             
             }
        }

        return base.ConvertTo(context,culture,value,destinationType);
         }
    }
}
