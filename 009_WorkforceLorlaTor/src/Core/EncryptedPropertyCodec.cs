/*
 * Turns property values into Base64 text encrypted with Rijndael (128-bit key and block, CBC mode,
 * PKCS7 padding) and back again, using the key and IV bytes that a constructor stores in the two
 * fields. Encode writes the value's text through a CryptoStream into memory and Base64-encodes the
 * bytes. Decode Base64-decodes its input, decrypts it into memory and reads the bytes as ASCII.
 * Null stays null and empty text stays empty both ways. A failed step gives an empty string from
 * Encode but null from Decode.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using RENDALOR.Configuration;

namespace Workforce.LorlaTor.Core
{
  public class EncryptedPropertyCodec : IPropertyCodec
  {
    private byte[] EncryptionKey = new byte[0];
    private byte[] EncryptionIV = new byte[0];

    public EncryptedPropertyCodec()
    {
      this.EncryptionKey = System.Text.Encoding.ASCII.GetBytes(WorkforceDefaultConfiguration.EncryptionKey);
      this.EncryptionIV = System.Text.Encoding.ASCII.GetBytes(WorkforceDefaultConfiguration.EncryptionKey);
    }

    public EncryptedPropertyCodec(string key, string initialisationVector)
    {
      // ASCII gives one byte per character, so a 16-character key gives the 16 bytes a 128-bit key
      // needs.
      this.EncryptionKey = System.Text.Encoding.ASCII.GetBytes(key);
      this.EncryptionIV = System.Text.Encoding.ASCII.GetBytes(initialisationVector);
    }

    public object Encode(object input)
    {
      if (input == null)
      {
        return null;
      }
      else if (input.ToString() == string.Empty)
      {
        return string.Empty;
      }
      else
      {
        try
        {
          byte[] ciphertext = null;

          // Create the Rijndael object used to encrypt the data.
          Rijndael aesAlg = Rijndael.Create();

          // Create the streams used for encryption.
          using (MemoryStream msEncrypt = new MemoryStream())
          {
            // Create an encryptor to perform the stream transform.
            aesAlg.KeySize = 128;
            aesAlg.BlockSize = 128;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Padding = PaddingMode.PKCS7;
            ICryptoTransform encryptor = aesAlg.CreateEncryptor(EncryptionKey, EncryptionIV);

            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            {
              using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
              {
                //Write all data to the stream.
                if (input is DateTime)
                {
                  // The fixed invariant pattern keeps the encrypted text independent of the
                  // current culture.
                  swEncrypt.Write(((DateTime)input).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
                }
                else
                {
                  swEncrypt.Write(input);
                }

                // The writer buffers text, so it must reach the CryptoStream before
                // FlushFinalBlock adds PKCS7 padding; 5 bytes of text become one 16-byte block and
                // 24 Base64 characters.
                swEncrypt.Flush();
                csEncrypt.FlushFinalBlock();

                ciphertext = msEncrypt.ToArray();
              }
            }
          }

          // Convert the encrypted bytes back to a printable format.
          return Convert.ToBase64String(ciphertext);
        }
        catch (CryptographicException)
        {
          // Only cryptographic failures become an empty string; other exceptions reach the caller.
          return string.Empty;
        }
      }
    }

    public object Decode(object input)
    {
      if (input == null)
      {
        return null;
      }
      else if (input.ToString() == string.Empty)
      {
        return string.Empty;
      }
      else
      {
        byte[] source;
        try
        {
          // Text that is not valid Base64 yields null instead of an exception.
          source = Convert.FromBase64String(input.ToString());
        }
        catch (ArgumentNullException)
        {
          // Ignore
          return null;
        }
        catch (FormatException)
        {
          // Ignore
          return null;
        }

        string result;
        try
        {
          // Create the Rijndael object used to decrypt the data.
          Rijndael aesAlg = Rijndael.Create();

          using (MemoryStream msDecrypt = new MemoryStream())
          {
            // Create a decryptor to perform the stream transform.
            aesAlg.KeySize = 128;
            aesAlg.BlockSize = 128;
            aesAlg.Mode = CipherMode.CBC;
            aesAlg.Padding = PaddingMode.PKCS7;

            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, aesAlg.CreateDecryptor(EncryptionKey, EncryptionIV), CryptoStreamMode.Write))
            {
              // Write to the cryptostream and flush it
              csDecrypt.Write(source, 0, source.Length);
              // FlushFinalBlock checks and strips the PKCS7 padding; a wrong key, wrong IV or
              // damaged data usually fails here with a CryptographicException, which yields null.
              csDecrypt.FlushFinalBlock();
              result = Encoding.ASCII.GetString(msDecrypt.ToArray());
            }
          }
        }
        catch (CryptographicException)
        {
          // The value could not be decrypted.
          return null;
        }
        return result;
      }
    }
  }
}
