/*
 * Declares the view contract for editing one wage classification: a
 * WageClassificationEditPresenter attaches itself, sets the number, captions, description and
 * rate, bounds the number, and validates.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.Views.Presenters;

    public interface IWageClassificationEditView : IDisposable
    {
        void AttachPresenter(WageClassificationEditPresenter presenter);
        int Classification { get; set; }
        string ClassificationCaption { get; set; }
        string Description { get; set; }
        /// <summary>
        /// The bounds are set through methods rather than properties, so the current limits cannot
        /// be read back through this contract.
        /// </summary>
        void MaximumClassificationNumber(int value);
        void MinimumClassificationNumber(int value);
        decimal Rate { get; set; }
        string RateLabel { get; set; }
        bool ValidateClassification();
        bool Display();
    }
}
