/*
 * Declares the view contract for editing revenue streams and their child streams. A
 * RevenueStreamEditPresenter attaches itself, fills the view through Clear and Add calls for
 * streams, children, sites, revenue locations and revenue groups, and sets command availability
 * through the Is...Enabled flags. BeginUpdate and EndUpdate are declared as a pair that a
 * presenter can wrap around a batch of these calls.
 */
namespace Workforce.Views.Interfaces
{
    using System;
    using Workforce.LorlaTor.Core;
    using Workforce.Views.Presenters;

    public interface IRevenueStreamEditorView : IDisposable
    {
        bool IsAddEnabled { get; set; }
        bool IsDeleteEnabled { get; set; }
        bool IsEditEnabled { get; set; }

        /// <summary>
        /// AddChildren, AddRevenueStream and AttachRevenueStream all take a RevenueStream; only
        /// AttachRevenueStream also receives the parent, so that is the one call where the caller
        /// states the placement.
        /// </summary>
        void AddChildren(RevenueStream revenueStream);
        void AddRevenueStream(RevenueStream revenueStream);
        void UpdateRevenueStream(RevenueStream revenueStream);
        void UpdateRevenueGroup(RevenueStream revenueStream);
        void AddSite(Area area, bool isSelected);
        void AttachPresenter(RevenueStreamEditPresenter presenter);
        void RemovePresenter();
        void AttachRevenueStream(RevenueStream parent, RevenueStream revenueStream);
        void ClearRevenueStream();
        void ClearChildren();
        void ClearSites();
        bool IsIntegratedToSolvevio { get; set; }
        bool IsRemoveEnabled { get; set; }
        void Remove(RevenueStream revenueStream);
        void SelectRevenueStream(RevenueStream revenueStream);
        /// <summary>
        /// Selects a site by its Guid, not by an Area object, so the caller needs only the id.
        /// </summary>
        void SelectSite(Guid siteId);
        void Display();
        void BeginUpdate();
        void EndUpdate();
        bool IsAutoGenerateVisible { get; set; }

        void ClearRevenueLocation();
        void AddRevenueLocation(RevenueLocation revenueLocation, bool isSelected);
        void ClearRevenueGroup();
        void AddRevenueGroup(RevenueGroup revenueGroup, bool isSelected);
    }
}
