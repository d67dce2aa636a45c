namespace Workforce.LorlaTor.Core
{
	/// <summary>
	/// Defines a security group
	/// </summary>
	public class SecurityGroup
	{
		/// <summary>
		/// Represents the Admin Security Group which can be used to determine access rights
		/// </summary>
		public static readonly SecurityGroup AdminGroup = new SecurityGroup(new System.Guid("A3E0E31A-DFDF-40B3-9390-9E3600DDF15A"), "Admin");

		/// <summary>
		/// Represents the maximum number of characters that a security group description can contain
		/// </summary>
		public static readonly int MaxDescriptionLength = 50;

		/// <summary>
		/// Represents the minimum number of characters that a security group description can contain
		/// </summary>
		public static readonly int MinDescriptionLength = 1;

		private System.Guid id = System.Guid.Empty;
		private string description = string.Empty;
		private byte[] accessKey = new byte[128];
		private int updateNumber;

		public SecurityGroup() : this(System.Guid.Empty, System.String.Empty) {}

		public SecurityGroup(System.Guid id, System.String description)
		{
			Id = id;
			Description = description;
		}

		public System.Guid Id
		{
			get { return id; }
			set { id = value; }
		}

		public byte[] AccessKey
		{
			get { return accessKey; }
			set { accessKey = value; }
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
	}
}
