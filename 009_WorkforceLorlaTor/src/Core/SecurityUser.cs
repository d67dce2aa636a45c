namespace Workforce.LorlaTor.Core
{
    #region System

    using System;
    using System.Collections.ObjectModel;

    #endregion

    /// <summary>
    /// Represents a user within the security sysem.
    /// </summary>
    public class SecurityUser : ICloneable
    {
        #region Static fields
        
        public static readonly SecurityUser SupportUser = 
            new SecurityUser(
                new Guid("2CAE7F70-D452-4AED-B231-9E3600CDC2E0"),
                "VendorSupport",
                true);

        public static readonly string PasswordSalt = "<password-salt>";

        public static readonly int MinUserNameLength = 1;
        public static readonly int MaxUserNameLength = 50;
        public static readonly int MinPasswordLength = 1;
        public static readonly int MaxPasswordLength = 50;
        #endregion

        #region Constructor
        
        /// <summary>
        /// Creates a user with an Guid.Empty id, string.Empty name, and no special
        /// flags or rights.
        /// </summary>
        public SecurityUser() : this(Guid.Empty, String.Empty, false)
        {
        }
    
        /// <summary>
        /// Creates a user with a specific id and name.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="name"></param>
        /// <param name="managesPayroll"></param>
        public SecurityUser(Guid id, string name, bool managesPayroll) 
        {
            this.id = id;
            this.UserName = name;
            this.PointOfSaleUser = new PointOfSaleUser();
            this.IsActive = true;
            this.Email = String.Empty;
        }

        #endregion

        #region Fields
    
        /// <summary>
        /// The unique id of this user.
        /// </summary>
        private Guid id = Guid.Empty;

        /// <summary>
        /// The group that this user belongs to.
        /// </summary>
        private SecurityGroup group = new SecurityGroup();

        /// <summary>
        /// The name used for logging on to the system.
        /// </summary>
        private string userName = String.Empty;

        /// <summary>
        /// The password used for logging on to the system.
        /// </summary>
        private string password = String.Empty;

        /// <summary>
        /// The departments that this user is a security member of.
        /// </summary>
        private Collection<Guid> departments = new Collection<Guid>();

        /// <summary>
        /// True if the user has area security.
        /// </summary>
        private bool areaSecurity;

        /// <summary>
        /// Number of version update.
        /// </summary>
        private int updateNumber;

        /// <summary>
        /// Backing member variable for PointOfSaleSecurity
        /// </summary>
        private PointOfSaleUser pointOfSaleUser;

        private string email;

        private bool isActive;

        #endregion
    
        #region Properties

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        public SecurityGroup Group
        {
            get { return group; }
            set { group = value; }
        }
        
        public PointOfSaleUser PointOfSaleUser
        {
            get { return pointOfSaleUser; }
            set { pointOfSaleUser = value; }
        }

        /// <summary>
        /// Gets the departments.
        /// </summary>
        public Collection<Guid> Departments
        {
            get { return departments; }
        }
        
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }            
        
        /// <summary>
        /// Gets or sets the user name.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// True if this user has area security.
        /// </summary>
        public bool AreaSecurity
        {
            get { return areaSecurity; }
            set { areaSecurity = value; }
        }

        /// <summary>
        /// Gets or sets the updateNumber.
        /// </summary>
        public int UpdateNumber
        {
            get { return updateNumber; }
            set { updateNumber = value; }
        }

        /// <summary>
        /// Email address of the user
        /// </summary>
        public string Email
        {
            get {return email;}
            set {email = value;}
        }

        public static string InternalPassword
        {
            get
            {
                DateTime dateTime = DateTime.Now;
                int password =
                    Convert.ToInt32(
                        dateTime.Hour.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        dateTime.Day.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        System.Globalization.CultureInfo.InvariantCulture);
                return Convert.ToString(password * 10 / 2, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public bool IsActive
        {
            get { return isActive; }
            set { isActive = value; }
        }

        #endregion

        #region Public methods
        /// <summary>
        /// Retrieves a string representation of the <see cref="SecurityUser"/>.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.userName;
        }

        #endregion

        #region ICloneable Members

        public object Clone()
        {
            SecurityUser securityUser = (SecurityUser) MemberwiseClone();

            securityUser.departments = new Collection<Guid>();
            securityUser.Departments.AddRange(this.Departments);
            securityUser.Group = Group;
            securityUser.PointOfSaleUser = (PointOfSaleUser) PointOfSaleUser.Clone();
            return securityUser;
        }

        #endregion
    }
}
