using System;

namespace Workforce.LorlaTor.Core.Extensions
{
  public static class GuidExtensions
  {
    /// <summary>
    /// Converts Guid a sequential comb.
    /// </summary>
    /// <param name="value">This value.</param>
    /// <returns>Returns the same guid but with a 48bit sequential appended to make the byte combination ordered.</returns>
    public static Guid ToComb(this Guid value)
    {
      byte[] array = BitConverter.GetBytes( DateTime.Now.Ticks );
      byte[] sourceArray = value.ToByteArray();
      Array.Copy( array, array.Length - 7, sourceArray, sourceArray.Length - 7, 6 );
      return new Guid( sourceArray );
    }

    /// <summary>
    /// Tells whether the Guid is a comb made by ToComb: its 48 bits at the place where ToComb puts
    /// the clock give a time from 2000 up to now.
    /// </summary>
    /// <param name="value">This value.</param>
    public static bool IsComb(this Guid value)
    {
      byte[] array = BitConverter.GetBytes( DateTime.Now.Ticks );
      byte[] sourceArray = value.ToByteArray();
      Array.Copy( sourceArray, sourceArray.Length - 7, array, array.Length - 7, 6 );
      array[0] = 0;
      long ticks = BitConverter.ToInt64( array, 0 );
      return ticks >= new DateTime( 2000, 1, 1 ).Ticks && ticks <= DateTime.Now.Ticks;
    }
  }
}
