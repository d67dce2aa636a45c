using System;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Shows a report's title and its comments.
    /// </summary>
    public interface IReportInfoView : IDisposable
    {
        void SetLabel(string label);
        void SetDescription(string description);
        void Display();
    }
}
