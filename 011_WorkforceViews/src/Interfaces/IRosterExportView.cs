/*
 * Declares the view contract for exporting rosters. A RosterExportPresenter attaches itself, lists
 * sites with their selection state, sets the week ending and RosterExportType, and adds one result
 * row per Employee carrying a RosterExportStatus and message text.
 */
using System;
using Workforce.LorlaTor.Core;

using WorkforceManagement.Views.RosterExporter;

namespace Workforce.Views.Interfaces
{
    public interface IRosterExportView : IDisposable
    {
        void AddSite(Area site, bool isSelected);
        /// <summary>
        /// IsExportEnabled and IsExecuteEnabled are independent flags, so a presenter sets each on
        /// its own.
        /// </summary>
        bool IsExportEnabled { get; set; }
        bool IsExecuteEnabled { get; set; }
        void BeginUpdate();
        void EndUpdate();
        void Clear();
        void AddRecord(Employee employee, RosterExportStatus status, string statusMessage);
        void AttachPresenter(RosterExportPresenter presenter);
        void RemovePresenter();
        void SetWeekending(DateTime weekEnding);
        void SetExportType(RosterExportType exportType);
        bool Display();
        void DisplayInformation(string message, string title);
        void ClearSites();
    }
}
