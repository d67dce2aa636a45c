/*
 * Pairs a serial number with a site number as a composite key: ZenWageCollection groups wage
 * records by it, and ZenHttpSender reads both values into its upload fields. Equality and hashing
 * use both properties, so separately built instances with the same pair select the same dictionary
 * entry.
 */
using System;
using Workforce.LorlaTor.Core;
using log4net;
using RENDALOR.Configuration;


namespace Workforce.LorlaTor.Services.Exports.ZenWeeklyStatus
{
    public class ZenGlobalIdentifier
    {
        private string _globalSerialNumber;
        private int _globalSiteId;

        public ZenGlobalIdentifier(String serialNumber, int siteId)
        {
            GlobalSerialNumber = serialNumber;
            GlobalSiteId = siteId;
        }

        public string GlobalSerialNumber
        {
            get { return _globalSerialNumber; }
            set { _globalSerialNumber = value; }
        }

        public int GlobalSiteId
        {
            get { return _globalSiteId; }
            set { _globalSiteId = value; }
        }

        /// <summary>
        /// Matches only when both the site number and the serial number are equal; the serial
        /// number comparison is ordinal and case-sensitive.
        /// </summary>
        public bool Equals(ZenGlobalIdentifier identifier)
        {
            if (identifier == null)
                return false;

            return (GlobalSiteId == identifier.GlobalSiteId &&
                    GlobalSerialNumber == identifier.GlobalSerialNumber);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            // Requires the exact runtime type, so an instance of a derived class never equals a
            // base instance here.
            if (obj.GetType() != typeof(ZenGlobalIdentifier))
                return false;

            return Equals(obj as ZenGlobalIdentifier);
        }

        /// <summary>
        /// GlobalSerialNumber must be non-null whenever the object is hashed, for example as a
        /// dictionary key, and neither property should change while the object is used as a key,
        /// because that changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return GlobalSiteId.GetHashCode() + GlobalSerialNumber.GetHashCode();
        }
    }
}
