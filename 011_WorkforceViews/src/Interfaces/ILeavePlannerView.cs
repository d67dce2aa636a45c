/*
 * Disposable planner contract displayed for one site Guid, with a read-write edit flag.
 */
using System;
namespace Workforce.Views.Interfaces
{
    public interface ILeavePlannerView : IDisposable
    {
        void Display(Guid forSiteId);
        bool CanEdit { get; set; }
    }
}
