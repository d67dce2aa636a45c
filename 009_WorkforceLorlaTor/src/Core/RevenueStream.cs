using System;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace Workforce.LorlaTor.Core
{
	[DebuggerDisplay("RevenueStream - {Code,nq}: {Description,nq}")]
	public class RevenueStream : ICloneable
	{
		#region Properties

		public Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		/// <summary>
		/// In most cases this will be false.  However if this is a breaks or sundries stream then 
		/// this will be true.  This is set to true for an area in case the area has no Revenue Streams and the
		/// area daily target needs to have its provisions calculated as if the area is a revenue stream
		/// </summary>
		public bool IsSundryStream
		{
			get { return isSundryStream; }
			set { isSundryStream = value; }
		}

		public Guid ParentId
		{
			get { return parentId; }
			set { parentId = value; }
		}

		/// <summary>
		/// If the StreamHomeLocation is not null then the Stream has Revenue Location specified
		/// </summary>
		public RevenueLocation RevenueLocation
		{
			get {
				return revenueLocation;
			}
			set { revenueLocation = value; }
		}

		/// <summary>
		/// If the StreamHomeGroup is not null then the Stream has Revenue Group specified
		/// </summary>
		public RevenueGroup RevenueGroup
		{
			get { 
				return revenueGroup; 
			}
			set { revenueGroup = value; }
		}

		/// <summary>
		/// If the StreamHomeSite is not null then the Stream has Revenue Site specified
		/// </summary>
		public RevenueSite RevenueSite
		{
			get { 
				return revenueSite; 
			}
			set { revenueSite = value; }
		}

		public decimal RevenuePercent
		{
			get { return revenuePercent; }
			set { revenuePercent = value; }
		}

		public Collection<RevenueStream> Children
		{
			get { return children; }
		}

		public AreaType AreaType
		{
			get { return areaType; }
			set { areaType = value; }
		}

		public string Code
		{
			get { return code; }
			set { code = value; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}

		public int UpdateNumber
		{
			get { return updateNumber; }
			set { updateNumber = value; }
		}

		public Area Site
		{
			get { return site; }
			set { site = value; }
		}

		public int RevenueGroupId
		{
			get {

				int ret = 0;
				int pos = description.Trim().IndexOf('-');
				if (pos != -1)
				{
					if (Int32.TryParse(description.Trim().Substring(0,pos),out ret))
						return ret;

				}

				return 0;
			}
		}
		#endregion

		#region Constructors

		public RevenueStream() : this(Guid.Empty)
		{
		}

		public RevenueStream(Guid id) : this(id, string.Empty)
		{
		}

		public RevenueStream(Guid id, string description)
		{
			this.Id = id;
			this.Description = description;
			this.parentId = Guid.Empty;
		}

		#endregion

		#region Methods

		#region Object Overrides

		public override string ToString()
		{
			return this.Description;
		}

		#endregion

		#region IClonable Implementation

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		#endregion

		#endregion

		#region Private Data Members

		private Guid id = Guid.Empty;
		private int updateNumber;
		private Area site = new Area();
		private Collection<RevenueStream> children = new Collection<RevenueStream>();
		private string code = string.Empty;
		private string description = string.Empty;
		private Guid parentId = Guid.Empty;
		private decimal revenuePercent;
		private AreaType areaType;
		private RevenueSite revenueSite = new RevenueSite();
		private RevenueLocation revenueLocation = new RevenueLocation();
		private RevenueGroup revenueGroup = new RevenueGroup();
		private bool isSundryStream;

		#endregion
	}
}
