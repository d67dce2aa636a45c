using System;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Imports.Employees;

namespace Workforce.LorlaTor.Services.Imports
{
    /// <summary>
    /// Chooses the importer for an import type. Delimited files get the delimited importer with
    /// the code's delimiter; a direct database import reads the connection string from the
    /// import type's Filename and its query from the GenericImports.Database.SQL setting. A code
    /// without an importer gives null.
    /// </summary>
    public static class GenericImportFactory
    {
        public static EmployeeStreamImporter GetEmployeeImporter(GenericImportType importType)
        {
            if (importType == null)
                throw new ArgumentNullException("importType");

            switch (importType.Code)
            {
                case GenericImportTypeCode.CSV:
                    return new EmployeeDelimitedFileImporter(importType.Filename, importType.Code, ',');

                case GenericImportTypeCode.TabDelimited:
                    return new EmployeeDelimitedFileImporter(importType.Filename, importType.Code, '\t');

                case GenericImportTypeCode.PipeDelimited:
                    return new EmployeeDelimitedFileImporter(importType.Filename, importType.Code, '|');

                case GenericImportTypeCode.DirectDatabase:
                    string sql = IoC.Resolve<IConfiguration>().GetString(SiteSettingConfigSwitches.GenericImportDatabaseSQL, string.Empty);
                    return new EmployeeDirectDatabaseImporter(importType.Filename, sql);

                default:
                    return null;
            }
        }
    }
}
