/*
 * Holds one field per connection-string keyword, including every synonym. Parse reads settings in
 * and ToString writes them back out. Parse splits the text on ';' and '=', matches each keyword
 * without regard to case, and sets the matching property; whenever a Data Source entry arrives it
 * also calls ParseDataSource to derive DataSourceServer. ToString walks a fixed keyword order, and
 * for each group of synonyms it writes only the first member that holds a value, leaving out empty
 * strings, zero numbers and None flags. The constructor runs Declare, so a fresh instance writes
 * an empty string. Parse never clears fields, so calling it twice merges both inputs.
 */
namespace RENDALOR.Database.Core
{
    #region Using Directives

    using System;
    using System.Globalization;
    using System.Text;

    #endregion

    /// <summary>
    /// Implements IDisposable through the standard dispose pattern, but holds nothing to release:
    /// both Dispose overloads and the finalizer end in an empty Dispose(bool).
    /// </summary>
    public class ConnectionInfo : IDisposable
    {

        #region Public Enums

        /// <summary>
        /// Flag for the Connection Reset keyword. None means the keyword was never set, or its text
        /// was not recognised, and ToString then leaves it out. The other members record which
        /// spelling was read, so true/false/yes/no is written back with the same word, in lower
        /// case.
        /// </summary>
        public enum ConnectionResetArgument
        {
            /// <summary>
            /// Zero, so an unassigned field of this type already reads as None.
            /// </summary>
            None = 0,
            True = 1,
            False = 2,
            Yes = 3,
            No = 4
        }

        /// <summary>
        /// Flag for the Encrypt keyword, with the same None-means-absent rule and the same four
        /// spellings.
        /// </summary>
        public enum EncryptArgument
        {
            None = 0,
            True = 1,
            False = 2,
            Yes = 3,
            No = 4
        }

        /// <summary>
        /// Flag for the Enlist keyword. None drops the keyword from ToString's output, and the
        /// other members keep the spelling that was read.
        /// </summary>
        public enum EnlistArgument
        {
            None = 0,
            True = 1,
            False = 2,
            Yes = 3,
            No = 4
        }

        /// <summary>
        /// Shared by IntegratedSecurity and TrustedConnection. It is the only flag type with an
        /// SSPI member, so "Integrated Security=SSPI" is kept instead of falling to None.
        /// </summary>
        public enum IntegratedSecurityArgument
        {
            None = 0,
            True = 1,
            False = 2,
            Yes = 3,
            No = 4,
            /// <summary>
            /// Written back by ToString as lower-case "sspi".
            /// </summary>
            SSPI = 5
        }

        /// <summary>
        /// Flag for Persist Security Info. It has no SSPI member, so Parse maps "SSPI" here to None
        /// and the keyword is then left out of the output.
        /// </summary>
        public enum PersistSecurityInfoArgument
        {
            None = 0,
            True = 1,
            False = 2,
            Yes = 3,
            No = 4
        }

        /// <summary>
        /// Flag for the Pooling keyword, with the same None-means-absent rule as the other flag
        /// enums.
        /// </summary>
        public enum PoolingArgument
        {
            None = 0,
            True = 1,
            False = 2,
            Yes = 3,
            No = 4
        }


        #endregion

        #region Private Properties

        /// <summary>
        /// Backing storage holds one field per keyword spelling, not one per setting. Synonyms such
        /// as Password and Pwd, or Data Source and Server, live in separate fields, and only
        /// ToString decides which of them is written.
        /// </summary>
        private string P_Provider;
        private string P_ApplicationName;
        private string P_AttachDBFilename;
        private string P_extendedproperties;
        private string P_InitialFileName;
        /// <summary>
        /// Connect Timeout and Connection Timeout are stored apart. Zero means unset in both.
        /// </summary>
        private int P_ConnectTimeout;
        private int P_ConnectionTimeout;
        private string P_CurrentLanguage;
        private string P_DataSource;
        private string P_Server;
        /// <summary>
        /// Not a keyword: holds the host part derived from Data Source by ParseDataSource.
        /// </summary>
        private string P_DataSourceServer;
        private string P_Address;
        private string P_Addr;
        private string P_NetworkAddress;
        private EncryptArgument P_Encrypt;
        private string P_InitialCatalog;
        private string P_Database;
        private IntegratedSecurityArgument P_IntegratedSecurity;
        private IntegratedSecurityArgument P_Trusted_Connection;
        private string P_NetworkLibrary;
        private string P_Net;
        /// <summary>
        /// The only long setting. Parse reads it with long.Parse, while the other numeric keywords
        /// use int.Parse.
        /// </summary>
        private long P_PacketSize;
        private string P_Password;
        private string P_Pwd;
        private PersistSecurityInfoArgument P_PersistSecurityInfo;
        private string P_UserID;
        private string P_Uid;
        private string P_WorkstationID;
        private int P_ConnectionLifetime;
        private ConnectionResetArgument P_ConnectionReset;
        private EnlistArgument P_Enlist;
        private int P_MaxPoolSize;
        private int P_MinPoolSize;
        /// <summary>
        /// Every field is set by Declare in the constructor; the properties below read and write
        /// them directly, with no validation.
        /// </summary>
        private PoolingArgument P_Pooling;


        #endregion

        #region Properties

        /// <summary>
        /// Host derived from Data Source during Parse. Setting DataSource through its property does
        /// not update it, and ToString never writes it.
        /// </summary>
        public string DataSourceServer
        {
            get
            {
                return P_DataSourceServer;
            }
            set
            {
                P_DataSourceServer = value;
            }
        }

        /// <summary>
        /// Written first by ToString whenever it is non-empty.
        /// </summary>
        public string ApplicationName
        {
            get
            {
                return P_ApplicationName;
            }
            set
            {
                P_ApplicationName = value;
            }
        }

