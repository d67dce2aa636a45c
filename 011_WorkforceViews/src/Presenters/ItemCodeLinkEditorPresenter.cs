/*
 * Lets the user pick a wage rate, classification, penalty, day type and penalty sub-target, shows
 * the item code linked to that combination, and writes a new link when the user picks a different
 * item code. Each Select method stores the choice in a field and calls SetItemCode, which asks
 * ItemCodeManager for the code of the whole current combination and selects it in the view. The
 * m_updating counter is raised around every selection the presenter makes itself, and
 * SelectItemCode writes a link only while the counter is zero, so links are not written during
 * loading and refreshing. Static placeholder objects with empty ids stand for the "<All>" choices
 * and the "<None>" item code. Display loads employee counts and every list, then shows the view
 * with the counter back at zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using RENDALOR.Security;
using RENDALOR.Configuration;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.LorlaTor.Core.Penalties;
using System.Collections.ObjectModel;
using System.Transactions;
using RENDALOR.Database.Core;
using Workforce.LorlaTor.Core.Security;
using System.ComponentModel;

namespace Workforce.Views.Presenters
{
    public class ItemCodeLinkEditorPresenter: IDisposable
    {
        #region Fields
        private IItemCodeLinkEditorView m_view;
        private IConfiguration m_configuration;
        private IPayrollInterface m_payrollInterface;
        private IWageRateManager m_wageRateManager;
        private IPenaltyManager m_penaltyManager;
        private IDayTypeManager m_dayTypemanager;
        private SecurityManager m_securityManager;
        /// <summary>
        /// Item codes waiting for Save; AddToUpdated keeps each one at most once, using
        /// List.Contains equality.
        /// </summary>
        private List<ItemCode> m_updated = new List<ItemCode>();
        /// <summary>
        /// The current selections start at the placeholders declared at the end of the class, so
        /// the first lookup asks for the link of the all-rates, all-classifications, all-penalties,
        /// all-day-types combination.
        /// </summary>
        private WageRate m_selectedRate = AnyWageRate;
        private WageClassification m_selectedClassification = AllClassification;
        private Penalty m_selectedPenalty = AllPenalty;
        private DayType m_selectedDayType = AllDayType;
        /// <summary>
        /// Index of the penalty sub-target; reset to 0 whenever the selected penalty has no
        /// sub-targets.
        /// </summary>
        private int m_selectedSubTargetId = 0;
        private bool m_displayAll;
        /// <summary>
        /// A counter rather than a flag because guarded sections nest. For example, Display raises
        /// it to 1, then SelectPenalty calls SetItemCode, which raises it to 2 and lowers it back
        /// to 1, and links stay blocked until Display's own finally brings it to 0.
        /// </summary>
        private int m_updating = 0;
        /// <summary>
        /// Employee counts per wage rate id, replaced by Display and read only through GetCount.
        /// </summary>
        Dictionary<Guid, int> m_wageCategoryCounts = new Dictionary<Guid, int>();
        #endregion

        #region ctor
        public ItemCodeLinkEditorPresenter(IItemCodeLinkEditorView view, IConfiguration configuration, IPayrollInterface payrollInterface, IWageRateManager wageRateManager, IPenaltyManager penaltyManager, IDayTypeManager dayTypeManager, SecurityManager securityManager)
        {
            // view, configuration, payrollInterface and securityManager are checked for null; the
            // three managers are stored as given.
            if (view == null) throw new ArgumentNullException("view");
            this.m_view = view;
            if (configuration == null) throw new ArgumentNullException("configuration");
            this.m_configuration = configuration;
            if (payrollInterface == null) throw new ArgumentNullException("payrollInterface");
            this.m_payrollInterface = payrollInterface;

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            this.m_securityManager = securityManager;

            this.m_wageRateManager = wageRateManager;
            this.m_dayTypemanager = dayTypeManager;
            this.m_penaltyManager = penaltyManager;
            this.m_securityManager = securityManager;
        }
        #endregion

        public void Dispose()
        {
            m_view.Dispose();
        }

        #region Properties
        public bool DisplayAll 
        {
            get { return this.m_displayAll; }
            set { this.m_displayAll = value; }
        }

        #endregion

        #region CanDisplay Methods
        public bool IsVisible(Penalty penalty)
        {
            // Inactive penalties are shown only while DisplayAll is set.
            return DisplayAll || penalty.IsActive;
        }

        public bool IsVisible(WageRate wageRate)
        {
            // An inactive rate is hidden even with DisplayAll; an active one also needs a nonzero
            // count unless DisplayAll is set. With counts {A: 3}, active rate A is visible, active
            // rate B (no entry, so count 0) is hidden, and B appears once DisplayAll is true.
            return wageRate != null && wageRate.IsActive &&
                    ( DisplayAll || GetCount(wageRate.Id) != 0);

        }

        private int GetCount(Guid id)
        {
            // The empty id belongs to the AnyWageRate placeholder, which is given a count of 1 so
            // it passes the count test in IsVisible.
            if (id == Guid.Empty)
            {
                return 1;
            }

            if (m_wageCategoryCounts.ContainsKey(id))
            {
                return m_wageCategoryCounts[id];
            }

            return 0;
        }
        #endregion

        #region Private Methods
        private void AddToUpdated(ItemCode itemCode)
        {
            // RequiresSave is raised only when a new entry is added; a second change to the same
            // item code adds nothing.
            if (!m_updated.Contains(itemCode))
            {
                m_updated.Add(itemCode);
                m_view.RequiresSave = true;
            }
        }
        #endregion

        #region Public Methods
        public void NewItemCode()
        {
            ItemCode itemCode = new ItemCode();
            // Only recorded for Save, which creates it because its Id is empty; it is not added to
            // the view's list.
            AddToUpdated(itemCode);
        }

        public void Save()
        {
            using (TransactionScope scope = TransactionScopeBuilder.CreateDefault())
            {
                // Create is chosen for Guid.Empty ids and Update otherwise. Every entry is written
                // in one transaction, and an exception before Complete leaves that transaction
                // uncompleted.
                foreach (ItemCode itemCode in m_updated)
                {
                    if (itemCode.Id == Guid.Empty)
                    {
                        m_payrollInterface.ItemCodeManager.Create(itemCode);
                    }
                    else
                    {
                        m_payrollInterface.ItemCodeManager.Update(itemCode.Id, itemCode);
                    }
                }
                scope.Complete();
            }
            m_view.RequiresSave = false;
        }

        private void AddItemCodes()
        {
            m_view.ClearItemCodes();
            var itemCodes = from o in m_payrollInterface.ItemCodeManager.RetrieveList()
                            orderby o.Code
                            select o;

            // The <None> entry goes first and is the one marked as selected (second argument
            // true); stored codes follow, sorted by Code.
            m_view.AddItemCode(NoneItemCode, true);
            foreach (ItemCode itemCode in itemCodes)
            {
                m_view.AddItemCode(itemCode, false);
            }
        }

        private void AddWageRates()
        {
            m_view.ClearWageRate();

            m_view.AddWageRate(AnyWageRate, true);
            var wageRates = from o in m_wageRateManager.RetrieveList()
                            orderby o.Description
                            select o;

            foreach (WageRate wageRate in wageRates)
            {
                // The <All> entry is added first, flagged true. Each real rate is flagged when its
                // Id matches the current selection, so a rebuild keeps the chosen rate marked.
                m_view.AddWageRate(wageRate, wageRate.Id == m_selectedRate.Id);
            }
        }

        private void AddWageClassification()
        {
            m_view.ClearClassifications();

            m_view.AddClassification(AllClassification, true);
            // Rebuilding the list always returns the classification choice to <All>.
            m_selectedClassification = AllClassification;
            if (m_selectedRate != null)
            {
                // Classifications are listed only for a real rate whose work type is not Business;
                // they come from the rate's ActualWageRate, sorted by Category. For AnyWageRate or
                // a Business rate, only <All> is offered.
                if (m_selectedRate.WorkType.Id != (int)WorkType.WorkTypeClassification.Business && m_selectedRate != AnyWageRate)
                {
                    var categories = from o in m_wageRateManager.RetrieveWageClassificationList(m_selectedRate.ActualWageRate.Id)
                                     orderby o.Category
                                     select o;

                    foreach (WageClassification wageCategory in categories)
                    {
                        m_view.AddClassification(wageCategory, false);
                    }
                }
            }
        }

        private void AddPenalties()
        {
            m_view.ClearPenalties();

            m_view.AddPenalty(AllPenalty, true);
            // As with classifications, a rebuild returns the penalty choice to <All>; penalties
            // follow in the order RetrievePenalties returns them.
            m_selectedPenalty = AllPenalty;
            Collection<Penalty> penalties = m_penaltyManager.RetrievePenalties();
            foreach (Penalty penalty in penalties)
            {
                m_view.AddPenalty(penalty, false);
            }
        }

        private void AddDayTypes()
        {
            m_view.ClearDayTypes();

            m_view.AddDayType(AllDayType, true);
            m_selectedDayType = AllDayType;
            Collection<DayType> dayTypes = m_dayTypemanager.RetrieveList();
            foreach (DayType dayType in dayTypes)
            {
                m_view.AddDayType(dayType, false);
            }
        }

        public void SelectWageRate(WageRate wageRate)
        {
            if (wageRate != null)
            {
                m_selectedRate = wageRate;
                // The classification list depends on the rate, so it is rebuilt and its choice
                // reset to <All> before the lookup.
                AddWageClassification();

                // Only the view's penalty and day-type selections are set here; m_selectedPenalty
                // and m_selectedDayType change only if the view calls back into SelectPenalty or
                // SelectDayType.
                m_view.SelectPenalty(AllPenalty);
                m_view.SelectDayType(AllDayType);

                SetItemCode();
            }
        }

        public void SelectDayType(DayType dayType)
        {
            if (dayType != null)
            {
                m_selectedDayType = dayType;
                SetItemCode();
            }
        }

        public void SelectClassification(WageClassification classification)
        {
            if (classification != null)
            {
                m_selectedClassification = classification;
                SetItemCode();
            }
        }

        public void ResetLinks()
        {
            if (m_view.DisplayPrompt("This will remove ALL existing item code links are you sure you wish to continue?", "Please Choose..."))
            {
                // After the links are cleared, every choice goes back to <All>. Each Select call
                // already runs SetItemCode, and the last call repeats the lookup for the final
                // combination.
                m_payrollInterface.ItemCodeManager.ResetLinks();
                SelectWageRate(AnyWageRate);
                SelectPenalty(AllPenalty);
                SelectDayType(AllDayType);
                SetItemCode();
            }
        }

        public void SelectPenalty(Penalty penalty)
        {
            if (penalty != null)
            {
                m_selectedPenalty = penalty;

                // Sub-targets exist only when the penalty type declares a SubTargetCount above
                // zero; the list sent to the view is then built per classification.
                m_view.IsSubTargetEnabled = m_selectedPenalty.PenaltyType.SubTargetCount > 0;
                List<string> subTargets = new List<string>();

                if (m_view.IsSubTargetEnabled)
                {
                    if (m_selectedPenalty.PenaltyType.Classification == PenaltyClassification.Overtime)
                    {
                        // Overtime lists one entry per range, first to third, whose
                        // ProcessingInstruction is not None, named by the enum's TypeConverter; so
                        // the entries can be fewer than SubTargetCount.
                        OvertimePenalty penaltyRate = new OvertimePenalty(m_selectedPenalty);
                        if (penaltyRate.FirstRange.ProcessingInstruction != PenaltyRuleProcessingInstruction.None)
                        {
                            subTargets.Add(TypeDescriptor.GetConverter(typeof(PenaltyRuleProcessingInstruction)).ConvertToString(penaltyRate.FirstRange.ProcessingInstruction));
                        }

                        if (penaltyRate.SecondRange.ProcessingInstruction != PenaltyRuleProcessingInstruction.None)
                        {
                            subTargets.Add(TypeDescriptor.GetConverter(typeof(PenaltyRuleProcessingInstruction)).ConvertToString(penaltyRate.SecondRange.ProcessingInstruction));
                        }

                        if (penaltyRate.ThirdRange.ProcessingInstruction != PenaltyRuleProcessingInstruction.None)
                        {
                            subTargets.Add(TypeDescriptor.GetConverter(typeof(PenaltyRuleProcessingInstruction)).ConvertToString(penaltyRate.ThirdRange.ProcessingInstruction));
                        }
                    }
                    else if (m_selectedPenalty.PenaltyType.Classification == PenaltyClassification.Range
                        || m_selectedPenalty.PenaltyType.Classification == PenaltyClassification.Broken)
                    {
                        // Range and Broken penalties get numbered labels; for example,
                        // SubTargetCount 3 gives Range 1, Range 2, Range 3.
                        for (int i = 1; i <= m_selectedPenalty.PenaltyType.SubTargetCount; i++)
                        {
                            subTargets.Add(String.Format(CultureInfo.InvariantCulture, "Range {0}", i));
                        }
                    }
                    else if (m_selectedPenalty.PenaltyType.Classification == PenaltyClassification.ShiftRangeSpecial)
                    {
                        // ShiftRangeSpecial always gets these three fixed labels, whatever its
                        // SubTargetCount.
                        subTargets.Add("Normal Rate");
                        subTargets.Add("Min Full In");
                        subTargets.Add("Min Partial Out");
                    }
                }
                else
                {
                    // Without sub-targets, the id returns to 0 and the view shows a single N/A
                    // entry.
                    m_selectedSubTargetId = 0;
                    subTargets.Add("N/A");
                }

                // A classification not handled above but with a SubTargetCount above zero sends an
                // empty list.
                m_view.SetSubTargets(subTargets); 

                SetItemCode();
            }
        }

        public void SelectItemCode(ItemCode itemCode)
        {
            // Writes the link for the five current selections only for a user with
            // UpdateItemCodeLinks and only when no presenter-driven update is running; otherwise
            // the call is ignored without an error.
            if (m_securityManager.HasAccessTo(SecurityRight.UpdateItemCodeLinks) && m_updating == 0)
                m_payrollInterface.ItemCodeManager.LinkCode(itemCode, this.m_selectedRate, this.m_selectedClassification, this.m_selectedPenalty, this.m_selectedDayType, m_selectedSubTargetId);
        }

        public void SelectSubTargetId(int id)
        {
            // Stored and used at once to look up the code for the combination with this
            // sub-target.
            this.m_selectedSubTargetId = id;
            SetItemCode();
        }

        private void SetItemCode()
        {
            // Raised so that selecting currentCode in the view cannot write a link through
            // SelectItemCode; the finally keeps the counter balanced if the lookup throws.
            m_updating++;
            try
            {
                string currentCode = m_payrollInterface.ItemCodeManager.RetrieveCode(this.m_selectedRate, this.m_selectedClassification, this.m_selectedPenalty, this.m_selectedDayType, m_selectedSubTargetId);
                m_view.SelectItemCode(currentCode);
            }
            finally
            {
                m_updating--;
            }
        }

        public void RefreshItemCodes()
        {
            m_updating++;
            try
            {
                // Rebuilding the item code list marks <None> as selected, so the code for the
                // current combination is looked up and selected again afterwards.
                AddItemCodes();
                SetItemCode();
            }
            finally
            {
                m_updating--;
            }
        }

        public void Display()
        {
            m_view.AttachPresenter(this);
            try
            {
                m_updating++;
                try
                {
                    // The add and edit controls follow the AddItemCodes and UpdateItemCodeLinks
                    // rights; SelectItemCode checks the second right again on each pick.
                    m_view.IsAddEnabled = this.m_securityManager.HasAccessTo(SecurityRight.AddItemCodes);
                    m_view.IsEditEnabled = this.m_securityManager.HasAccessTo(SecurityRight.UpdateItemCodeLinks);
                    // Only allow support to access reset linked
                    m_view.IsResetLinksVisible = (this.m_securityManager.UserToken.Id == SecurityUser.SupportUser.Id);

                    // Counts are loaded before the lists are built; until then, GetCount returns 0
                    // for every non-empty rate id.
                    m_wageCategoryCounts = m_wageRateManager.RetrieveEmployeeCounts();
                    AddItemCodes();
                    AddWageRates();
                    // Uses the current m_selectedRate, which is still AnyWageRate on a first
                    // Display, so only <All> is offered then.
                    AddWageClassification();
                    AddPenalties();
                    AddDayTypes();
                    // Sets up the sub-target list for the <All> penalty before the first lookup.
                    SelectPenalty(AllPenalty);
                    SetItemCode();
                }
                finally
                {
                    m_updating--;
                }
                // Shown after the counter is back to 0, so item codes the user picks from here on
                // are linked.
                m_view.Display();
            }
            finally
            {
                m_view.RemovePresenter();
            }
        }

        #endregion

        #region Members

        /// <summary>
        /// Placeholders with empty or zero ids. The selection fields start at them, ItemCodeManager
        /// receives them for the &lt;All&gt; choices, and GetCount relies on AnyWageRate's
        /// Guid.Empty id.
        /// </summary>
        private static readonly WageRate AnyWageRate = new WageRate(Guid.Empty, "<All>");
        private static readonly WageClassification AllClassification  = new WageClassification(Guid.Empty, 0, 0, "<All>");
        private static readonly DayType AllDayType = new DayType(0, "<All>");
        private static readonly Penalty AllPenalty = new Penalty(Guid.Empty, "<All>");
        private static readonly ItemCode NoneItemCode = new ItemCode(Guid.Empty, "<None>");  // for penalty link removal
        #endregion
    }
}
