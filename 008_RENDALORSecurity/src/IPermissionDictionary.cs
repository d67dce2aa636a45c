/*
 * A contract for a registry of permission groups that expands a security bit into the keys able to
 * grant it.
 */
using System.Collections.Generic;

namespace RENDALOR.Security
{
    public interface IPermissionDictionary
    {
        IEnumerable<PermissionGroup> Groups { get; }
        PermissionGroup AddGroup(PermissionGroup group);
        int[] ValidKeys(int securityFlag);
    }
}
