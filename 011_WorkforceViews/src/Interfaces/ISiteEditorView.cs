/*
 * Declares the view contract for the site editor. A SiteEditorPresenter attaches itself, calls
 * Setup, builds the area tree through AddChildren, and fills the revenue streams, revenue
 * locations and revenue sites with their selection state. CheckForChanges, RequiresSave and Save
 * let the presenter decide whether pending edits need saving.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Core.Printing;
    using Workforce.Views.Presenters;

    public interface ISiteEditorView : IDisposable
    {
        bool IsEditEnabled { get; set; }
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        /// <summary>
        /// Returns a TreeNode of the same type as the parent argument, so a caller can pass the
        /// result back in as a parent to build deeper levels.
        /// </summary>
        TreeNode AddChildren(TreeNode parent, Area area);
        void AddNewRevenueStream(RevenueStream rs);
        void AddRevenueLocation(RevenueLocation location, bool isSelected);
        void AddRevenueSite(RevenueSite site, bool isSelected);
        void AddSiteFilter(Area area, bool isSelected);
        void AddSiteRevenueStream(RevenueStream revenueStream);
        void AttachPresenter(SiteEditorPresenter presenter);
        void BeginUpdate();
        /// <summary>
        /// Both CheckForChanges and Save return bool, giving the caller an outcome to act on before
        /// it continues.
        /// </summary>
        bool CheckForChanges();
        void Clear();
        void ClearRevenueLocation();
        void ClearRevenueSite();
        void ClearRevenueStreams();
        void DisplaySite(Area site);
        void EndUpdate();
        bool IsRevenueSiteReadOnly { get; set; }
        bool IsPayrollCodeEditable { get; set; }
        string PayrollCode { get; set; }
        void Print(PrintElement element);
        void RemovePresenter();
        void RemoveRevenueStream(RevenueStream rs);
        bool RequiresSave { get; set; }
        /// <summary>
        /// Get-only enumeration, so streams are changed through AddNewRevenueStream,
        /// AddSiteRevenueStream and RemoveRevenueStream, not through this property.
        /// </summary>
        IEnumerable<RevenueStream> RevenueStreams { get; }
        bool Save();
        void Setup();
        TargetType TargetApplicationType { get; set; }
        decimal WageCost { get; set; }
        bool Display();
        bool CanAddSites { get; set; }
        bool IsIntegratedToSolvevio { get; set; }
    }
}