        /// <summary>
        /// Top of the file group: when it is non-empty, ToString writes it and drops
        /// ExtendedProperties and InitialFileName.
        /// </summary>
        public string AttachDBFileName
        {
            get
            {
                return P_AttachDBFilename;
            }
            set
            {
                P_AttachDBFilename = value;
            }
        }

        /// <summary>
        /// Written only when AttachDBFileName is empty.
        /// </summary>
        public string ExtendedProperties
        {
            get
            {
                return P_extendedproperties;
            }
            set
            {
                P_extendedproperties = value;
            }
        }

        /// <summary>
        /// Last in the file group: written only when both AttachDBFileName and ExtendedProperties
        /// are empty.
        /// </summary>
        public string InitialFileName
        {
            get
            {
                return P_InitialFileName;
            }
            set
            {
                P_InitialFileName = value;
            }
        }

        /// <summary>
        /// Zero counts as unset and is left out by ToString. When both timeouts are non-zero, only
        /// this one is written.
        /// </summary>
        public int ConnectTimeout
        {
            get
            {
                return P_ConnectTimeout;
            }
            set
            {
                P_ConnectTimeout = value;
            }
        }

        /// <summary>
        /// Written only when ConnectTimeout is zero. For example, ConnectTimeout 0 and
        /// ConnectionTimeout 30 give "Connection Timeout=30;".
        /// </summary>
        public int ConnectionTimeout
        {
            get
            {
                return P_ConnectionTimeout;
            }
            set
            {
                P_ConnectionTimeout = value;
            }
        }

        public string CurrentLanguage
        {
            get
            {
                return P_CurrentLanguage;
            }
            set
            {
                P_CurrentLanguage = value;
            }
        }

        /// <summary>
        /// Highest priority in the server group (Data Source, Server, Address, Addr, Network
        /// Address). Assigning it here skips the DataSourceServer derivation that Parse performs.
        /// </summary>
        public string DataSource
        {
            get
            {
                return P_DataSource;
            }
            set
            {
                P_DataSource = value;
            }
        }

        /// <summary>
        /// Written only when DataSource is empty.
        /// </summary>
        public string Server
        {
            get
            {
                return P_Server;
            }
            set
            {
                P_Server = value;
            }
        }

        /// <summary>
        /// Written only when DataSource and Server are both empty.
        /// </summary>
        public string Address
        {
            get
            {
                return P_Address;
            }
            set
            {
                P_Address = value;
            }
        }

        /// <summary>
        /// Written only when DataSource, Server and Address are all empty.
        /// </summary>
        public string Addr
        {
            get
            {
                return P_Addr;
            }
            set
            {
                P_Addr = value;
            }
        }

        /// <summary>
        /// Lowest priority in the server group, written only when the other four are empty.
        /// </summary>
        public string NetworkAddress
        {
            get
            {
                return P_NetworkAddress;
            }
            set
            {
                P_NetworkAddress = value;
            }
        }

        /// <summary>
        /// None leaves Encrypt out of the output; otherwise the stored spelling is written in lower
        /// case.
        /// </summary>
        public EncryptArgument Encrypt
        {
            get
            {
                return P_Encrypt;
            }
            set
            {
                P_Encrypt = value;
            }
        }

        /// <summary>
        /// Beats Database: when both are set, only "Initial Catalog=" is written.
        /// </summary>
        public string InitialCatalog
        {
            get
            {
                return P_InitialCatalog;
            }
            set
            {
                P_InitialCatalog = value;
            }
        }

        /// <summary>
        /// Written only when InitialCatalog is empty.
        /// </summary>
        public string Database
        {
            get
            {
                return P_Database;
            }
            set
            {
                P_Database = value;
            }
        }

        /// <summary>
        /// Parse fills this from a Provider keyword, but ToString has no branch for it, so it does
        /// not appear in the produced string.
        /// </summary>
        public string Provider
        {
            get
            {
                return P_Provider;
            }
            set
            {
                P_Provider = value;
            }
        }

        /// <summary>
        /// Any member other than None, including False or No, makes ToString write this and skip
        /// TrustedConnection.
        /// </summary>
        public IntegratedSecurityArgument IntegratedSecurity
        {
            get
            {
                return P_IntegratedSecurity;
            }
            set
            {
                P_IntegratedSecurity = value;
            }
        }

        /// <summary>
        /// Written only when IntegratedSecurity is None. It shares IntegratedSecurityArgument, so
        /// SSPI is accepted here too.
        /// </summary>
        public IntegratedSecurityArgument TrustedConnection
        {
            get
            {
                return P_Trusted_Connection;
            }
            set
            {
                P_Trusted_Connection = value;
            }
        }

        /// <summary>
        /// Beats Net: when both are set, only "Network Library=" is written.
        /// </summary>
        public string NetworkLibrary
        {
            get
            {
                return P_NetworkLibrary;
            }
            set
            {
                P_NetworkLibrary = value;
            }
        }

        /// <summary>
        /// Written only when NetworkLibrary is empty.
        /// </summary>
        public string Net
        {
            get
            {
                return P_Net;
            }
            set
            {
                P_Net = value;
            }
        }

        /// <summary>
        /// Zero is treated as unset and omitted from the output.
        /// </summary>
        public long PacketSize
        {
            get
            {
                return P_PacketSize;
            }
            set
            {
                P_PacketSize = value;
            }
        }

        /// <summary>
        /// Beats Pwd: when both are non-empty, only "Password=" is written, verbatim.
        /// </summary>
        public string Password
        {
            get
            {
                return P_Password;
            }
            set
            {
                P_Password = value;
            }
        }

        /// <summary>
        /// Written only when Password is empty.
        /// </summary>
        public string Pwd
        {
            get
            {
                return P_Pwd;
            }
            set
            {
                P_Pwd = value;
            }
        }

        /// <summary>
        /// None leaves the keyword out of the output; otherwise the stored spelling is written.
        /// </summary>
        public PersistSecurityInfoArgument PersistSecurityInfo
        {
            get
            {
                return P_PersistSecurityInfo;
            }
            set
            {
                P_PersistSecurityInfo = value;
            }
        }

