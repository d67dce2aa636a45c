/*
 * Holds a user's identity and the raw access-key bytes that SecurityManager reads and writes bit
 * by bit. Bit n is kept in byte n / 8, at position n % 8.
 */
using System;

namespace RENDALOR.Security
{
    public class UserToken
    {
        private byte[] mAccessKey;

        public UserToken(byte[] accessKey) : this(accessKey, System.Guid.Empty, string.Empty)
        {
        }

        public UserToken(byte[] accessKey, System.Guid id, string shortName)
        {
            // The array is stored by reference, so SetAccess changes appear in the caller's array.
            mAccessKey = accessKey;
            Id = id;
            ShortName = shortName;
        }

        public Guid Id { get; set; }

        public string ShortName { get; set; }

        public byte[] AccessKey
        {
            get { return mAccessKey; }
            set { mAccessKey = value; }
        }
    }
}
