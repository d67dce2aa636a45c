/*
 * Declares a view that edits one EmployeeVisa through Edit, returning bool, and exposes the result
 * through Visa.
 */
using System;
using Workforce.LorlaTor.Core;

namespace Workforce.Views.Interfaces
{
    public interface IVisaEditorItemView : IDisposable
    {
        EmployeeVisa Visa { get; }
        bool Edit(EmployeeVisa visa);
    }
}
