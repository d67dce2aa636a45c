using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Workforce.LorlaTor.Core.Extensions
{
  public static class ImageExtensions
  {
    /// <summary>
    /// The image as PNG bytes, as images are stored in the database (read back with Image.FromStream).
    /// </summary>
    /// <param name="image">This image.</param>
    /// <returns>The bytes of the image in PNG format.</returns>
    public static byte[] ToByteArray(this Image image)
    {
      using (var stream = new MemoryStream())
      {
        image.Save(stream, ImageFormat.Png);
        return stream.ToArray();
      }
    }
  }
}
