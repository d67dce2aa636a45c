/*
 * Edits one area's description and grace-period settings through a modal view. Edit loads the area
 * from the area manager and copies its fields into the view with SetView. The public Set methods
 * are reachable by the view through its Presenter property; each one validates its value and then
 * writes it to both the cached area and the view. Save sends the cached area back to the manager
 * only when Display returns true. The view's Presenter link lasts only for the length of Edit.
 */
using System;

using Workforce.LorlaTor.Core;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class AreaPresenter : IDisposable
    {
        #region Private Members

        private IAreaView m_view;
        private IAreaManager m_manager;
        /// <summary>
        /// Area being edited. It is null until Edit retrieves one, and every Set method does
        /// nothing while it is null. It stays set after Edit returns, so the Area property exposes
        /// the last area retrieved.
        /// </summary>
        private Area m_area;
        private SecurityManager m_securityManager;
        #endregion

        #region Constructor

        public AreaPresenter(IAreaManager manager, IAreaView view, SecurityManager securityManager)
        {
            if (manager == null)
                throw new ArgumentNullException("manager", "manager cannot be null");

            m_manager = manager;

            if (view == null)
                throw new ArgumentNullException("view", "View cannot be null");

            m_view = view;

            if (securityManager == null)
                throw new ArgumentNullException("securityManager");

            m_securityManager = securityManager;
        }

        #endregion

        #region Properties

        public IAreaView View
        {
            get { return m_view; }
        }

        public Area Area
        {
            get { return m_area; }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Copies the area into the view. The grace period counts as enabled exactly when its
        /// ReferenceId is non-empty, which matches SetGracePeriodEnabled: that method sets
        /// ReferenceId to the area's Id or clears it.
        /// </summary>
        private void SetView(Area area)
        {
            if (area == null)
                throw new ArgumentNullException("area", "area cannot be null");

            // For example, the description "Packing" gives the title "Packing details".
            m_view.Title = area.Description + " details";
            m_view.AreaDescription = area.Description;

            m_view.IsGracePeriodEnabled = area.GracePeriod.ReferenceId != Guid.Empty;
            m_view.GracePeriodClockOffMinutes = area.GracePeriod.ClockOff;
            m_view.GracePeriodClockOnMinutes = area.GracePeriod.ClockOn;
            m_view.GracePeriodTotalBreakMinutes = area.GracePeriod.TotalLength;
            m_view.GracePeriodStartIncrement = area.GracePeriod.StartIncrement;
            m_view.GracePeriodEndIncrement = area.GracePeriod.EndIncrement;
            m_view.GracePeriodBreakLengthIncrement = area.GracePeriod.BreakLengthIncrement;
        }

        /// <summary>
        /// A null description is stored as an empty string, so the view and the area hold the same
        /// value. When no area is loaded, the call is ignored.
        /// </summary>
        public void SetDescription(string description)
        {
            if (m_area != null)
            {
                if (description == null)
                    description = String.Empty;

                m_view.AreaDescription = description;
                m_area.Description = description;
            }
        }

        /// <summary>
        /// Enabling ties the grace period to this area by code Area and the area's own Id.
        /// Disabling resets both to None and Guid.Empty, which SetView reads back as disabled. Only
        /// the flag and the reference change; the minute values are kept.
        /// </summary>
        public void SetGracePeriodEnabled(bool isEnabled)
        {
            if (m_area != null)
            {
                m_view.IsGracePeriodEnabled = isEnabled;
                if (isEnabled)
                {
                    m_area.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Area;
                    m_area.GracePeriod.ReferenceId = m_area.Id;
                }
                else
                {
                    m_area.GracePeriod.ReferenceCode = GracePeriodReferenceCode.None;
                    m_area.GracePeriod.ReferenceId = Guid.Empty;
                }
            }

        }
        /// <summary>
        /// The range is checked before the null-area test, so an out-of-range value throws even
        /// when no area is loaded. Bounds are inclusive: 0 and 10 pass, while -1 and 11 throw. The
        /// same 0 to 10 rule applies to clock-off and total break.
        /// </summary>
        public void SetGracePeriodClockOn(int value)
        {
            if (value < 0 || value > 10)
                throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");

            if (m_area != null)
            {
                m_area.GracePeriod.ClockOn = value;
                m_view.GracePeriodClockOnMinutes = value;
            }
        }

        public void SetGracePeriodClockOff(int value)
        {
            if (value < 0 || value > 10)
                throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");

            if (m_area != null)
            {
                m_area.GracePeriod.ClockOff = value;
                m_view.GracePeriodClockOffMinutes = value;
            }
        }

        public void SetGracePeriodTotalBreak(int value)
        {
            if (value < 0 || value > 10)
                throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");

            if (m_area != null)
            {
                m_area.GracePeriod.TotalLength = value;
                m_view.GracePeriodTotalBreakMinutes = value;
            }
        }

        /// <summary>
        /// The increment setters use an inclusive 0 to 60 range instead; for example, 15 passes and
        /// 61 throws.
        /// </summary>
        public void SetGracePeriodStartIncrement(int value)
        {
            if (value < 0 || value > 60)
                throw new ArgumentOutOfRangeException("Grace period should round to between 0 and 60 minutes");

            if (m_area != null)
            {
                m_area.GracePeriod.StartIncrement = value;
                m_view.GracePeriodStartIncrement = value;
            }
        }

        public void SetGracePeriodEndIncrement(int value)
        {
            if (value < 0 || value > 60)
                throw new ArgumentOutOfRangeException("Grace period should round to between 0 and 60 minutes");

            if (m_area != null)
            {
                m_area.GracePeriod.EndIncrement = value;
                m_view.GracePeriodEndIncrement = value;
            }
        }

        public void SetGracePeriodBreakLengthIncrement(int value)
        {
            if (value < 0 || value > 60)
                throw new ArgumentOutOfRangeException("Grace period should round to between 0 and 60 minutes");

            if (m_area != null)
            {
                m_area.GracePeriod.BreakLengthIncrement = value;
                m_view.GracePeriodBreakLengthIncrement = value;
            }
        }

        /// <summary>
        /// Writes the whole cached area back under its Id. Changes made by the Set methods stay in
        /// memory and reach the manager only through this call.
        /// </summary>
        private void Save()
        {
            if (m_area != null)
            {
                m_manager.Update(m_area.Id, m_area);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Binds the view to this presenter for the length of the dialog. If Retrieve returns null,
        /// nothing is shown. Edit rights come from the UpdateArea function, and the area is saved
        /// only when Display returns true.
        /// </summary>
        public void Edit(Guid areaId)
        {
            m_view.Presenter = this;
            try
            {
                m_area = m_manager.Retrieve(areaId);
                if (m_area != null)
                {
                    m_view.IsEditEnabled = m_securityManager.HasAccessTo(FunctionList.UpdateArea);
                    SetView(m_area);
                    if (m_view.Display())
                    {
                        Save();
                    }
                }
            }
            finally
            {
                // Runs even if retrieval, display or saving throws, so the view holds no reference
                // to this presenter once Edit has returned.
                m_view.Presenter = null;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the view that was passed to the constructor, so disposing the presenter also
        /// ends the view's lifetime.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
