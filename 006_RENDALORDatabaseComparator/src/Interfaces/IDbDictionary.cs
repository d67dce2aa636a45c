using System.Collections.ObjectModel;
using RENDALOR.Database.Comparator.Core;

namespace RENDALOR.Database.Comparator.Interfaces
{
    /// <summary>
    /// Defines the interface for a database dictionary on system xtypes.
    /// </summary>
    public interface IDbDictionary
    {
        /// <summary>
        /// Determines if a xtype requires a collation.
        /// </summary>
        /// <param name="dataName">the name of the data type.</param>
        /// <returns>true if collation is required.</returns>
        bool RequiresCollation(string dataName);

        /// <summary>
        /// Determines if a xtype requires a collation.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>true if collation is required.</returns>
        bool RequiresCollation(int xType);

        /// <summary>
        /// Determines if a xtype requires a length value.
        /// </summary>
        /// <param name="dataName">the name of the data type.</param>
        /// <returns>true if length is required.</returns>
        bool RequiresLength(string dataName);

        /// <summary>
        /// Determine is a xtype requires a length value.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>true if length is required.</returns>
        bool RequiresLength(int xType);

        /// <summary>
        /// Determines if a xtype requires a precision value.
        /// </summary>
        /// <param name="dataName">the name of the data type.</param>
        /// <returns>true if precision is required.</returns>
        bool RequiresPrecision(string dataName);

        /// <summary>
        /// Determine is a xtype requires a precision value.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>true if precision is required.</returns>
        bool RequiresPrecision(int xType);

        /// <summary>
        /// Determines if a xtype supports unicode.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>true if type supports unicode.</returns>
        bool IsUnicodeType(string dataName);

        /// <summary>
        /// Determines if a xtype supports unicode.
        /// </summary>
        /// <param name="xType">the xtype value</param>
        /// <returns>true if the type supports unicode.</returns>
        bool IsUnicodeType(int xType);

        /// <summary>
        /// Determines the default precision for a xtype.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the default precision value.</returns>
        int DefaultPrecision(string dataName);

        /// <summary>
        /// Determines the default precision for a xtype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the default precision value.</returns>
        int DefaultPrecision(int xType);

        /// <summary>
        /// Determines the default scale for a xtype.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the default scale value.</returns>
        int DefaultScale(string dataName);

        /// <summary>
        /// Determines the default scale for a xtype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the default scale value.</returns>
        int DefaultScale(int xType);

        /// <summary>
        /// Determines the maximum scale value of a xtype.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the maximum scale value.</returns>
        int MaximumScale(string dataName);

        /// <summary>
        /// Determines the maximum ascale value of a xtype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the maximum scale value.</returns>
        int MaximumScale(int xType);

        /// <summary>
        /// Determines the maximum precision value of a xtype.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the maximum precision value.</returns>
        int MaximumPrecision(string dataName);

        /// <summary>
        /// Determines the maximum precision value of a xtype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the maximum precision value.</returns>
        int MaximumPrecision(int xType);

        /// <summary>
        /// Determines the xtype value for a datatype.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the xtype value.</returns>
        int XType(string dataName);

        /// <summary>
        /// Determines the name of the datatype for a xtype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the name of the datatype.</returns>
        string DataName(int xType);

        /// <summary>
        /// Determines the classification for a xtype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the xtype grouping as an enumeration.</returns>
        XTypeGroups XTypeGroup(int xType);

        /// <summary>
        /// Determines the default value for a datatype.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the default value.</returns>
        string DefaultValue(string dataName);

        /// <summary>
        /// Determines the default value for a xtype.
        /// </summary>
        /// <param name="xType">the datatype xtype</param>
        /// <returns>the default value as a string.</returns>
        string DefaultValue(int xType);

        /// <summary>
        /// Determines the default length for a data type.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>the default length value.</returns>
        int DefaultLength(string dataName);

        /// <summary>
        /// Determines the default length for a datatype.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>the default length value.</returns>
        int DefaultLength(int xType);

        /// <summary>
        /// Determines if a xtype requires quotes around its values.
        /// </summary>
        /// <param name="dataName">the name of the datatype.</param>
        /// <returns>true if quotes are required.</returns>
        bool RequiresQuotes(string dataName);

        /// <summary>
        /// Determines if a xtype requires quotes around its values.
        /// </summary>
        /// <param name="xType">the xtype value.</param>
        /// <returns>true if quotes are required.</returns>
        bool RequiresQuotes(int xType);

        /// <summary>
        /// Determines if a datatype allows has a default or not.
        /// </summary>
        /// <param name="column">the column to investigate.</param>
        /// <returns>true if datatype allows a default.</returns>
        bool AllowsDefault(DbColumn column);

        /// <summary>
        /// Determines if a datatype can be an identity.
        /// </summary>
        /// <param name="column">the column to investigate.</param>
        /// <returns>true if datatype can be an identity.</returns>
        bool CanBeIdentity(DbColumn column);

        /// <summary>
        /// Adds a database dictionary entry.
        /// </summary>
        /// <param name="entry">the entry to add.</param>
        void AddEntry(DbDictionaryEntry entry);

        /// <summary>
        /// Gets an entry from the database dictionary by index (0-based).
        /// </summary>
        /// <param name="index">the index in the collection to retrieve.</param>
        /// <returns>the entry.</returns>
        DbDictionaryEntry Entry(int index);

        /// <summary>
        /// Gets the collection of dictionary entries.
        /// </summary>
        Collection<DbDictionaryEntry> Entries { get; }

        /// <summary>
        /// Gets the minimum column length in characters.
        /// </summary>
        int MinimumColumnLength { get; }

        /// <summary>
        /// Gets the format for datetime types.
        /// </summary>
        string DateTimeFormat { get; }
    }
}