        /// <summary>
        /// Beats Uid: when both are set, only "User ID=" is written.
        /// </summary>
        public string UserId
        {
            get
            {
                return P_UserID;
            }
            set
            {
                P_UserID = value;
            }
        }

        /// <summary>
        /// Written only when UserId is empty.
        /// </summary>
        public string Uid
        {
            get
            {
                return P_Uid;
            }
            set
            {
                P_Uid = value;
            }
        }

        public string WorkstationID
        {
            get
            {
                return P_WorkstationID;
            }
            set
            {
                P_WorkstationID = value;
            }
        }

        /// <summary>
        /// Zero counts as unset and is omitted from the output.
        /// </summary>
        public int ConnectionLifetime
        {
            get
            {
                return P_ConnectionLifetime;
            }
            set
            {
                P_ConnectionLifetime = value;
            }
        }

        /// <summary>
        /// None drops the keyword; any other member is written with its stored spelling.
        /// </summary>
        public ConnectionResetArgument ConnectionReset
        {
            get
            {
                return P_ConnectionReset;
            }
            set
            {
                P_ConnectionReset = value;
            }
        }

        public EnlistArgument Enlist
        {
            get
            {
                return P_Enlist;
            }
            set
            {
                P_Enlist = value;
            }
        }

        /// <summary>
        /// Zero counts as unset. The value is stored as given, with no comparison against
        /// MinPoolSize.
        /// </summary>
        public int MaxPoolSize
        {
            get
            {
                return P_MaxPoolSize;
            }
            set
            {
                P_MaxPoolSize = value;
            }
        }

        /// <summary>
        /// Zero counts as unset and is omitted, the same as MaxPoolSize.
        /// </summary>
        public int MinPoolSize
        {
            get
            {
                return P_MinPoolSize;
            }
            set
            {
                P_MinPoolSize = value;
            }
        }

        /// <summary>
        /// None drops the keyword; any other member is written with its stored spelling.
        /// </summary>
        public PoolingArgument Pooling
        {
            get
            {
                return P_Pooling;
            }
            set
            {
                P_Pooling = value;
            }
        }

        #endregion

        /// <summary>
        /// Declare must run here because ParseDataSource reads DataSource and DataSourceServer with
        /// IndexOf and Length, which need non-null strings.
        /// </summary>
        public ConnectionInfo()
        {
            Declare();

        }

        #region Methods

        /// <summary>
        /// Empty override point for subclasses; disposing is true from Dispose() and false from the
        /// finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {

        }

        /// <summary>
        /// Public entry of the dispose pattern: it runs the shared cleanup and then stops the
        /// finalizer from running it again.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Without this call the finalizer would still run later and call Dispose(false) a
            // second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only if Dispose() was never called, and passes false because other managed objects
        /// may already be collected by then.
        /// </summary>
        ~ConnectionInfo()
        {
            Dispose(false);

        }
        #endregion

