/*
 * A version of the program's database schema as recorded in the database.
 */
using System;

namespace Workforce.LorlaTor.Core
{
    public class ApplicationVersion
    {
        public Version DatabaseVersion { get; set; }
    }
}
