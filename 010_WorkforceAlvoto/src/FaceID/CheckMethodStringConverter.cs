/*
 * Converts a CheckMethod flag combination to the ampersand-joined text that CommandBuilder writes
 * as check_type and opendoor_type in SetEmployee, and parses that text back.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Workforce.Alvoto.FaceID
{
    public class CheckMethodStringConverter : TypeConverter
    {
        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, Object value, Type destinationType)
        {
            if (destinationType == typeof(String))
            {
                CheckMethod method = (CheckMethod)value;

                // Flags are tested in the fixed order card, face, photo, so each combination has
                // exactly one spelling. For example, Card|Photo skips the face branch and returns
                // "card & photo". Bits outside these three are ignored.
                if ((method & CheckMethod.Card) != 0)
                {
                    if ((method & CheckMethod.Face) != 0)
                    {
                        if ((method & CheckMethod.Photo) != 0)
                            return "card & face & photo";

                        return "card & face";
                    }
                    else if ((method & CheckMethod.Photo) != 0)
                        return "card & photo";

                    return "card";
                }
                else if ((method & CheckMethod.Face) != 0)
                {
                    if ((method & CheckMethod.Photo) != 0)
                        return "face & photo";

                    return "face";
                }
                else if ((method & CheckMethod.Photo) != 0)
                    return "photo";
                
                // If none of the three bits is set, the result is an empty string, which
                // ConvertFrom maps back to None.
                return String.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override Object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, Object value)
        {
            // value must not be null, because GetType is called on it. Only the seven exact,
            // case-sensitive spellings that ConvertTo produces are recognised. A reordered form
            // such as "face & card", or any other text, yields None.
            if (value.GetType() == typeof(String))
            {
                if (value.Equals("card & face & photo"))
                    return CheckMethod.Card | CheckMethod.Face | CheckMethod.Photo;
                else if (value.Equals("card & face"))
                    return CheckMethod.Card | CheckMethod.Face;
                else if (value.Equals("card & photo"))
                    return CheckMethod.Card | CheckMethod.Photo;
                else if (value.Equals("face & photo"))
                    return CheckMethod.Face | CheckMethod.Photo;
                else if (value.Equals("card"))
                    return CheckMethod.Card;
                else if (value.Equals("face"))
                    return CheckMethod.Face;
                else if (value.Equals("photo"))
                    return CheckMethod.Photo;
                else
                    return CheckMethod.None;
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
