/*
 * Creates or edits a department-type area whose only editable field is its description. New builds
 * an unsaved area and Edit retrieves one; both pass it to Display. Display keeps the area in
 * m_currentArea for IsExistingArea while the view is shown. On confirmation it creates or updates
 * the area and gives it a blank site target if it has none.
 */
using System;

using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using RENDALOR.Configuration;
using RENDALOR.Security;

namespace Workforce.Views.Presenters
{
    public class DepartmentEditPresenter : IDisposable
    {
        private IDepartmentEditView m_view;
        private IAreaManager m_areaManager;
        private Area m_currentArea;

        private IConfiguration m_configuration;
        private ISiteTargetReader m_siteTargetReader;
        private SecurityManager m_securityManager;

        public DepartmentEditPresenter(IDepartmentEditView view,
                                            ISiteTargetReader siteTargetReader,
                                            IAreaManager areaManager,
                                            IConfiguration configuration,
                                            SecurityManager securityManager)
        {
            m_view = view;
            view.AttachPresenter(this);

            m_areaManager = areaManager;
            m_configuration = configuration; 
            m_siteTargetReader = siteTargetReader;

            m_securityManager = securityManager;
        }

        /// <summary>
        /// True when another area in the same site already uses the description typed in the view.
        /// A match with the same Id is the area itself, and outside Display the result is always
        /// false.
        /// </summary>
        public bool IsExistingArea()
        {
            if (m_currentArea != null)
            {
                Area area = m_areaManager.Retrieve(m_currentArea.SiteId, m_view.Description);
                if (area != null)
                    return area.Id != m_currentArea.Id; 
            }
            return false;
        }

        /// <summary>
        /// Returns the saved area. It returns null when the area passed in is null or when the view
        /// is cancelled.
        /// </summary>
        private Area Display(Area area)
        {
            if (area != null)
            {
                m_currentArea = area;

                try
                {
                    // Looked up before the dialog is shown; for a new area the Id is still empty
                    // at this point.
                    SiteTarget areaTarget = m_siteTargetReader.RetrieveSiteTargetForArea(m_currentArea.Id);

                    m_view.Description = area.Description;

                    if (area.Id == Guid.Empty)
                        m_view.IsEditEnabled = m_securityManager.HasAccessTo(FunctionList.AddArea);
                    else
                        m_view.IsEditEnabled = m_securityManager.HasAccessTo(FunctionList.UpdateArea);

                    if (m_view.Display())
                    {
                        // Only the description is taken back from the view; every other field
                        // keeps the value set by New or Retrieve.
                        area.Description = m_view.Description;

                        if (area.Id == Guid.Empty)
                        {
                            m_areaManager.Create(area);
                        }
                        else
                        {
                            m_areaManager.Update(area.Id, area);
                        }

                        // m_currentArea is the same object as area, so after Create the new target
                        // is linked to the Id that the create step leaves on it.
                        if (areaTarget == null || areaTarget.Id == Guid.Empty)
                        {
                            areaTarget = new SiteTarget();
                            areaTarget.AreaId = m_currentArea.Id;
                            m_siteTargetReader.Create(areaTarget);
                        }
                        return area;
                    }
                }
                finally
                {
                    // Cleared even when an exception occurs, so IsExistingArea returns false once
                    // the dialog is over.
                    m_currentArea = null;
                }
            }

            return null;
        }
        /// <summary>
        /// The area is only built here; nothing is stored unless the view is confirmed.
        /// </summary>
        public Area New(Guid parentId, Guid siteId)
        {
            Area area = new Area();
            area.SuperAreaId = parentId;
            area.SiteId = siteId;
            area.AreaType = AreaType.Department;
            area.IsActive = true;
            area.GroupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            return Display(area);
        }

        public Area Edit(Guid departmentId)
        {
            // A null from Retrieve makes Display return null without showing the view.
            return Display(m_areaManager.Retrieve(departmentId));
        }

        #region IDisposable Members

        public void Dispose()
        {
            m_view.Dispose();
        }

        #endregion
    }
}
