/*
 * Holds the settings for a U are U fingerprint reader as plain get/set properties that a property
 * grid can edit. The four integer settings are grouped under one category with descriptions, while
 * the two Guid identifiers are hidden from the grid by Browsable(false). No method reads or
 * combines the values. Each setter stores whatever it is given with no range check, so zero or
 * negative values pass through unchanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;

namespace Workforce.LorlaTor.Core 
{
	public class UareU
	{
		private System.Guid id=System.Guid.Empty;
		/// <summary>
		/// The field initializers give a new instance the same numbers its DefaultValue attributes
		/// name: 2, 47, 500 and 10.
		/// </summary>
		private int far = 2;
		private int threshold = 47;
		private int imageDPI = 500;
		private int minutiaCount = 10;
		public UareU()
		{
            //empty constructor
		}
        /// <summary>
        /// id
        /// </summary>
        [Browsable(false)]  		
        public Guid Id {
			get { return id; }
			set { id = value; }
		}
        /// <summary>
        /// far
        /// </summary>
        [Category("U are U Finger Print Reader Settings"), Description("FAR"),DefaultValue("2")]
		public int Far {
			get { return far; }
			set { far = value; }
		}
        /// <summary>
        /// threshold
        /// </summary>
        [CategoryAttribute("U are U Finger Print Reader Settings"), Description("Threshold"),DefaultValue("47")]
		public int Threshold {
			get { return threshold; }
			set { threshold = value; }
		}
        /// <summary>
        /// minutiaCount
        /// </summary>
        [Category("U are U Finger Print Reader Settings"), Description("MinutiaCount"),DefaultValue("10")]
		public int MinutiaCount {
			get { return minutiaCount; }
			set { minutiaCount = value; }
		}
        private System.Guid kioskId = System.Guid.Empty;		
        /// <summary>
        /// kiosk id
        /// </summary>
        [Browsable(false)]  
		public Guid KioskId {
			get { return kioskId; }
			set { kioskId = value; }
		}
        /// <summary>
        /// imageDPI
        /// </summary>
        [Category("U are U Finger Print Reader Settings"), Description("ImageDPI"),DefaultValue("500")]
		public int ImageDpi {
			get { return imageDPI; }
			set { imageDPI = value; }
		}
	}
}