        /// <summary>
        /// Builds a connection string in a fixed keyword order, one "Keyword=value;" pair per
        /// setting. For each group of synonyms, the first member with a value is written and the
        /// rest are dropped, and Provider and DataSourceServer are never written. String values go
        /// out verbatim, without quoting or escaping.
        /// </summary>
        public override string ToString()
        {
            // Any exception raised while building makes the method return an empty string, so
            // callers cannot tell a failure from an instance with nothing set.
            try
            {
                StringBuilder sb = new StringBuilder();
                string result = string.Empty;
                string keyword = string.Empty;

                // Every token starts empty, and an empty token is what marks a setting as absent
                // in the priority checks below.
                string ApplicationNameTokenString = string.Empty;
                string AttachDBFilenameTokenString = string.Empty;
                string extendedpropertiesTokenString = string.Empty;
                string InitialFileNameTokenString = string.Empty;
                string ConnectTimeoutTokenString = string.Empty;
                string ConnectionTimeoutTokenString = string.Empty;
                string CurrentLanguageTokenString = string.Empty;
                string DataSourceTokenString = string.Empty;
                string ServerTokenString = string.Empty;
                string AddressTokenString = string.Empty;
                string AddrTokenString = string.Empty;
                string NetworkAddressTokenString = string.Empty;
                string EncryptTokenString = string.Empty;
                string InitialCatalogTokenString = string.Empty;
                string DatabaseTokenString = string.Empty;
                string IntegratedSecurityTokenString = string.Empty;
                string Trusted_ConnectionTokenString = string.Empty;
                string NetworkLibraryTokenString = string.Empty;
                string NetTokenString = string.Empty;
                string PacketSizeTokenString = string.Empty;
                string PasswordTokenString = string.Empty;
                string PwdTokenString = string.Empty;
                string PersistSecurityInfoTokenString = string.Empty;
                string UserIDTokenString = string.Empty;
                string UidTokenString = string.Empty;
                string WorkstationIDTokenString = string.Empty;
                string ConnectionLifetimeTokenString = string.Empty;
                string ConnectionResetTokenString = string.Empty;
                string EnlistTokenString = string.Empty;
                string MaxPoolSizeTokenString = string.Empty;
                string MinPoolSizeTokenString = string.Empty;
                string PoolingTokenString = string.Empty;

                // Pattern used for every string setting: a null or empty value yields an empty
                // token; otherwise the token is the keyword, '=', the value and a closing ';'.
                ApplicationNameTokenString = string.IsNullOrEmpty(ApplicationName) ? string.Empty : "Application Name=" + ApplicationName + ";";
                sb.Append(ApplicationNameTokenString);

                // The three file tokens are built first so the chain below can pick exactly one.
                AttachDBFilenameTokenString = string.IsNullOrEmpty(AttachDBFileName) ? string.Empty : "AttachDBFilename=" + AttachDBFileName + ";";
                extendedpropertiesTokenString = string.IsNullOrEmpty(ExtendedProperties) ? string.Empty : "extended properties=" + ExtendedProperties + ";";
                InitialFileNameTokenString = string.IsNullOrEmpty(InitialFileName) ? string.Empty : "Initial File Name=" + InitialFileName + ";";

                // Priority is AttachDBFilename, then extended properties, then Initial File Name.
                // For example, with only ExtendedProperties = "x" set, the output gains "extended
                // properties=x;".
                if (!string.IsNullOrEmpty(AttachDBFilenameTokenString))
                {
                    sb.Append(AttachDBFilenameTokenString);
                }
                else if (!string.IsNullOrEmpty(extendedpropertiesTokenString))
                {
                    sb.Append(extendedpropertiesTokenString);
                }
                else if (!string.IsNullOrEmpty(InitialFileNameTokenString))
                {
                    sb.Append(InitialFileNameTokenString);
                }

                // Zero yields no token. The invariant culture keeps the digits and minus sign the
                // same whatever the thread culture is.
                ConnectTimeoutTokenString = ConnectTimeout == 0 ? string.Empty : "Connect Timeout=" + ConnectTimeout.ToString(CultureInfo.InvariantCulture) + ";";
                ConnectionTimeoutTokenString = ConnectionTimeout == 0 ? string.Empty : "Connection Timeout=" + ConnectionTimeout.ToString(CultureInfo.InvariantCulture) + ";";

                // Only one timeout keyword is ever written, and Connect Timeout wins whenever it
                // is non-zero.
                if (!string.IsNullOrEmpty(ConnectTimeoutTokenString))
                {
                    sb.Append(ConnectTimeoutTokenString);
                }
                else if (!string.IsNullOrEmpty(ConnectionTimeoutTokenString))
                {
                    sb.Append(ConnectionTimeoutTokenString);
                }
                // Current Language has no synonym, so it is appended directly when non-empty.
                CurrentLanguageTokenString = string.IsNullOrEmpty(CurrentLanguage) ? string.Empty : "Current Language=" + CurrentLanguage + ";";
                sb.Append(CurrentLanguageTokenString);

                // All five server spellings are turned into tokens before the chain below chooses
                // among them.
                DataSourceTokenString = string.IsNullOrEmpty(DataSource) ? string.Empty : "Data Source=" + DataSource + ";";
                ServerTokenString = string.IsNullOrEmpty(Server) ? string.Empty : "Server=" + Server + ";";
                AddressTokenString = string.IsNullOrEmpty(Address) ? string.Empty : "Address=" + Address + ";";
                AddrTokenString = string.IsNullOrEmpty(Addr) ? string.Empty : "Addr=" + Addr + ";";
                NetworkAddressTokenString = string.IsNullOrEmpty(NetworkAddress) ? string.Empty : "Network Address=" + NetworkAddress + ";";

                // Priority is Data Source, Server, Address, Addr, Network Address. For example,
                // with Server = "a" and Addr = "b", only "Server=a;" is written.
                if (!string.IsNullOrEmpty(DataSourceTokenString))
                {
                    sb.Append(DataSourceTokenString);
                }
                else if (!string.IsNullOrEmpty(ServerTokenString))
                {
                    sb.Append(ServerTokenString);
                }
                else if (!string.IsNullOrEmpty(AddressTokenString))
                {
                    sb.Append(AddressTokenString);
                }
                else if (!string.IsNullOrEmpty(AddrTokenString))
                {
                    sb.Append(AddrTokenString);
                }
                else if (!string.IsNullOrEmpty(NetworkAddressTokenString))
                {
                    sb.Append(NetworkAddressTokenString);
                }
                // None gives no token; each other member maps to a fixed lower-case word.
                EncryptTokenString = string.Empty;
                if (Encrypt == EncryptArgument.None)
                {
                    EncryptTokenString = string.Empty;
                }
                else
                {

                    switch (Encrypt)
                    {
                        case EncryptArgument.True:
                            EncryptTokenString = "Encrypt=true;";
                            break;
                        case EncryptArgument.False:
                            EncryptTokenString = "Encrypt=false;";
                            break;
                        case EncryptArgument.Yes:
                            EncryptTokenString = "Encrypt=yes;";
                            break;
                        case EncryptArgument.No:
                            EncryptTokenString = "Encrypt=no;";
                            break;
                        // Reached only by an integer cast to EncryptArgument outside its defined
                        // members, which then writes nothing.
                        default:
                            EncryptTokenString = string.Empty;
                            break;

                    }
                }
                sb.Append(EncryptTokenString);

                // Initial Catalog and Database each become a token, and the chain below keeps the
                // first non-empty one.
                InitialCatalogTokenString = string.IsNullOrEmpty(InitialCatalog) ? string.Empty : "Initial Catalog=" + InitialCatalog + ";";
                DatabaseTokenString = string.IsNullOrEmpty(Database) ? string.Empty : "Database=" + Database + ";";
                if (!string.IsNullOrEmpty(InitialCatalogTokenString))
                {
                    sb.Append(InitialCatalogTokenString);
                }
                else if (!string.IsNullOrEmpty(DatabaseTokenString))
                {
                    sb.Append(DatabaseTokenString);
                }

                // The integrated-security token is computed from IntegratedSecurity alone, using
                // the same None-to-empty rule.
                IntegratedSecurityTokenString = string.Empty;
                if (IntegratedSecurity == IntegratedSecurityArgument.None)
                {
                    IntegratedSecurityTokenString = string.Empty;
                }
                else
                {

                    switch (IntegratedSecurity)
                    {
                        case IntegratedSecurityArgument.True:
                            IntegratedSecurityTokenString = "Integrated Security=true;";
                            break;
                        case IntegratedSecurityArgument.False:
                            IntegratedSecurityTokenString = "Integrated Security=false;";
                            break;
                        case IntegratedSecurityArgument.Yes:
                            IntegratedSecurityTokenString = "Integrated Security=yes;";
                            break;
                        case IntegratedSecurityArgument.No:
                            IntegratedSecurityTokenString = "Integrated Security=no;";
                            break;
                        case IntegratedSecurityArgument.SSPI:
                            IntegratedSecurityTokenString = "Integrated Security=sspi;";
                            break;
                        // Reached only by undefined integer values cast to the enum.
                        default:
                            IntegratedSecurityTokenString = string.Empty;
                            break;

                    }
                }
                // The Trusted_Connection token is computed separately, so the chain below can fall
                // back to it.
                Trusted_ConnectionTokenString = string.Empty;
                if (TrustedConnection == IntegratedSecurityArgument.None)
                {
                    Trusted_ConnectionTokenString = string.Empty;
                }
                else
                {

                    switch (TrustedConnection)
                    {
                        case IntegratedSecurityArgument.True:
                            Trusted_ConnectionTokenString = "Trusted_Connection=true;";
                            break;
                        case IntegratedSecurityArgument.False:
                            Trusted_ConnectionTokenString = "Trusted_Connection=false;";
                            break;
                        case IntegratedSecurityArgument.Yes:
                            Trusted_ConnectionTokenString = "Trusted_Connection=yes;";
                            break;
                        case IntegratedSecurityArgument.No:
                            Trusted_ConnectionTokenString = "Trusted_Connection=no;";
                            break;
                        case IntegratedSecurityArgument.SSPI:
                            Trusted_ConnectionTokenString = "Trusted_Connection=sspi;";
                            break;
                        default:
                            Trusted_ConnectionTokenString = string.Empty;
                            break;

                    }
                }
                // Any non-None IntegratedSecurity wins. For example, IntegratedSecurity = False
                // with TrustedConnection = True writes only "Integrated Security=false;".
                if (!string.IsNullOrEmpty(IntegratedSecurityTokenString))
                {
                    sb.Append(IntegratedSecurityTokenString);
                }
                else if (!string.IsNullOrEmpty(Trusted_ConnectionTokenString))
                {
                    sb.Append(Trusted_ConnectionTokenString);
                }
                // Network Library and Net follow the same first-non-empty rule as the other
                // synonym pairs.
                NetworkLibraryTokenString = string.IsNullOrEmpty(NetworkLibrary) ? string.Empty : "Network Library=" + NetworkLibrary + ";";
                NetTokenString = string.IsNullOrEmpty(Net) ? string.Empty : "Net=" + Net + ";";

                if (!string.IsNullOrEmpty(NetworkLibraryTokenString))
                {
                    sb.Append(NetworkLibraryTokenString);
                }
                else if (!string.IsNullOrEmpty(NetTokenString))
                {
                    sb.Append(NetTokenString);
                }
                // A long zero means unset. Invariant formatting keeps large values free of group
                // separators.
                PacketSizeTokenString = PacketSize == 0 ? string.Empty : "Packet Size=" + PacketSize.ToString(CultureInfo.InvariantCulture) + ";";
                sb.Append(PacketSizeTokenString);

                // The password is written as stored, in plain text, under whichever of the two
                // spellings wins.
                PasswordTokenString = string.IsNullOrEmpty(Password) ? string.Empty : "Password=" + Password + ";";
                PwdTokenString = string.IsNullOrEmpty(Pwd) ? string.Empty : "Pwd=" + Pwd + ";";
                // Password wins over Pwd when both are non-empty.
                if (!string.IsNullOrEmpty(PasswordTokenString))
                {
                    sb.Append(PasswordTokenString);
                }
                else if (!string.IsNullOrEmpty(PwdTokenString))
                {
                    sb.Append(PwdTokenString);
                }
                // No SSPI case exists here because PersistSecurityInfoArgument has no such member.
                PersistSecurityInfoTokenString = string.Empty;
                if (PersistSecurityInfo == PersistSecurityInfoArgument.None)
                {
                    PersistSecurityInfoTokenString = string.Empty;
                }
                else
                {

                    switch (PersistSecurityInfo)
                    {
                        case PersistSecurityInfoArgument.True:
                            PersistSecurityInfoTokenString = "Persist Security Info=true;";
                            break;
                        case PersistSecurityInfoArgument.False:
                            PersistSecurityInfoTokenString = "Persist Security Info=false;";
                            break;
                        case PersistSecurityInfoArgument.Yes:
                            PersistSecurityInfoTokenString = "Persist Security Info=yes;";
                            break;
                        case PersistSecurityInfoArgument.No:
                            PersistSecurityInfoTokenString = "Persist Security Info=no;";
                            break;

                        // Reached only by undefined integer values cast to the enum.
                        default:
                            PersistSecurityInfoTokenString = string.Empty;
                            break;

                    }
                }
                sb.Append(PersistSecurityInfoTokenString);

                // User ID and Uid are built as tokens first, and the chain below keeps the first
                // non-empty one.
                UserIDTokenString = string.IsNullOrEmpty(UserId) ? string.Empty : "User ID=" + UserId + ";";
                UidTokenString = string.IsNullOrEmpty(Uid) ? string.Empty : "Uid=" + Uid + ";";
                // For example, with UserId empty and Uid = "sa", the output gains "Uid=sa;".
                if (!string.IsNullOrEmpty(UserIDTokenString))
                {
                    sb.Append(UserIDTokenString);
                }
                else if (!string.IsNullOrEmpty(UidTokenString))
                {
                    sb.Append(UidTokenString);
                }

                // Workstation ID has no synonym and is appended whenever it is non-empty.
                WorkstationIDTokenString = string.IsNullOrEmpty(WorkstationID) ? string.Empty : "Workstation ID=" + WorkstationID + ";";
                sb.Append(WorkstationIDTokenString);

                // Zero means unset, following the same rule as the other integer settings.
                ConnectionLifetimeTokenString = ConnectionLifetime == 0 ? string.Empty : "Connection Lifetime=" + ConnectionLifetime.ToString(CultureInfo.InvariantCulture) + ";";
                sb.Append(ConnectionLifetimeTokenString);

                // None drops the keyword; otherwise one of four lower-case words is written.
                ConnectionResetTokenString = string.Empty;
                if (ConnectionReset == ConnectionResetArgument.None)
                {
                    ConnectionResetTokenString = string.Empty;
                }
                else
                {

                    switch (ConnectionReset)
                    {
                        case ConnectionResetArgument.True:
                            ConnectionResetTokenString = "Connection Reset=true;";
                            break;
                        case ConnectionResetArgument.False:
                            ConnectionResetTokenString = "Connection Reset=false;";
                            break;
                        case ConnectionResetArgument.Yes:
                            ConnectionResetTokenString = "Connection Reset=yes;";
                            break;
                        case ConnectionResetArgument.No:
                            ConnectionResetTokenString = "Connection Reset=no;";
                            break;

                        // Reached only by undefined integer values cast to the enum.
                        default:
                            ConnectionResetTokenString = string.Empty;
                            break;

                    }
                }
                sb.Append(ConnectionResetTokenString);

                // Enlist uses the same None-to-empty mapping as the other flags.
                EnlistTokenString = string.Empty;
                if (Enlist == EnlistArgument.None)
                {
                    EnlistTokenString = string.Empty;
                }
                else
                {

                    switch (Enlist)
                    {
                        case EnlistArgument.True:
                            EnlistTokenString = "Enlist=true;";
                            break;
                        case EnlistArgument.False:
                            EnlistTokenString = "Enlist=false;";
                            break;
                        case EnlistArgument.Yes:
                            EnlistTokenString = "Enlist=yes;";
                            break;
                        case EnlistArgument.No:
                            EnlistTokenString = "Enlist=no;";
                            break;

                        // Reached only by undefined integer values cast to the enum.
                        default:
                            EnlistTokenString = string.Empty;
                            break;

                    }
                }
                sb.Append(EnlistTokenString);

                // The two pool sizes are written independently, each only when non-zero.
                MaxPoolSizeTokenString = MaxPoolSize == 0 ? string.Empty : "Max Pool Size=" + MaxPoolSize.ToString(CultureInfo.InvariantCulture) + ";";
                sb.Append(MaxPoolSizeTokenString);

                MinPoolSizeTokenString = MinPoolSize == 0 ? string.Empty : "Min Pool Size=" + MinPoolSize.ToString(CultureInfo.InvariantCulture) + ";";
                sb.Append(MinPoolSizeTokenString);

                // Pooling is the last keyword written, so the produced string ends with it
                // whenever it is set.
                PoolingTokenString = string.Empty;
                if (Pooling == PoolingArgument.None)
                {
                    PoolingTokenString = string.Empty;
                }
                else
                {

                    switch (Pooling)
                    {
                        case PoolingArgument.True:
                            PoolingTokenString = "Pooling=true;";
                            break;
                        case PoolingArgument.False:
                            PoolingTokenString = "Pooling=false;";
                            break;
                        case PoolingArgument.Yes:
                            PoolingTokenString = "Pooling=yes;";
                            break;
                        case PoolingArgument.No:
                            PoolingTokenString = "Pooling=no;";
                            break;

                        // Reached only by undefined integer values cast to the enum.
                        default:
                            PoolingTokenString = string.Empty;
                            break;

                    }
                }
                sb.Append(PoolingTokenString);

                // Every token ends in ';', so a non-empty result also ends in ';'. With nothing
                // set, the result is empty.
                return sb.ToString();
            }
            catch
            {
                // Swallows whatever the builder raised and returns an empty string instead.
                return string.Empty;
            }

        }

