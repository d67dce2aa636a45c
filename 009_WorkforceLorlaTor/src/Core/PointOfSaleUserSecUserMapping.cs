/*
 * Links one point-of-sale user id to a security user and a revenue site. The constructor fills
 * both objects with empty instances, so ToString can read their Description and UserName without a
 * null check unless a caller later sets either one to null.
 */
using System;

namespace Workforce.LorlaTor.Core
{
	public class PointOfSaleUserSecUserMapping
	{
		/// <summary>Initializes a new instance of the <see cref="PointOfSaleUserSecUserMapping"/> class.</summary>
		public PointOfSaleUserSecUserMapping()
		{
			SecUser = new SecurityUser();
			RevenueSite = new RevenueSite();
		}
		/// <summary>Gets or sets the sec user.</summary>
		public SecurityUser SecUser { get; set; }
		/// <summary>Gets or sets the point of sale user id.</summary>
		public Guid PointOfSaleUserId { get; set; }

		/// <summary>Gets or sets the revenue site.</summary>
		public RevenueSite RevenueSite { get; set; }

		/// <summary>Returns a <see cref="System.String" /> that represents this instance.</summary>
		/// <returns>A <see cref="System.String" /> that represents this instance.</returns>
		public override string ToString()
		{
			// The invariant culture keeps the text the same on every machine, for example "Site: A
			// - User: B".
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "Site: {0} - User: {1}", RevenueSite.Description, SecUser.UserName);
		}
	}
}
