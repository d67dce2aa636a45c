/*
 * Lets the user browse one site's area hierarchy, switch sites and pick areas. Search runs a
 * single-select pass that returns one area or null. The Display overloads run a multi-select pass
 * that returns a copy of the selection. Both passes fill the site list and then render the
 * hierarchy for m_siteId with the current selection. While attached, the view calls back into
 * Select, Unselect and ChangeSite. The site id, selection and single-select flag live on the
 * instance; each pass sets them again when it starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;

namespace Workforce.Views.Presenters
{
    public class AreaTreeSelectPresenter : IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Guid.Empty means no site is chosen yet, so PopulateSites adopts the first site it
        /// receives.
        /// </summary>
        private Guid m_siteId = Guid.Empty;
        private bool m_isSingleSelect;
        /// <summary>
        /// Select stores clones here, while Display stores the caller's own items or stub areas
        /// with empty names.
        /// </summary>
        private List<Area> m_currentSelection = new List<Area>();
        /// <summary>
        /// AreaType.None accepts any area type.
        /// </summary>
        private AreaType m_validtype;

        private IConfiguration m_configuration;

        private IAreaTreeSelectView m_view;
        private IAreaManager m_areaManager;
        private bool m_isEditEnabled;
        private bool m_isSiteChangeEnabled;
        #endregion

        public AreaTreeSelectPresenter(IAreaTreeSelectView view, IConfiguration configuration, IAreaManager areaManager)
        {
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;
            if (areaManager == null) throw new ArgumentNullException("areaManager");
            m_areaManager = areaManager;
            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            IsSiteChangeEnabled = true;
        }

        public bool IsEditEnabled
        {
            get { return m_isEditEnabled; }
            set { m_isEditEnabled = value; }
        }

        public bool IsSiteChangeEnabled
        {
            get { return m_isSiteChangeEnabled; }
            set { m_isSiteChangeEnabled = value; }
        }

        #region Populate Site
        /// <summary>
        /// Sites come from the group id in configuration. Each site is flagged as selected when its
        /// id equals m_siteId. For example, with sites A and B and an empty m_siteId, A is adopted
        /// and flagged, and B is not.
        /// </summary>
        private void PopulateSites()
        {
            var list = m_areaManager.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
            foreach (var site in list)
            {
                if (m_siteId == Guid.Empty)
                    m_siteId = site.Id;
                m_view.AddSite(site, site.Id == m_siteId);
            }
        }
        #endregion
        #region Selection Presenters
        /// <summary>
        /// In single-select mode the selection is replaced by one clone, and acceptance is enabled
        /// only when no type is required or the area's type matches. In multi-select mode a clone
        /// is appended unless an entry with the same Id already exists, and IsSelectionEnabled is
        /// left unchanged.
        /// </summary>
        public void Select(Area area)
        {
            if (m_isSingleSelect)
            {
                m_currentSelection.Clear();
                m_currentSelection.Add((Area)area.Clone());
                m_view.IsSelectionEnabled = m_validtype == AreaType.None || (area.AreaType == m_validtype);
            }
            else
                if (!m_currentSelection.Any(o => o.Id == area.Id))
                {
                    var selected = (Area)area.Clone();
                    m_currentSelection.Add(selected);
                }
        }

        /// <summary>
        /// A null area is ignored. Matching is by Id, so stub areas built from Guids can be
        /// removed.
        /// </summary>
        public void Unselect(Area area)
        {
            if (area != null)
                m_currentSelection.RemoveAll(o => o.Id == area.Id);
        }

        /// <summary>
        /// When RetrieveSite returns null, the view is not updated and keeps whatever it last
        /// showed.
        /// </summary>
        private void DoDisplay()
        {
            var site = m_areaManager.RetrieveSite(m_siteId);
            if (site != null)
            {
                m_view.AddHierachy(site, m_currentSelection);
            }
        }

        /// <summary>
        /// Only the site changes here; the current selection carries over to the new site's tree.
        /// </summary>
        public void ChangeSite(Area site)
        {
            if (site != null)
            {
                m_siteId = site.Id;
                DoDisplay();
            }
        }
        #endregion

        #region Display

        public Area Search(Guid siteId)
        {
            return Search(siteId, AreaType.None);
        }
        /// <summary>
        /// m_isSingleSelect is set here and cleared by Display, so later Display calls on the same
        /// instance run in multi-select mode.
        /// </summary>
        public Area Search(Guid siteId, AreaType validType)
        {
            m_siteId = siteId;

            m_view.AttachPresenter(this);
            try
            {
                m_view.IsEditEnabled = IsEditEnabled;

                m_isSingleSelect = true;
                m_view.IsSingleSelect = true;
                m_validtype = validType;
                if (m_validtype != AreaType.None)
                {
                    // When a type is required, acceptance starts disabled and stays so until
                    // Select receives an area of that type.
                    m_view.IsSelectionEnabled = false;
                }

                m_currentSelection.Clear();

                PopulateSites();

                DoDisplay();

                if (m_view.Display())
                {
                    // The selection holds at most one area here, because it was cleared above and
                    // Select replaces it in this mode.
                    return m_currentSelection.FirstOrDefault(); ;
                }
                return null;
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        public IEnumerable<Area> Display()
        {
            return Display(Guid.Empty, new List<Area>());
        }

        public IEnumerable<Area> Display(IEnumerable<Area> currentSelection)
        {
            return Display(Guid.Empty, currentSelection);
        }

        /// <summary>
        /// Each Guid becomes a placeholder Area with an empty name. This works because selection
        /// matching uses only Id.
        /// </summary>
        public IEnumerable<Area> Display(Guid siteId, IEnumerable<Guid> currentSelection)
        {
            var areaList = new List<Area>();
            foreach (Guid id in currentSelection)
            {
                areaList.Add(new Area(id, String.Empty));
            }
            return Display(siteId, areaList);
        }

        public IEnumerable<Area> Display(Guid siteId, IEnumerable<Area> currentSelection)
        {
            m_siteId = siteId;

            m_view.AttachPresenter(this);
            try
            {
                m_view.IsEditEnabled = IsEditEnabled;

                m_isSingleSelect = false;
                m_view.IsSingleSelect = false;

                m_currentSelection.Clear();
                // The caller's items are stored as given, not cloned.
                m_currentSelection.AddRange(currentSelection);

                PopulateSites();

                // Pushed to the view only in multi-select passes; Search does not set it.
                m_view.IsSiteChangeEnabled = IsSiteChangeEnabled;

                DoDisplay();

                // The view's result is ignored, so the selection is returned even when the dialog
                // is dismissed.
                m_view.Display();

                // A new list is returned, so the caller never holds the presenter's internal list.
                return new List<Area>(m_currentSelection);
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }
        #endregion
        public string Title
        {
            get
            {
                return m_view.Title;
            }
            set
            {
                m_view.Title = value;
            }
        }

        #region IDisposable
        public void Dispose()
        {
            m_view.Dispose();
        }
        #endregion
    }
}
