namespace Workforce.LorlaTor.Core.Extensions
{
  public static class IntExtensions
  {
    /// <summary>
    /// Checks whether the value lies between minimum and maximum, both included.
    /// </summary>
    /// <param name="value">This value.</param>
    /// <param name="minimum">Lowest value allowed.</param>
    /// <param name="maximum">Highest value allowed.</param>
    /// <returns>True when minimum &lt;= value &lt;= maximum.</returns>
    public static bool Between(this int value, int minimum, int maximum)
    {
      return value >= minimum && value <= maximum;
    }
  }
}
