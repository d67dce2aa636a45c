using System;

namespace RENDALOR.Security
{
    /// <summary>
    /// Flags to define security levels
    /// </summary>
    [FlagsAttribute]
    public enum PermissionFlag
    {
        None = 0,
        Add = 1,
        Edit = 2,
        View = 4,
        Delete = 8,
        // for tasks
        Execute = 16,
    }
}
