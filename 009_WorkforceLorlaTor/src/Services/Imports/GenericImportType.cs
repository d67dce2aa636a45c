namespace Workforce.LorlaTor.Services.Imports
{
    /// <summary>
    /// What an import reads: the kind of record, the source format, and the file name (for a
    /// direct database import, the connection string).
    /// </summary>
    public class GenericImportType
    {
        public GenericImportType()
            : this(GenericImportRecordType.None)
        {
        }

        public GenericImportType(GenericImportRecordType recordType)
        {
            RecordType = recordType;
            Code = GenericImportTypeCode.None;
            Filename = string.Empty;
        }

        public GenericImportRecordType RecordType { get; set; }
        public GenericImportTypeCode Code { get; set; }
        public string Filename { get; set; }
    }
}