        /// <summary>
        /// Derives DataSourceServer from DataSource by cutting at a backslash or comma and by
        /// mapping "(local)" to a loopback address. It expects both strings to be non-null; Declare
        /// and Parse's check for a non-empty value keep that true on the normal path.
        /// </summary>
        private void ParseDataSource()
        {
            DataSourceServer = string.Empty;
            // IndexOf greater than zero ignores a separator at position 0, so a value such as
            // "\inst" is not cut to an empty host. For example, "srv\inst" gives "srv".
            if (DataSource.IndexOf('\\') > 0)
            {
                DataSourceServer = DataSource.Substring(0, DataSource.IndexOf('\\'));
            }
            // Runs only when the backslash check set no host. "srv,1433" gives "srv", and
            // "srv\inst,1433" keeps "srv" from the backslash cut.
            if (DataSource.IndexOf(',') > 0 && DataSourceServer.Length == 0)
            {
                DataSourceServer = DataSource.Substring(0, DataSource.IndexOf(','));
            }

            // Compared in lower case with the invariant culture, so "(LOCAL)" also matches and
            // becomes 127.0.0.1.
            if ((DataSourceServer.Length == 0 ? DataSource : DataSourceServer).ToLower(CultureInfo.InvariantCulture) == "(local)")
            {
                DataSourceServer = "127.0.0.1";
            }

            // Falls back to the whole value when no rule above set a host. For example, a Data
            // Source of "db01" gives DataSourceServer "db01".
            if (DataSourceServer.Length == 0)
            {
                DataSourceServer = DataSource;
            }

        }
        /// <summary>
        /// Reads "key=value;" pairs into the matching properties, adding to or overwriting what is
        /// already set. Null or empty input changes nothing. Unknown keys, entries with an empty
        /// key or value, and entries without exactly one '=' are skipped. A numeric value that does
        /// not parse throws, and items before it have already been applied by then.
        /// </summary>
        public void Parse(string source)
        {
            try
            {
                // Together with the check below, null and empty input both leave every field as it
                // was.
                if (source != null)
                {
                    if (!string.IsNullOrEmpty(source))
                    {

                        // Swaps each "==" for a placeholder so that the '=' split below does not
                        // break a value apart. For example, "Pwd=a==b" stays in two parts, and the
                        // value comes back as "a==b".
                        source = source.Replace("==", "#Equal#");

                        // Splits on every ';' without regard to quoting. A trailing ';' gives an
                        // empty item, which the part-count check then skips.
                        string[] arguments = source.Split(';');
                        for (int i = 0; i < arguments.Length; i++)
                        {
                            string item = arguments[i];
                            // The placeholder still stands in for any "==", so only single '='
                            // signs separate parts here.
                            string[] bits = item.Split('=');

                            // Exactly two parts are required. An item with no '=' gives one part,
                            // and "a=b=c" gives three; both are skipped.
                            if (bits.Length == 2)
                            {
                                // Restores the doubled '=' that the placeholder replaced, in both
                                // the key and the value.
                                bits[0] = bits[0].Replace("#Equal#", "==");
                                bits[1] = bits[1].Replace("#Equal#", "==");
                                // "Password=" has an empty value and is skipped, so the property
                                // keeps its earlier value instead of being cleared.
                                if (bits[0].Length != 0 && bits[1].Length != 0)
                                {

                                    // Keys are trimmed and upper-cased, so " data source " matches
                                    // DATA SOURCE. Plain string values are stored untrimmed:
                                    // "Server= x" stores " x".
                                    switch (bits[0].ToUpperInvariant().Trim())
                                    {
                                        case "PROVIDER":
                                            Provider = bits[1];
                                            break;
                                        case "APPLICATION NAME":
                                            ApplicationName = bits[1];
                                            break;
                                        case "ATTACHDBFILENAME":
                                            AttachDBFileName = bits[1];
                                            break;
                                        case "EXTENDED PROPERTIES":
                                            ExtendedProperties = bits[1];
                                            break;
                                        case "INITIAL FILE NAME":
                                            InitialFileName = bits[1];
                                            break;
                                        case "CONNECT TIMEOUT":
                                            // int.Parse throws FormatException or
                                            // OverflowException on bad text. The catch at the end
                                            // rethrows it, and values set by earlier items remain.
                                            ConnectTimeout = int.Parse(bits[1], CultureInfo.InvariantCulture);
                                            break;
                                        case "CONNECTION TIMEOUT":
                                            ConnectionTimeout = int.Parse(bits[1], CultureInfo.InvariantCulture);
                                            break;
                                        case "CURRENT LANGUAGE":
                                            CurrentLanguage = bits[1];
                                            break;
                                        // DataSource has to be assigned before ParseDataSource
                                        // runs, because it reads the new value through the
                                        // property.
                                        case "DATA SOURCE":
                                            DataSource = bits[1];
                                            ParseDataSource();
                                            break;
                                        case "SERVER":
                                            Server = bits[1];
                                            break;
                                        case "ADDRESS":
                                            Address = bits[1];
                                            break;
                                        case "ADDR":
                                            Addr = bits[1];
                                            break;
                                        case "NETWORK ADDRESS":
                                            NetworkAddress = bits[1];
                                            break;
                                        case "ENCRYPT":
                                            // Flag values are trimmed and upper-cased before
                                            // matching, unlike string values.
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    Encrypt = EncryptArgument.True;
                                                    break;
                                                case "FALSE":
                                                    Encrypt = EncryptArgument.False;
                                                    break;
                                                case "YES":
                                                    Encrypt = EncryptArgument.Yes;
                                                    break;
                                                case "NO":
                                                    Encrypt = EncryptArgument.No;
                                                    break;

                                                // Any unrecognised word, such as "strict", sets
                                                // None, which clears an earlier value and drops
                                                // Encrypt from ToString's output.
                                                default:
                                                    Encrypt = EncryptArgument.None;
                                                    break;

                                            }
                                            break;
                                        case "INITIAL CATALOG":
                                            InitialCatalog = bits[1];
                                            break;
                                        case "DATABASE":
                                            Database = bits[1];
                                            break;
                                        case "INTEGRATED SECURITY":
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    IntegratedSecurity = IntegratedSecurityArgument.True;
                                                    break;
                                                case "FALSE":
                                                    IntegratedSecurity = IntegratedSecurityArgument.False;
                                                    break;
                                                case "YES":
                                                    IntegratedSecurity = IntegratedSecurityArgument.Yes;
                                                    break;
                                                case "NO":
                                                    IntegratedSecurity = IntegratedSecurityArgument.No;
                                                    break;

                                                case "SSPI":
                                                    IntegratedSecurity = IntegratedSecurityArgument.SSPI;
                                                    break;
                                                // Unrecognised text resets IntegratedSecurity to
                                                // None, letting TrustedConnection win in ToString.
                                                default:
                                                    IntegratedSecurity = IntegratedSecurityArgument.None;
                                                    break;

                                            }
                                            break;
                                        case "TRUSTED_CONNECTION":
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    TrustedConnection = IntegratedSecurityArgument.True;
                                                    break;
                                                case "FALSE":
                                                    TrustedConnection = IntegratedSecurityArgument.False;
                                                    break;
                                                case "YES":
                                                    TrustedConnection = IntegratedSecurityArgument.Yes;
                                                    break;
                                                case "NO":
                                                    TrustedConnection = IntegratedSecurityArgument.No;
                                                    break;

                                                case "SSPI":
                                                    TrustedConnection = IntegratedSecurityArgument.SSPI;
                                                    break;
                                                // Unrecognised text resets TrustedConnection to
                                                // None, which drops it from the output.
                                                default:
                                                    TrustedConnection = IntegratedSecurityArgument.None;
                                                    break;

                                            }
                                            break;
                                        case "NETWORK LIBRARY":
                                            NetworkLibrary = bits[1];
                                            break;
                                        case "NET":
                                            Net = bits[1];
                                            break;
                                        case "PACKET SIZE":
                                            // Parsed as long; bad or out-of-range text throws,
                                            // following the same rule as the int settings.
                                            PacketSize = long.Parse(bits[1], CultureInfo.InvariantCulture);
                                            break;
                                        case "PASSWORD":
                                            Password = bits[1];
                                            break;
                                        case "PWD":
                                            Pwd = bits[1];
                                            break;
                                        case "PERSIST SECURITY INFO":
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    PersistSecurityInfo = PersistSecurityInfoArgument.True;
                                                    break;
                                                case "FALSE":
                                                    PersistSecurityInfo = PersistSecurityInfoArgument.False;
                                                    break;
                                                case "YES":
                                                    PersistSecurityInfo = PersistSecurityInfoArgument.Yes;
                                                    break;
                                                case "NO":
                                                    PersistSecurityInfo = PersistSecurityInfoArgument.No;
                                                    break;

                                                // "SSPI" and any other unrecognised word land here
                                                // and set None.
                                                default:
                                                    PersistSecurityInfo = PersistSecurityInfoArgument.None;
                                                    break;

                                            }
                                            break;
                                        case "USER ID":
                                            UserId = bits[1];
                                            break;
                                        case "UID":
                                            Uid = bits[1];
                                            break;
                                        case "WORKSTATION ID":
                                            WorkstationID = bits[1];
                                            break;
                                        case "CONNECTION LIFETIME":
                                            // int.Parse, with the same throw-and-rethrow behaviour
                                            // as the timeouts.
                                            ConnectionLifetime = int.Parse(bits[1], CultureInfo.InvariantCulture);
                                            break;
                                        case "CONNECTION RESET":
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    ConnectionReset = ConnectionResetArgument.True;
                                                    break;
                                                case "FALSE":
                                                    ConnectionReset = ConnectionResetArgument.False;
                                                    break;
                                                case "YES":
                                                    ConnectionReset = ConnectionResetArgument.Yes;
                                                    break;
                                                case "NO":
                                                    ConnectionReset = ConnectionResetArgument.No;
                                                    break;

                                                // Unrecognised text sets None, dropping the keyword
                                                // from the output.
                                                default:
                                                    ConnectionReset = ConnectionResetArgument.None;
                                                    break;

                                            }
                                            break;
                                        case "ENLIST":
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    Enlist = EnlistArgument.True;
                                                    break;
                                                case "FALSE":
                                                    Enlist = EnlistArgument.False;
                                                    break;
                                                case "YES":
                                                    Enlist = EnlistArgument.Yes;
                                                    break;
                                                case "NO":
                                                    Enlist = EnlistArgument.No;
                                                    break;

                                                // Unrecognised text sets None, dropping the keyword
                                                // from the output.
                                                default:
                                                    Enlist = EnlistArgument.None;
                                                    break;

                                            }
                                            break;
                                        case "MAX POOL SIZE":
                                            // Both pool sizes accept any int text, including
                                            // negatives, and store it as given.
                                            MaxPoolSize = int.Parse(bits[1], CultureInfo.InvariantCulture);
                                            break;
                                        case "MIN POOL SIZE":
                                            MinPoolSize = int.Parse(bits[1], CultureInfo.InvariantCulture);
                                            break;
                                        case "POOLING":
                                            switch (bits[1].ToUpperInvariant().Trim())
                                            {
                                                case "TRUE":
                                                    Pooling = PoolingArgument.True;
                                                    break;
                                                case "FALSE":
                                                    Pooling = PoolingArgument.False;
                                                    break;
                                                case "YES":
                                                    Pooling = PoolingArgument.Yes;
                                                    break;
                                                case "NO":
                                                    Pooling = PoolingArgument.No;
                                                    break;

                                                // Unrecognised text sets None, dropping the keyword
                                                // from the output.
                                                default:
                                                    Pooling = PoolingArgument.None;
                                                    break;
                                            }
                                            break;
                                        // Unknown keywords are ignored silently and leave every
                                        // field unchanged.
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            catch
            {
                // A bare throw rethrows the same exception with its stack trace intact, so this
                // behaves as if there were no catch.
                throw;
            }

        }

        /// <summary>
        /// Puts every field into its unset state: empty strings, zero numbers and None flags.
        /// ToString turns this state into an empty string. The non-null strings are what
        /// ParseDataSource needs before it calls IndexOf and reads Length.
        /// </summary>
        private void Declare()
        {
            P_ApplicationName = string.Empty;
            P_AttachDBFilename = string.Empty;
            P_extendedproperties = string.Empty;
            P_InitialFileName = string.Empty;
            P_ConnectTimeout = 0;
            P_ConnectionTimeout = 0;
            P_CurrentLanguage = string.Empty;
            P_DataSource = string.Empty;
            // Must be non-null before the first ParseDataSource call, which reads its Length.
            P_DataSourceServer = string.Empty;
            P_Server = string.Empty;
            P_Address = string.Empty;
            P_Addr = string.Empty;
            P_NetworkAddress = string.Empty;
            P_Encrypt = EncryptArgument.None;
            P_InitialCatalog = string.Empty;
            P_Database = string.Empty;
            P_IntegratedSecurity = IntegratedSecurityArgument.None;
            P_Trusted_Connection = IntegratedSecurityArgument.None;
            P_Provider = string.Empty;
            P_NetworkLibrary = string.Empty;
            P_Net = string.Empty;
            // Zero means unset, so ToString leaves Packet Size out.
            P_PacketSize = 0;
            P_Password = string.Empty;
            P_Pwd = string.Empty;
            P_PersistSecurityInfo = PersistSecurityInfoArgument.None;
            P_UserID = string.Empty;
            P_Uid = string.Empty;
            P_WorkstationID = string.Empty;
            P_ConnectionLifetime = 0;
            P_ConnectionReset = ConnectionResetArgument.None;
            P_Enlist = EnlistArgument.None;
            P_MaxPoolSize = 0;
            P_MinPoolSize = 0;
            P_Pooling = PoolingArgument.None;

        }

    }
}
