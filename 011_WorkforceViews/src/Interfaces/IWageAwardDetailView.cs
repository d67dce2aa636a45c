/*
 * Declares a view that shows a wage award's description and Guid id, with a boolean result from
 * Display.
 */
namespace Workforce.Views.Interfaces
{
    using System;

    public interface IWageAwardDetailView : IDisposable
    {
        bool Display();
        string Description { get; set; }

        Guid Id { get; set; }
    }
}
