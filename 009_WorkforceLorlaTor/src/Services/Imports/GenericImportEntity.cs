/*
 * Lists the record kinds and source formats an import can name; each enum has a string type
 * converter and None at zero, its default value.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Workforce.LorlaTor.Services.Imports
{
    [TypeConverter(typeof(GenericImportRecordTypeStringConverter))]    
	public enum GenericImportRecordType
	{
		None = 0,
		Employee = 1
	}

    [TypeConverter(typeof(GenericImportTypeCodeStringConverter))]    
	public enum GenericImportTypeCode
	{
		None = 0,
        CSV = 1,
        TabDelimited = 2,
        PipeDelimited = 3,
		XML = 4,
		JSON = 5,
		DirectDatabase = 6
	}
}
