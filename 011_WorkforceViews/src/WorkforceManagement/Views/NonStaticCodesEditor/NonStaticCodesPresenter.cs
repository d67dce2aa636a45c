/*
 * Presenter for an editor that lists codes grouped under master codes and lets the user add, edit,
 * reorder and delete them. Construction attaches the presenter to the view. Display enables
 * buttons from the user's permissions, loads the non-static master list and shows the view. Later,
 * the view calls RetrieveCodes, Edit, UpdateSequence and Delete, and each write checks the
 * matching permission again, throwing AccessDeniedException if it is missing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using RENDALOR.Security;

namespace WorkforceManagement.Views.NonStaticCodesEditor
{
    public class NonStaticCodesPresenter: IDisposable
    {
        private INonStaticCodesView m_view;
        private ICodeManager m_codeManager;
        private SecurityManager m_securityManager;

        public NonStaticCodesPresenter(INonStaticCodesView view, ICodeManager codeManager, SecurityManager securityManaer)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (codeManager == null)
            {
                throw new ArgumentNullException("codeManager");
            }

            if(securityManaer == null)
            {
                throw new ArgumentNullException("securityManager");
            }

            m_view = view;
            m_codeManager = codeManager;
            // The view holds this presenter from construction onward, and Dispose disposes the
            // view.
            m_view.AttachPresenter(this);
            m_securityManager = securityManaer;
        }

        public void Display()
        {
            m_view.ClearGrid();

            // Each button is enabled only when the user holds its matching permission.
            m_view.IsAddEnabled = m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeAdd); 
            m_view.IsDeleteEnabled = m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeDelete);
            m_view.IsEditEnabled = m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeEdit);

            // The editor always opens on the non-static master codes.
            SetMasterCodes(false);
            m_view.Display();
        }

        public void SetMasterCodes(bool isStatic)
        {
            m_view.MasterCodes = m_codeManager.RetrieveMasterList(isStatic);
        }

        public void RetrieveCodes(Guid id)
        {
            // Rows are appended without clearing first. EndUpdate runs in finally so the view
            // leaves update mode even if retrieval throws.
            m_view.BeginUpdate();
            try
            {
                Collection<ICode> codes = m_codeManager.RetrieveList(id);
                // The foreach casts each ICode to BaseCode, so an element of any other ICode type
                // throws InvalidCastException.
                foreach (BaseCode code in codes)
                {
                    m_view.AddCodes(code);
                }
            }
            finally
            {
                m_view.EndUpdate();
            }
        }

        private void Update(ICode master, ICode code, int sequence)
        {
            // The permission is rechecked at write time, not only through button state.
            if(!m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeEdit)) throw new RENDALOR.Security.AccessDeniedException("No permissions to edit System Codes");

            m_codeManager.Update(master.Id, code, sequence);
        }

        private void Insert(ICode master, ICode code, int sequence)
        {
            if(!m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeAdd)) throw new RENDALOR.Security.AccessDeniedException("No permissions to add System Codes");

            m_codeManager.Insert(master.Id, code, sequence);
        }

        /// <summary>
        /// A code that is still linked elsewhere cannot be deleted.
        /// </summary>
        private Boolean CanDelete(Guid id)
        {
            return !m_codeManager.IsLinked(id);
        }

        public void Delete(ICode code)
        {
            if(!m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeDelete)) throw new RENDALOR.Security.AccessDeniedException("No permissions to delete System Codes");

            // Codes whose IsStatic is false show a delete error and are never removed.
            if(! code.IsStatic)
            {
                m_view.DisplayErrorDelete();
            }
            else
            {
                try
                {
                    if(!CanDelete(code.Id))
                    {
                        m_view.DisplayIntegrityError();
                    }
                    else
                    {
                        m_codeManager.Delete(code.Id);
                        m_view.RemoveSelectedRow();
                    }
                }
                catch(Exception)
                {
                    m_view.DisplayIntegrityError();
                }
            }
        }

        /// <summary>
        /// Inserts the given code when it has no Id yet, otherwise updates it
        /// </summary>
        public Boolean Edit(ICode masterCode, ICode code, Int32 sequence, String description)
        {
            // Adding a code needs both the edit permission checked here and the add permission
            // checked in Insert.
            if (!m_securityManager.HasAccessTo((Int32)Workforce.LorlaTor.Core.Security.Button.NonStaticCodeEdit)) throw new RENDALOR.Security.AccessDeniedException("No permissions to edit System Codes");

            // The description must be 1 to 100 characters long. It is validated before the code
            // object is changed.
            if (String.IsNullOrEmpty(description) || description.Length > 100)
            {
                m_view.DisplayInvalidEntry();
                return false;
            }

            code.Description = description;

            // An empty Guid marks a code that has not been stored yet.
            if (code.Id == Guid.Empty)
            {
                Insert(masterCode, code, sequence);
            }
            else
            {
                Update(masterCode, code, sequence);
            }

            return true;
        }

        public void UpdateSequence()
        {
            // Nothing happens when no master code is selected.
            ICode masterCode = m_view.SelectedMasterCode;
            if(masterCode != null)
            { 
                List<ICode> codes = m_view.ChildCodes.ToList<ICode>();
                for(int index = 0; index < codes.Count; index++)
                {
                    // The sequence is the zero-based position in the view's child list: the third
                    // row is stored as 2. Each Update rechecks the edit permission.
                    Update(masterCode, codes[index], index);
                }
            }
        }

        public void Dispose()
        {
            m_view.Dispose();
        }
    }
}
