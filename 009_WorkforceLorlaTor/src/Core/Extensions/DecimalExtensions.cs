using System;
using System.Globalization;

namespace Workforce.LorlaTor.Core.Extensions
{
  public static class DecimalExtensions
  {
    /// <summary>
    /// Formats a decimal value as hh:mm
    /// </summary>
    /// <param name="source">Decimal value to format.</param>
    /// <returns>Returns a string that represents the time.</returns>
    public static string TimeFromDecimal(this decimal source)
    {
      decimal hours = Math.Truncate(source);
      decimal minutes = Math.Abs(Math.Round(source - hours, 2) * 60M);
      hours = Math.Abs(hours);
      if (minutes >= 60M)
      {
        hours += 1M;
        minutes -= 60M;
      }

      if (source < 0)
      {
        return string.Format(CultureInfo.InvariantCulture, "-{0:0}:{1:00}", hours, minutes);
      }

      return string.Format(CultureInfo.InvariantCulture, "{0:0}:{1:00}", hours, minutes);
    }

    /// <summary>
    /// Returns a decimal from the time.
    /// </summary>
    /// <param name="source">String that represents the time.</param>
    /// <returns>Returns a decimal value.</returns>
    public static decimal DecimalFromTime(this string source)
    {
      int hours = Convert.ToInt32(StringUtilities.Left(source, source.IndexOf(':')), CultureInfo.InvariantCulture);
      int minutes = Convert.ToInt32(StringUtilities.Right(source, 2), CultureInfo.InvariantCulture);
      decimal mins = minutes / 60M;
      if (source.StartsWith("-", StringComparison.Ordinal))
      {
        return hours - mins;
      }
      return hours + mins;
    }
  }
}
