/*
 * Employee export formats: None, ZKCSV or GenericCSV, numbered 0–2.
 */
namespace Workforce.LorlaTor.Core
{
    public enum EmployeeExportType
    {
        None = 0,
        ZKCSV = 1,
        GenericCSV = 2,
    }
}
