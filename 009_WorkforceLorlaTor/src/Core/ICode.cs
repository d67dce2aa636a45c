/*
 * Code records with a description, a Guid Id, static and no-longer-used flags, Clear, and cloning
 * through ICloneable.
 */
#pragma warning disable 1591
using System;

namespace Workforce.LorlaTor.Core
{
    public interface ICode : ICloneable
    {
        string Description { get; set; }
        Guid Id { get; set; }
        bool IsStatic { get; set; }
        bool IsNoLongerUsed { get; set; }
        string ToString();
        void Clear();
    }
}
