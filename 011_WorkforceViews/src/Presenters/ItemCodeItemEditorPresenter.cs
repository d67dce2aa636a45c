/*
 * Presents an editable list of item codes and categories through IItemCodeItemEditorView and keeps
 * pending edits in a ModificationList until Save writes them in one transaction. Display attaches
 * the presenter and sets which controls the user may use from security rights and the payroll
 * ApplicationId. It then loads categories before item codes, shows the view, and detaches in a
 * finally block. As the user edits, the view calls the Set methods, NewItemCode and Remove; each
 * changes the ItemCode object itself and records it, and the view's RequiresSave tracks whether
 * anything is pending. Cancel drops the pending record list but does not undo property changes
 * already made on the objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Security;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Views.Core;
using System.Runtime.Remoting;
using Workforce.LorlaTor.Core.Security;
using System.Transactions;
using RENDALOR.Database.Core;

namespace Workforce.Views.Presenters
{
    public class ItemCodeItemEditorPresenter : IDisposable 
    {
        #region Constants
        /// <summary>
        /// Compared with m_payrollInterface.Identification.ApplicationId in SetupEditability; when
        /// they match, adding and editing most fields is turned off.
        /// </summary>
        private const int XeroApplicationId = 11;
        #endregion

        #region Fields
        private IItemCodeItemEditorView m_view;
        private IConfiguration m_configuration;
        private IPayrollInterface m_payrollInterface;
        private IPayItemCategoryManager m_categoryManager;
        private SecurityManager m_securityManager;
        private List<PayItemCategory> mCategories = new List<PayItemCategory>();
        /// <summary>
        /// Pending creates, updates and removals; Save reads its UpdatedRecords and RemovedRecords
        /// and then clears it.
        /// </summary>
        private ModificationList<ItemCode> m_updated = new ModificationList<ItemCode>();
        #endregion

        #region ctor
        public ItemCodeItemEditorPresenter(IItemCodeItemEditorView view, IConfiguration configuration, IPayrollInterface payrollInterface, IPayItemCategoryManager categoryManager, SecurityManager securityManager)
        {
            // Every dependency is required, so a null one fails at construction rather than later
            // inside Display or Save.
            if (view == null) throw new ArgumentNullException("view");
            this.m_view = view;
            if (configuration == null) throw new ArgumentNullException("configuration");
            this.m_configuration = configuration;
            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            this.m_payrollInterface = payrollInterface;
            if (categoryManager == null) throw new ArgumentNullException("categoryManager");
            this.m_categoryManager = categoryManager;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            this.m_securityManager = securityManager;
        }
        #endregion

        #region Add Methods
        private void AddItemCodes()
        {
            IEnumerable<ItemCode> itemCodes = m_payrollInterface.ItemCodeManager.RetrieveList();
            foreach (ItemCode itemCode in itemCodes)
            {
                m_view.AddItemCode(itemCode);
            }
        }

        private void AddCategories()
        {
            // Kept in mCategories so NewItemCode() can default a new item code to the first
            // category; the list is empty until Display runs this.
            mCategories   = new List<PayItemCategory>(m_categoryManager.RetrieveList());
            foreach (PayItemCategory category in mCategories)
            {
                m_view.AddCategory(category);
            }
        }

        #endregion

        #region Private Methods
        private void AddToUpdated(ItemCode itemCode)
        {
            // Update is called before the || so the item is always recorded, even when
            // RequiresSave is already true; with the operands swapped, short-circuiting would skip
            // it. Once true, RequiresSave stays true here until Save resets it.
            m_view.RequiresSave = m_updated.Update(itemCode) || m_view.RequiresSave;
        }
        #endregion

        #region Public Methods

        public void Remove(ItemCode itemCode)
        {
            if (itemCode == null)
            {
                return;
            }

            // Unlike the null check above, a missing DeleteItemCodes right is reported by an
            // exception, so the caller must handle AccessDeniedException.
            if (!m_securityManager.HasAccessTo(SecurityRight.DeleteItemCodes))
                throw new AccessDeniedException("User does not have permissions to remove item codes");

            if (m_view.DisplayPrompt("Are you sure you wish to remove this item code?", "Please Choose..."))
            {
                // A linked code needs a second confirmation; declining it leaves the item
                // untouched in both the pending list and the view.
                if( m_payrollInterface.ItemCodeManager.IsLinked(itemCode))
                {
                    if (!m_view.DisplayPrompt("Item Code is Currently Linked are you sure you wish to continue?", "Please Choose.."))
                        return;
                }

                // The removal is only recorded here; the store is not changed until Save.
                m_view.RequiresSave = m_updated.Remove(itemCode);
                m_view.RemoveItemCode(itemCode);
            }
        }
        public void NewItemCode()
        {
            ItemCode itemCode = new ItemCode();
            PayItemCategory firstCategory = mCategories.FirstOrDefault();
            if (firstCategory != null)
                itemCode.CategoryId = firstCategory.Id;
            // Recorded with an empty Id, so Save creates it, but only once a non-empty Code has
            // been set.
            AddToUpdated(itemCode);
            m_view.AddItemCode(itemCode);
        }

        /// <summary>
        /// Used by Display to open with a prefilled code; unlike the overload above, it assigns no
        /// default category.
        /// </summary>
        public void NewItemCode(string code)
        {
            ItemCode itemCode = new ItemCode();
            itemCode.Code = code;
            AddToUpdated(itemCode);
            m_view.AddItemCode(itemCode);
        }

        public void SetItemCode(ItemCode itemCode, string code)
        {
            // Only a non-empty code that differs from the current one (invariant-culture
            // comparison) is applied, so retyping the same code does not mark the editor as
            // needing a save.
            if (itemCode != null && !string.IsNullOrEmpty(code) && !itemCode.Code.Equals(code, StringComparison.InvariantCulture))
            {
                itemCode.Code = code;
                AddToUpdated(itemCode);
            }
        }

        public void SetCategoryId(ItemCode itemCode, int categoryId)
        {
            if (itemCode != null)
            {
                itemCode.CategoryId = categoryId;
                AddToUpdated(itemCode);
            }
        }

        public void SetDeduction(ItemCode itemCode, bool isDeduction)
        {
            if (itemCode != null)
            {
                itemCode.IsDeduction = isDeduction;
                AddToUpdated(itemCode);
            }
        }

        public void SetAfterTax(ItemCode itemCode, bool isAfterTax)
        {
            if (itemCode != null)
            {
                itemCode.IsAfterTax = isAfterTax;
                AddToUpdated(itemCode);
            }
        }

        public void SetSuperGuarantee(ItemCode itemCode, bool isSuperGuarantee)
        {
            if (itemCode != null)
            {
                itemCode.IsSuperGuarantee = isSuperGuarantee;
                AddToUpdated(itemCode);
            }
        }

        public void Cancel()
        {
            this.m_updated.Clear();
        }

        public void Save()
        {
            // All creates, updates and deletes commit together. An exception before scope.Complete
            // leaves the transaction uncompleted, and if it comes from one of the loops, m_updated
            // is not cleared, so the pending edits remain for another attempt.
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                foreach (ItemCode itemCode in this.m_updated.UpdatedRecords)
                {
                    // Records with an empty Code are neither created nor updated, and the Clear
                    // below drops them from the pending list.
                    if (!String.IsNullOrEmpty(itemCode.Code))
                    {
                        // A Guid.Empty Id marks a code that has never been stored.
                        if (itemCode.Id == Guid.Empty)
                        {
                            m_payrollInterface.ItemCodeManager.Create(itemCode);
                        }
                        else
                        {
                            m_payrollInterface.ItemCodeManager.Update(itemCode.Id, itemCode);
                        }
                    }
                }

                foreach (ItemCode itemCode in this.m_updated.RemovedRecords)
                {
                    // A removed code that was never stored has nothing to delete.
                    if (itemCode.Id != Guid.Empty)
                    {
                        m_payrollInterface.ItemCodeManager.Delete(itemCode.Id);
                    }
                }
                m_updated.Clear();
                scope.Complete();
            }
            m_view.RequiresSave = false;
        }

        public void Display()
        {
            Display(string.Empty);
        }

        public void Display(string itemCode)
        {
            m_view.AttachPresenter(this);
            try
            {
                SetupEditability();
                AddCategories();
                AddItemCodes();
                // Reset after loading so the initial fill does not count as a change, but before
                // NewItemCode(itemCode) so a prefilled code does.
                m_view.RequiresSave = false;

                if(itemCode != string.Empty)
                    NewItemCode(itemCode);

                m_view.Display();
            }
            finally
            {
                // Runs even if loading or m_view.Display throws, so RemovePresenter is paired with
                // AttachPresenter on every exit path.
                m_view.RemovePresenter();
            }
        }

        private void SetupEditability()
        {
            m_view.IsRemoveEnabled = m_securityManager.HasAccessTo(SecurityRight.DeleteItemCodes);

            // Don't allow XERO users to add in item codes
            m_view.IsAddEnabled = !(m_payrollInterface.Identification.ApplicationId == XeroApplicationId);

            m_view.CanEditAfterTax = !(m_payrollInterface.Identification.ApplicationId == XeroApplicationId);
            m_view.CanEditDescription = !(m_payrollInterface.Identification.ApplicationId == XeroApplicationId);
            m_view.CanEditDeduction = !(m_payrollInterface.Identification.ApplicationId == XeroApplicationId);
            m_view.CanEditSuperGuarantee = !(m_payrollInterface.Identification.ApplicationId == XeroApplicationId);

            // Category stays editable for every ApplicationId, including XeroApplicationId.
            m_view.CanEditCategory = true;
        }


        public void Dispose()
        {
            m_view.Dispose();
        }
        #endregion
    }
}
