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
  }
}
