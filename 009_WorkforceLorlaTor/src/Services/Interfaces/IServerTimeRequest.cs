/*
 * Exposes the server's current time as a single read-only DateTime property.
 */
using System;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IServerTimeRequest
    {
        DateTime CurrentTime { get; }
    }
}
