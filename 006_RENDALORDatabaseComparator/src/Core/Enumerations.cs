namespace RENDALOR.Database.Comparator.Core
{
    /// <summary>
    /// Defines the SQL target enumeration
    /// </summary>
    public enum SQLTarget
    {
        /// <summary>
        /// The SQLTarget is Microsoft SQL Server 2000.
        /// </summary>
        MSSQL2000,
        /// <summary>
        /// The SQLTarget is Microsoft SQL Server 2005.
        /// </summary>
        MSSQL2005,
        /// <summary>
        /// The SQLTarget is Microsoft SQL Server 2008.
        /// </summary>
        MSSQL2008
    }

    /// <summary>
    /// Defines the column default settings enumeration.
    /// </summary>
    public enum ColumnDefaultSettings
    {
        /// <summary>
        /// A constant value.
        /// </summary>
        Default,
        /// <summary>
        /// A database function.
        /// </summary>
        Function
    }

    /// <summary>
    /// Defines the xtype groups
    /// </summary>
    public enum XTypeGroups
    {
        /// <summary>
        /// The xtype is an integer.
        /// </summary>
        Integer,
        /// <summary>
        /// The xtype is a real number.
        /// </summary>
        Real,
        /// <summary>
        /// The xtype is a string.
        /// </summary>
        String,
        /// <summary>
        /// The xtype is a large object.
        /// </summary>
        LargeObject
    }

    /// <summary>
    /// Defines the database model change type enumeration.
    /// </summary>
    public enum DbModification
    {
        /// <summary>
        /// Change indicates the element was added.
        /// </summary>
        Add,
        /// <summary>
        /// Change indicates the element was removed.
        /// </summary>
        Remove,
        /// <summary>
        /// Change indicates the element was modified.
        /// </summary>
        Update
    }

    /// <summary>
    /// Defines the database constraint rule
    /// </summary>
    public enum DbConstraintRule
    {
        /// <summary>
        /// No action.
        /// </summary>
        NoAction,
        /// <summary>
        /// Cascade.
        /// </summary>
        Cascade,
        /// <summary>
        /// Set to null.
        /// </summary>
        SetNull,
        /// <summary>
        /// Set to default.
        /// </summary>
        SetDefault
    }

    /// <summary>
    /// Defines the SQL file type for handing based on the type
    /// </summary>
    public enum SQLFileType
    {
        /// <summary>
        /// Denotes a stored procedure file.
        /// </summary>
        StoredProcedure,
        /// <summary>
        /// Denotes a trigger file.
        /// </summary>
        Trigger,
        /// <summary>
        /// Denotes a view file.
        /// </summary>
        View,
        /// <summary>
        /// Denotes a table file.
        /// </summary>
        Table,
        /// <summary>
        /// Denotes a miscellaneous file.
        /// </summary>
        Misc,
        /// <summary>
        /// Denotes a function file.
        /// </summary>
        Function,
        /// <summary>
        /// Denotes a user defined type file.
        /// </summary>
        UserDefinedType
    }
}
