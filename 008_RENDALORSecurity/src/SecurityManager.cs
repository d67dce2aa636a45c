using System;

namespace RENDALOR.Security
{
    public class SecurityManager
    {
        /// <summary>
        /// The site editor's functions, numbered as the program's flags for adding, editing and
        /// deleting departments (Workforce.LorlaTor.Core.SecurityFlag.AdminDepartments...).
        /// </summary>
        public enum BusinessFunctions
        {
            SiteModelEditSite = 135,
            SiteModelAddSite = 136,
            SiteModelDeleteSite = 137
        }

        private IPermissionDictionary m_dict;
        UserToken mToken;

        public SecurityManager(IPermissionDictionary dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }
            m_dict = dictionary;
        }

        public void SetUserToken(UserToken token)
        {
            mToken = token;
        }

        public UserToken UserToken
        {
            get
            {
                return mToken;
            }
        }

        public bool HasAccessTo(int value)
        {
            if (value == 0)
            {
                // permit access to group
                return true;
            }
            if (mToken == null)
            {
                return false;
            }
            return CheckAccess(m_dict.ValidKeys(value));
        }

        // Do the actual checking
        bool CheckAccess(params int[] values)
        {
            foreach (int current in values)
            {
                // each byte in the array deals with 8 bits
                int index = current / 8;
                int bitIndex = current % 8;

                if ((mToken.AccessKey[index] & (byte)Math.Truncate(Math.Pow(2, bitIndex))) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if we have access to any of the passed in permissions
        /// </summary>
        /// <param name="value">A set of permissions to check. NOTE, these should be mutually exclusive</param>
        /// <returns></returns>
        public bool HasAccessToAny(params int[] value)
        {
            foreach(int val in value)
            {
                if (HasAccessTo(val))
                {
                    return true;
                }
            }
            return false;
        }

        public void SetAccess(int value, bool state)
        {
            if (mToken == null || value == 0)
            {
                return;
            }

            int index = value / 8;
            int bitIndex = value % 8;
            if (state)
            {
                mToken.AccessKey[index] |= Convert.ToByte(Math.Truncate(Math.Pow(2, bitIndex)));
            }
            else
            {
                byte bv = Convert.ToByte(Math.Truncate(Math.Pow(2, bitIndex)));
                mToken.AccessKey[index] &= (byte)~bv;
            }
        }
    }
}
