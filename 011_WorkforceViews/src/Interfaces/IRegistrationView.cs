/*
 * Disposable dialog contract driven by an attached RegistrationPresenter. Every data member is a
 * read-write property: client id, group name, four int counts, two integration flags, payroll
 * interface and validation cycle types, registration code and expiry details. ExpiryMessageColor
 * is a System.Drawing.Color, so the message colour is chosen by the presenter, not the view.
 */
using System;
using System.Drawing;
using Workforce.LorlaTor.Core.Registration;
using Workforce.Views.Presenters;

namespace Workforce.Views.Interfaces
{
    public interface IRegistrationView : IDisposable
    {
        bool IsReadOnly { get; set; }
        void DisplayWarning(string text, string caption);        
        void AttachPresenter(RegistrationPresenter presenter);
        void DetachPresenter();
        int ClientId { get; set; }
        string GroupName { get; set; }
        int EmployeeCount { get; set; }
        int SiteCount { get; set; }
        int KioskCount { get; set; }
        int WorkstationCount { get; set; }
        bool SolvevioIntegration { get; set; }
        bool  IsAuctionsEnabled { get; set; }
        PayrollInterfaceType PayrollInterface { get; set; }
        ValidationCycle ValidationCycle { get; set; }
        string RegistrationCode { get; set; }
        DateTime ExpiryDate { get; set; }
        string ExpiryMessage { get; set; }
        Color ExpiryMessageColor { get; set; }
        bool Display();
    }
}
