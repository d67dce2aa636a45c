/*
 * Holds a kiosk's identifier and a changeable map of string settings, and works out the stored
 * configuration name from the identifier each time it is read.
 */
using System.Collections.Generic;
using System;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// Data Transfer Object for kiosk configuration information
    /// </summary>
    public class KioskConfiguration
    {
        private Dictionary<string, string> m_configuration;

        /// <summary>
        /// Construct an KioskConfiguration object.
        /// </summary>
        public KioskConfiguration()
            : this( System.Guid.Empty )
        {
        }

        /// <summary>
        /// Construct an KioskConfiguration object.
        /// </summary>
        public KioskConfiguration( Guid id )
        {
            // Both constructors reach this line, since the parameterless one chains here, so
            // Configuration is never null.
            m_configuration = new Dictionary<string, string>();
            KioskId = id;
        }

        /// <summary>
        /// kiosk id
        /// </summary>
        public Guid KioskId
        {
            get;
            set;
        }

        /// <summary>
        /// Get config name
        /// </summary>
        public string ConfigName
        {
            get
            {
                // Recomputed on every read, so changing KioskId changes the name; the Guid uses
                // its default hyphenated lowercase hex form.
                return string.Format( System.Globalization.CultureInfo.InvariantCulture, "DEVICE_{0}", KioskId );
            }
        }

        /// <summary>
        /// Configuration attributes 
        /// </summary>
        public Dictionary<string, string> Configuration
        {
            get
            {
                // Returns the live dictionary, so callers' edits change this object's settings;
                // keys compare case-sensitively.
                return m_configuration;
            }
        }
    }
}
