/*
 * Loads one employee into an editing view, keeps the user's edits in memory and writes them back
 * through a set of manager services. Display attaches the presenter to the view, fills the view
 * through SetView, waits on the view's own Display call and then detaches in a finally block.
 * While the view is open it calls the public Set methods, and each of these writes one field into
 * the shared m_employee and calls Update to mark the view as needing a save. SetView runs between
 * BeginUpdate and EndUpdate, and the m_updating flag stops those loading writes from marking the
 * view dirty. Save persists m_employee, its payroll code and its area limits inside one
 * transaction scope. Classifications, classification defaults and leave entitlements are written
 * through their managers as soon as each action happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.Views.Interfaces;
using Workforce.Alvoto.FaceID;
using Workforce.LorlaTor.Services;
using RENDALOR.Configuration;
using RENDALOR.Security;
using RENDALOR.Database.Core;

namespace Workforce.Views.Presenters
{
    /// <summary>
    /// Implements IDisposable so that disposing the presenter also disposes the view it was built
    /// with; the child presenters used further down are wrapped in using blocks for the same
    /// reason.
    /// </summary>
    public class EmployeeDetailsPresenter : IDisposable
    {
        /// <summary>
        /// The view is written by SetView and the Set methods, and it is also read back:
        /// CanChangeEmployeeStatus, PayrollCode, FaceIdAuthority and FaceIdUserNumber all come from
        /// view properties.
        /// </summary>
        IEmployeeDetailsView m_view;
        IEmployeeManager m_empMgr;
        IAreaManager m_areaMgr;
        IEmployeeTypeManager m_empTypeMgr;
        IWorkTypeManager m_WorkTypeMgr;
        IWageAwardManager m_WageAwardManager;
        ITaxScalesManager m_taxManager;
        IPayrollInterface m_payrollManager;
        IWageRateManager m_wageRateManager;
        IWeeklyStatusManager m_statusManager;
        ICalendarManager m_calendarManager;
        ICodeManager m_codeManager;
        IWorkingHoursManager m_workingHoursManager;
        IConfiguration m_configuration;
        IUserSynchronisationInterface m_userSync;
        IAlvotoFaceIdManager m_faceIdManager;
        SecurityManager m_securityManager;
        ISecurityUserManager m_securityUserManager;
        ILeaveBalanceActivityManager mLeaveBalanceActivityManager;
        ILeaveEntitlementManager mLeaveEntitlementManager;
        IEmployeeVisaManager mVisaManager;

        /// <summary>
        /// True between BeginUpdate and EndUpdate. While it is set, Update leaves RequiresSave
        /// alone, so view change events fired while SetView loads values are not treated as user
        /// edits.
        /// </summary>
        bool m_updating = false;

        /// <summary>
        /// The employee being edited. SetView assigns it, either as the passed new instance or as a
        /// fresh copy retrieved by id; the Set methods change it and Save writes it. Most Set
        /// methods dereference it without a null check, so they rely on Display or Refresh having
        /// run with a non-null employee.
        /// </summary>
        Employee m_employee;
        /// <summary>
        /// Area ids chosen in the view, assigned through SetLimtiedAreas rather than by SetView.
        /// When the employee's LimitByArea is true, Save calls Any() on this collection and
        /// iterates it, so it must be assigned before Save runs.
        /// </summary>
        Collection<Guid> m_limitedAreas;
        /// <summary>
        /// Collection handed over by the view through SetEmployeeTypeClassification and exposed
        /// again through the EmployeeTypeClassification property.
        /// </summary>
        Collection<EmployeeTypeClassification> m_empTypeClassification;
        /// <summary>
        /// Every dependency is null-checked and stored, apart from kioskMgr and currentUser. Those
        /// two are used here only, to decide the face-id related view flags, and are not kept. The
        /// view therefore receives these flags before any Display call attaches the presenter.
        /// </summary>
        public EmployeeDetailsPresenter(IEmployeeDetailsView view, IAreaManager areaMgr, IEmployeeManager empMgr, IEmployeeTypeManager empTypeMgr,  IWorkTypeManager wtMgr, IWageAwardManager waMgr, ITaxScalesManager taxMgr, IPayrollInterface payrollMgr, IWageRateManager wrMrg, IWeeklyStatusManager statusMgr, ICalendarManager calMgr, ICodeManager codeMgr, IWorkingHoursManager workingHoursManager, IConfiguration configuration, IKioskManager kioskMgr, 
            IUserSynchronisationInterface userSynchronisationService, IAlvotoFaceIdManager faceIdManager, SecurityUser currentUser, SecurityManager securityManager, ISecurityUserManager securityUserManager, ILeaveBalanceActivityManager leaveBalanceActivityManager, ILeaveEntitlementManager leaveEntitlementManager, IEmployeeVisaManager visaManager)
        {
            
            // Each guard comes before its assignment, so a missing dependency fails when the
            // presenter is built rather than at its first use deep inside SetView or Save.
            if (view == null) throw new ArgumentNullException("view");
            m_view = view;

            if (empMgr == null) throw new ArgumentNullException("empMgr");
            m_empMgr = empMgr;

            if (areaMgr == null) throw new ArgumentNullException("empMgr");
            m_areaMgr = areaMgr;

            if (empTypeMgr == null) throw new ArgumentNullException("empTypeMgr");
            m_empTypeMgr = empTypeMgr;

            if (wtMgr == null) throw new ArgumentNullException("wtMgr");
            m_WorkTypeMgr = wtMgr;

            if (waMgr == null) throw new ArgumentNullException("waMgr");
            m_WageAwardManager = waMgr;

            if (taxMgr == null) throw new ArgumentNullException("taxMgr");
            m_taxManager = taxMgr;

            if (payrollMgr == null) throw new ArgumentNullException("payrollMgr");
            m_payrollManager = payrollMgr;

            if (wrMrg == null) throw new ArgumentNullException("wrMrg");
            m_wageRateManager = wrMrg;

            if (statusMgr == null) throw new ArgumentNullException("statusMgr");
            m_statusManager = statusMgr;

            if (calMgr == null) throw new ArgumentNullException("calMgr");
            m_calendarManager = calMgr;

            if (codeMgr == null) throw new ArgumentNullException("codeMgr");
            m_codeManager = codeMgr;

            if (workingHoursManager == null) throw new ArgumentNullException("workingHoursManager");
            m_workingHoursManager = workingHoursManager;

            if (configuration == null) throw new ArgumentNullException("configuration");
            m_configuration = configuration;

            if (userSynchronisationService == null) throw new ArgumentNullException("userSynchronisationService");
            m_userSync = userSynchronisationService;

            if (faceIdManager == null) throw new ArgumentNullException("faceIdManager");
            m_faceIdManager = faceIdManager;

            // kioskMgr is checked but not stored, because it is needed only for the kiosk lookup
            // below.
            if (kioskMgr == null) throw new ArgumentNullException("kioskMgr");

            if (securityManager == null) throw new ArgumentNullException("securityManager");
            m_securityManager = securityManager;

            if (securityUserManager == null) throw new ArgumentNullException("securityUserManager");
            m_securityUserManager = securityUserManager;

            if (leaveBalanceActivityManager == null) throw new ArgumentNullException("leaveBalanceActivityManager");
            mLeaveBalanceActivityManager = leaveBalanceActivityManager;

            if (leaveEntitlementManager == null) throw new ArgumentNullException("leaveEntitlementManager");
            mLeaveEntitlementManager = leaveEntitlementManager;

            if (visaManager == null) throw new ArgumentNullException("visaManager");
            mVisaManager = visaManager;

            // Read once from configuration and reused by SetupEmployeeVisas. Other methods read
            // the same configuration key again, or use the GroupId of the employee or of an area
            // instead.
            GroupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);

            // Lists the kiosks of the configured group. The Count(...) > 0 test is true when at
            // least one kiosk has DeviceType.Id equal to 5, and that result makes the
            // send-to-kiosk command visible.
            Collection<Kiosk> kiosks = kioskMgr.RetrieveListByGroup(GroupId);
            Boolean isFaceIdAuthorityVisible = kiosks.Count(o => o.DeviceType.Id == 5) > 0;
            // Save reads this visibility flag back. It writes face-id authority only when both
            // this flag and FaceIdAuthorityEnabled are true on the view.
            m_view.IsSendDetailsToKioskCommandVisible = isFaceIdAuthorityVisible;
            // The ability to set face id authority is permitted only of the user is a AdminUser
            m_view.FaceIdAuthorityEnabled = isFaceIdAuthorityVisible && (currentUser.Group.Id == SecurityGroup.AdminGroup.Id);
        }

        /// <summary>
        /// Set once by the constructor from site configuration; the private setter keeps it fixed
        /// for the lifetime of the presenter.
        /// </summary>
        public Guid GroupId { get; private set; }

        /// <summary>
        /// Read from configuration on every access rather than cached, with 14 passed to GetInt as
        /// the fallback value.
        /// </summary>
        public Int32 MinimumWorkingAge
        {
            get { return m_configuration.GetInt(SiteSettingConfigSwitches.WageClassificationMinimumAge, 14); }
        }

        /// <summary>
        /// Plain pass-through to m_limitedAreas. SetLimtiedAreas assigns it as well as calling
        /// Update.
        /// </summary>
        public Collection<Guid> LimitedAreas { get { return m_limitedAreas; } set { m_limitedAreas = value; } }
        public Collection<EmployeeTypeClassification> EmployeeTypeClassification { get { return m_empTypeClassification; } set { m_empTypeClassification = value; } }

        #region Presenter Methods
        /// <summary>
        /// Returns whatever the view's Display returns. DetachPresenter sits in the finally block,
        /// so the view is detached even when SetView or the view throws. A null employee makes
        /// SetView return at once, so the view is shown without being filled.
        /// </summary>
        public Boolean Display(Employee employee)
        {
            m_view.AttachPresenter(this);

            try 
            {
                SetView(employee);
                return m_view.Display();
            }
            finally
            {
                m_view.DetachPresenter();
            }
        }

        /// <summary>
        /// Re-runs SetView on the current employee. For a stored employee this fetches a fresh copy
        /// by id, which discards unsaved edits held in m_employee and clears RequiresSave. While
        /// the Id is still Guid.Empty, CreateEmployee runs again on the same instance and resets
        /// its defaults.
        /// </summary>
        public void Refresh()
        {
            SetView(m_employee);
        }

        /// <summary>
        /// Create an employee.
        /// </summary>
        /// <param name="e">The employee to use.</param>
        void CreateEmployee(Employee e)
        {
            // The passed instance itself becomes m_employee, so the caller's object receives every
            // default assigned below.
            m_employee = e;
            m_employee.GroupId = m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
            m_employee.Sex = EmployeeSexType.Male;
            m_employee.DateOfBirth = new DateTime(1985, 1, 1);

            // DateTime.Now keeps the time of day as well, unlike DateTime.Now.Date, which
            // SetStatus uses.
            m_employee.StartDate = DateTime.Now;
            m_employee.PayrollReporting = (PayrollReporting.Roster | PayrollReporting.Shifts);

            // When the view allows status changes, a new employee starts InActive; otherwise it
            // starts Active.
            if (CanChangeEmployeeStatus)
                m_employee.EmployeeStatusCode = EmploymentStatus.InActive;
            else
                m_employee.EmployeeStatusCode = EmploymentStatus.Active;

            // PayMethod starts as an empty string rather than null, so code that reads it later
            // gets a string even before the user picks a method.
            m_employee.PayMethod = string.Empty;
            // Picks the id of the first active salutation code whose Description is "Mr".
            // FirstOrDefault yields the default id value when no active code has that description.
            m_employee.Salutation.Id = m_codeManager.RetrieveActiveList(NonStaticCode.Salutation).Where(o => o.Description == "Mr").Select(o => o.Id).FirstOrDefault();
            // A new employee has no Id yet, so the classification controls stay disabled here.
            // Save turns them on again after Create. RequiresSave is set directly, not through
            // Update, so m_updating does not suppress it during loading.
            m_view.IsClassificationControlsEnabled(false);
            m_view.RequiresSave = true;
        }

        /// <summary>
        /// BeginUpdate and EndUpdate switch both the presenter flag and the view's own update
        /// state, and SetView pairs them through try/finally.
        /// </summary>
        void BeginUpdate()
        {
            m_updating = true; m_view.BeginUpdate();
        }

        void EndUpdate()
        {
            m_updating = false; m_view.EndUpdate();
        }
        #endregion

        public Employee Employee
        {
            get { return m_employee; }
        }

        /// <summary>
        /// Backed entirely by the view. CreateEmployee reads it to choose the starting status of a
        /// new employee.
        /// </summary>
        public bool CanChangeEmployeeStatus
        {
            get { return m_view.IsEmployeeStatusChangeable; }
            set { m_view.IsEmployeeStatusChangeable = value; }
        }

        /// <summary>
        /// Nothing happens unless both classification and reference are non-null. The record is
        /// keyed by employee, employee type, wage classification, reference and reference type. If
        /// a matching record exists, the user is asked before it is replaced; declining returns
        /// with nothing changed. The change goes straight to the manager without calling Update,
        /// and afterwards the view's default list for that reference type is reloaded from storage.
        /// </summary>
        public void SaveClassificationDefault(EmployeeClassificationDefaultReferenceType referenceType, EmployeeTypeClassification classification, ICode reference)
        {
            if (classification != null && reference != null)
            {
                EmployeeClassificationDefault record = new EmployeeClassificationDefault();
                record.Classification.Employee.Id = Employee.Id;
                record.Classification.EmployeeType.Id = classification.EmployeeType.Id;
                record.Classification.WageClassification.Id = classification.WageClassification.Id;
                record.Reference.Id = reference.Id;
                record.ReferenceType = referenceType;
                // The existence check runs before AddClassificationDefault, so an existing record
                // is never duplicated. Overwriting is a remove followed by an add.
                if (m_empTypeMgr.Exists(record))
                {
                    if (m_view.DisplayPrompt("Record already exists do you wish to overwrite?", "overwrite"))
                    {
                        m_empTypeMgr.RemoveClassificationDefault(record);
                    }
                    else
                    {
                        return;
                    }
                }

                m_empTypeMgr.AddClassificationDefault(record);
                IEnumerable<EmployeeClassificationDefault> items = m_empTypeMgr.RetrieveClassificationDefaults(Employee.Id, referenceType);
                m_view.SetClassificationDefaults(referenceType, items);
            }
        }

        /// <summary>
        /// Removes only after the user confirms, then reloads the view's list for the record's own
        /// ReferenceType. The other reference type's list is left as it is.
        /// </summary>
        public void RemoveClassificationDefault(EmployeeClassificationDefault record)
        {
            if (record != null)
            {
                if (m_view.DisplayPrompt("Are you sure you wish to remove this record?", "Are you sure?"))
                {
                    m_empTypeMgr.RemoveClassificationDefault(record);
                    IEnumerable<EmployeeClassificationDefault> items = m_empTypeMgr.RetrieveClassificationDefaults(Employee.Id, record.ReferenceType);
                    m_view.SetClassificationDefaults(record.ReferenceType, items);
                }
            }
        }

        /// <summary>
        /// Returns the active codes for the Duties code type straight from the code manager,
        /// without filtering.
        /// </summary>
        public IEnumerable<ICode> RetrieveDuties()
        {
           return m_codeManager.RetrieveActiveList(NonStaticCode.Duties);
        }

        /// <summary>
        /// Looked up by Employee.Id, so a new employee whose Id is Guid.Empty is passed to the
        /// manager with that empty id.
        /// </summary>
        public IEnumerable<EmployeeTypeClassification> RetrieveClassifications()
        {
            return m_empMgr.RetrieveEmployeeClassifications(Employee.Id);
        }

        /// <summary>
        /// This is the same manager call SetView uses when LimitByArea is set, here returning Area
        /// objects rather than just their ids.
        /// </summary>
        public IEnumerable<Area> RetrieveEmployeeAreas()
        {
            return m_empMgr.RetrieveEmployeeAreas(Employee.Id);
        }

        /// <summary>
        /// Rebuilds the security user choice list. A placeholder with Guid.Empty as its id and the
        /// label "None" goes first, followed by the users the manager returns for this employee id.
        /// Each entry is flagged as selected when its id equals employee.SecurityUser.Id, so an
        /// employee whose SecurityUser.Id is Guid.Empty gets "None" selected.
        /// </summary>
        private void SetupSecurityUsers(Employee employee)
        {
            m_view.ClearSecurityUserList();
            List<SecurityUser> users = new List<SecurityUser>();
            users.Add(new SecurityUser(Guid.Empty, "None", false));
            users.AddRange(m_securityUserManager.RetrieveList(employee.Id));
            foreach (SecurityUser user in users)
            {
                m_view.AddSecurityUser(user, user.Id == employee.SecurityUser.Id);
            }
        }

        /// <summary>
        /// Uses the same pattern as SetupSecurityUsers, but the visa list comes from the configured
        /// GroupId rather than from the employee. The "None" placeholder with Guid.Empty as its id
        /// is selected when the employee's Visa.Id is empty. After the list is built, the expiry
        /// date is pushed from the employee.
        /// </summary>
        private void SetupEmployeeVisas(Employee employee)
        {
            m_view.ClearEmployeeVisas();
            List<EmployeeVisa> visas = new List<EmployeeVisa>();
            visas.Add(new EmployeeVisa(GroupId, Guid.Empty, "None"));
            visas.AddRange(mVisaManager.RetrieveList(GroupId));
            foreach (EmployeeVisa visa in visas)
            {
                m_view.AddEmployeeVisa(visa, visa.Id == employee.Visa.Id);
            }
            m_view.SetExpiryDate(employee.ExpiryDate);
        }
        /// <summary>
        /// Set the content in the view.
        /// </summary>
        /// <param name="e">The employee to use.</param>
        void SetView(Employee e)
        {
            // A null employee leaves both the view and m_employee untouched. BeginUpdate has not
            // run yet, so no matching EndUpdate is needed.
            if (e == null)
                return;

            // From here until the finally block, m_updating is true. Set methods called by view
            // change events still write into m_employee, but Update does not mark the view dirty.
            BeginUpdate();

            try
            {
                // An empty Id means a record that has not been saved: defaults are applied to the
                // passed instance. Otherwise a fresh copy is retrieved by id, so the caller's
                // instance is not the one being edited.
                if (e.Id == Guid.Empty)
                {
                    CreateEmployee(e);
                }
                else
                {
                    m_employee = m_empMgr.Retrieve(e.Id);
                    m_view.RequiresSave = false;
                }
                SetupSecurityUsers(m_employee);
                SetupEmployeeVisas(m_employee);
                // The roster cycle is cast from an integer setting, and 0 is passed as the
                // fallback when the setting is read.
                m_view.SetRosterCycle((RosterCycle)m_configuration.GetInt(SiteSettingConfigSwitches.RosterCycleId, 0));
                // LoadControls runs after the security user and visa lists are filled and before
                // the individual field values are pushed.
                m_view.LoadControls();
                m_view.IsPayrollCodeEditable = m_payrollManager.Identification.AllowManualCodeSetup;
                // The heading joins Salutation, FirstName and LastName with spaces. PreferredName
                // is fed from FirstName and GivenName is fed separately, matching
                // SetPrefferedNames and SetGivenNames.
                m_view.EmployeeName = string.Format("{0} {1} {2}", m_employee.Salutation, m_employee.FirstName, m_employee.LastName);
                m_view.EmployeeId = m_employee.Id;
                m_view.GivenName = m_employee.GivenName;
                m_view.PreferredName = m_employee.FirstName;
                m_view.Salutation = m_employee.Salutation;
                m_view.Sex = m_employee.Sex;
                m_view.Surname = m_employee.LastName;
                m_view.BirthDate = m_employee.DateOfBirth;
                m_view.Contact = m_employee.ContactName;
                m_view.ContactPhone = m_employee.ContactPhone;
                m_view.Address1 = m_employee.Address1;
                m_view.Address2 = m_employee.Address2;
                m_view.Suburb = m_employee.Suburb;
                m_view.State = m_employee.State;
                m_view.Postcode = m_employee.Postcode;
                m_view.HomePhone = m_employee.HomePhone;
                m_view.Mobile = m_employee.MobilePhone;
                m_view.StartDate = m_employee.StartDate;
                m_view.EMail = m_employee.Email;
                // The age label uses the "Age: " prefix, and SetBirthdate rewrites it in the same
                // form when the age changes.
                m_view.Age = "Age: " + m_employee.Age;
                m_view.LimitByArea = m_employee.LimitByArea;
                m_view.ReceiveEmail = m_employee.CanReceiveEmail;
                m_view.ReceiveSms = m_employee.CanReceiveSms;
                m_view.Status = m_employee.EmployeeStatusCode;
                m_view.TerminationDate = m_employee.TerminationDate;
                m_view.CalendarId = m_employee.CalendarId;
                m_view.NextCardNumber = m_empMgr.NextAvailableEmployeeCard(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));

                // The POS username is written only when a POS user id is linked. Otherwise this
                // method leaves the view's field as it was.
                if (m_employee.PointOfSaleUser.Id != Guid.Empty)
                    m_view.PointOfSaleUsername = string.Format("UserId:{0} Shortname: {1}", m_employee.PointOfSaleUser.UserId, m_employee.PointOfSaleUser.ShortName);
                

                // Area ids are loaded into the view only when LimitByArea is set. The presenter's
                // own LimitedAreas property is not assigned here.
                if (m_employee.LimitByArea)
                {
                    Collection<Guid> areas = new Collection<Guid>();
                    IEnumerable<Area> items = m_empMgr.RetrieveEmployeeAreas(m_employee.Id);
                    foreach (Area a in items)
                    {
                        areas.Add(a.Id);
                    }
                    m_view.LimitedAreas = areas;
                }

                m_view.PayrollOptions = m_employee.PayrollReporting;

                // This block runs only for a stored employee. A new employee has just gone through
                // CreateEmployee with an empty Id, so its work type, award, payroll,
                // classification, card, leave and face-id fields are not pushed.
                if (m_employee.Id != Guid.Empty)
                {
                    m_view.WorkType = m_employee.WorkType;
                    m_view.WageAward = m_employee.WageAward;
                    m_view.TaxScale = m_employee.TaxScale;
                    m_view.DefaultSundryArea = m_employee.DefaultArea.Id;
                    m_view.OREntitlementCode = m_employee.OverrideEntitlementCode;
                    
                    m_view.IntegrateWithPOS = m_employee.IntegratedPointOfSale;
                  
                    
                    m_view.PayrollExtras = m_employee.PayrollExtras;
                    m_view.PreferredHours = m_employee.PreferredHours;
                    m_view.SalaryWeeklyAmount = m_employee.SalaryWeeklyAmount;
                    // The payroll code shown comes from the payroll interface's code manager, not
                    // from m_employee.PayrollCode.
                    m_view.PayrollCode = RetrievePayrollCode(m_employee.Id);
                    m_view.TaxNo = m_employee.TaxFileNumber;
                    m_view.SuperFund = m_employee.Superfund;
                    m_view.MemberNo = m_employee.MemberNumber;
                    m_view.PayMethod = m_employee.PayMethod;
                    m_view.BSB = m_employee.BankStateBranch;
                    m_view.AccountNo = m_employee.AccountNo;
                    m_view.AccountName = m_employee.AccountName;
                    m_view.CountryCode = m_employee.CountryCode;
                    m_view.Comments = m_employee.Comments;
                    m_view.IsClassificationControlsEnabled(true);
                    m_view.OverrideFingerprint = m_employee.OverrideFingerprint;
                    
                    //Set Employee's Grace Period details.
                    m_view.IsGracePeriodEnabled = m_employee.GracePeriod.Id != Guid.Empty;
                    // The minute and increment values are copied even when the grace period is
                    // disabled because its Id is empty, so the view shows whatever the empty grace
                    // period object holds.
                    m_view.GracePeriodClockOffMinutes = m_employee.GracePeriod.ClockOff;
                    m_view.GracePeriodClockOnMinutes = m_employee.GracePeriod.ClockOn;
                    m_view.GracePeriodTotalBreakMinutes = m_employee.GracePeriod.TotalLength;
                    m_view.GracePeriodStartIncrement = m_employee.GracePeriod.StartIncrement;
                    m_view.GracePeriodEndIncrement = m_employee.GracePeriod.EndIncrement;
                    m_view.GracePeriodBreakLengthIncrement = m_employee.GracePeriod.BreakLengthIncrement;

                    m_view.ClearClassifications();
                    // Classifications are fetched for the employee's current Age. SetBirthdate
                    // repeats this lookup, through AddEmployeeClassifications, when a new birth
                    // date changes the age.
                    Collection<EmployeeTypeClassification> employeeClassifications = m_empMgr.RetrieveEmployeeClassifications(m_employee.Id, m_employee.Age);
                    foreach (EmployeeTypeClassification etc in employeeClassifications)
                    {
                        m_view.AddEmployeeTypeClassification(etc);
                    }

                    m_view.ClearWorkingHours();
                    // The working hours options depend on the work type id cast to WorkTypeCode.
                    // The employee's current WorkingHours is preselected by matching id.
                    // SetWorkType rebuilds this same list when the work type changes.
                    Collection<WorkingHours> workingHours = m_workingHoursManager.RetrieveList((WorkTypeCode)m_employee.WorkType.Id);
                    
                    foreach (WorkingHours wh in workingHours)
                    {
                        m_view.AddWorkingHours(wh, wh.Id == m_employee.WorkingHours.Id);
                    }

                    // The view's card list is cleared and refilled from the employee's Cards
                    // collection, which AddCard and RemoveCard also edit in memory.
                    m_view.ClearEmployeeCards();
                    foreach (string card in m_employee.Cards)
                    {
                        m_view.AddCardNumber(card);
                    }
                    // The Roster and Schedule default lists are loaded one after the other.
                    // RemoveEmployeeTypeClassification reloads the same two lists.
                    IEnumerable<EmployeeClassificationDefault> classificationDefaults = m_empTypeMgr.RetrieveClassificationDefaults(m_employee.Id, EmployeeClassificationDefaultReferenceType.Roster);
                    m_view.SetClassificationDefaults(EmployeeClassificationDefaultReferenceType.Roster, classificationDefaults);
                    classificationDefaults = m_empTypeMgr.RetrieveClassificationDefaults(m_employee.Id, EmployeeClassificationDefaultReferenceType.Schedule);
                    m_view.SetClassificationDefaults(EmployeeClassificationDefaultReferenceType.Schedule, classificationDefaults);
                    m_view.SetLeaveEntitlements(mLeaveEntitlementManager.RetrieveLeaveEntitlements(m_employee));
                    m_view.SetLeaveBalances(m_empMgr.RetrieveLeaveBalances(m_employee.Id));
                    // The face-id keys are optional. A missing "faceid" leaves the view's user
                    // number as it was. A missing "authority" turns authority editing off, which
                    // overrides the flag set in the constructor, even for admins, until a later
                    // constructor sets it again.
                    Dictionary<string, int> result = m_faceIdManager.RetrieveFaceId(m_employee.Id);

                    if (result.ContainsKey("faceid"))  m_view.FaceIdUserNumber = result["faceid"];
                    if (result.ContainsKey("authority")) m_view.FaceIdAuthority = result["authority"];
                    else m_view.FaceIdAuthorityEnabled = false;

                    m_view.NextCardNumber = m_empMgr.NextAvailableEmployeeCard(m_employee.GroupId);
                }

                // The cycle list is rebuilt with four fixed entries. Each one is flagged as
                // selected when it equals the employee's PayrollCycle, so at most one is selected.
                // A cycle outside these four leaves none selected.
                m_view.ClearPayrollCycle();
                m_view.AddPayrollCycle(PayrollCycle.Weekly, m_employee.PayrollCycle == PayrollCycle.Weekly);
                m_view.AddPayrollCycle(PayrollCycle.Fortnightly, m_employee.PayrollCycle == PayrollCycle.Fortnightly);
                m_view.AddPayrollCycle(PayrollCycle.TwiceWeekly, m_employee.PayrollCycle == PayrollCycle.TwiceWeekly);
                m_view.AddPayrollCycle(PayrollCycle.TwiceMonthly, m_employee.PayrollCycle == PayrollCycle.TwiceMonthly);

                // Each section is hidden when its view flag is missing, and its edit toggle is set
                // separately from the matching edit flag. A section can therefore be visible but
                // read-only, and the edit flag is set even for a hidden section.
                if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeeDetailsView))
                {
                    m_view.HideEmployeeDetails();
                }

                m_view.IsEmployeeDetailsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeDetailsEdit);
                

                if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeeLimitByAreaView))
                {
                    m_view.HideLimitByArea();
                }

                m_view.IsLimitByAreaEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeLimitByAreaEdit);

                if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeeEntitlementsView))
                {
                    m_view.HideEntitlements();
                }

                m_view.IsEntitlementsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeEntitlementsEdit);

                if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeeCommentsView))
                {
                    m_view.HideComments();
                }

                m_view.IsCommentsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeCommentsEdit);

                if (!m_securityManager.HasAccessTo(SecurityFlag.EmployeeTimeAttendanceView))
                {
                    m_view.HideTimeAndAttendance();
                }

                m_view.IsTimeAttendanceEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeTimeAttendanceEdit);
                // Additional details has only an edit flag; there is no matching hide step.
                m_view.IsAdditionalDetailsEditEnabled = m_securityManager.HasAccessTo(SecurityFlag.EmployeeAditionalDetailsEdit);
            }
            finally
            {
                // EndUpdate runs in finally so that m_updating is reset even when a manager call
                // above throws. Otherwise every later edit would pass through Update without
                // setting RequiresSave.
                EndUpdate();
            }
        }

        /// <summary>
        /// Every Set method ends here. Update only marks the view dirty and persists nothing; Save
        /// does the writing.
        /// </summary>
        public void Update()
        {
            if (!m_updating)
            {
                m_view.RequiresSave = true;
            }
        }
        

        /// <summary>
        /// The stored copy is read before anything changes, so the POS unlink check further down
        /// compares against the state before this save. For a new employee this retrieves with
        /// Guid.Empty, and the null check on priorEmployee covers an empty result.
        /// </summary>
        public void Save()
        {
            Employee priorEmployee = m_empMgr.Retrieve(m_employee.Id);

            //perform synchronisation if POS create or update pointOfSaleUser.
            if (m_employee.IntegratedPointOfSale)
            {
                // Synchronisation runs before the transaction scope opens and is not part of it.
                // The returned POS user is cloned into the employee, so the employee written below
                // carries that link, and the view label is refreshed to match.
                m_employee.PointOfSaleUser = (PointOfSaleUser)m_userSync.Synchronise(m_employee).Clone();
                m_view.PointOfSaleUsername = string.Format("UserId:{0} Shortname: {1}", m_employee.PointOfSaleUser.UserId, m_employee.PointOfSaleUser.ShortName);
            }

            // Everything up to transaction.Complete() belongs to one scope. If an exception
            // escapes earlier, the using block disposes the scope without it having been
            // completed.
            using (var transaction = TransactionScopeBuilder.CreateDefault())
            {
                //making sure Area is not limited by if employee does not have any area to limit by.
                m_employee.LimitByArea = m_employee.LimitByArea && LimitedAreas.Any();
                
                // A new employee is created, given a standard working week sized by the configured
                // count, and has its classification controls enabled. A stored employee is updated
                // by id.
                if (m_employee.Id == System.Guid.Empty)
                {
                    m_empMgr.Create(m_employee);
                    m_calendarManager.InitialiseStandardWorkingWeek(m_employee, m_configuration.GetInt(SiteSettingConfigSwitches.StandardWorkingWeekCount));
                    m_view.IsClassificationControlsEnabled(true);
                }
                else
                {
                    m_empMgr.Update(m_employee.Id, m_employee);
                }

                #region Update Payroll Code
                // The code written here is read from the view's PayrollCode, not from
                // m_employee.PayrollCode, which SetPayrollCode sets.
                UpdatePayrollCode(m_employee.Id, m_view.PayrollCode);
                #endregion

                #region Update Employee Areas
                // The area links are replaced wholesale. If the stored set is {B, C} and
                // LimitedAreas is {A, B}, all links are deleted and A and B are added. When
                // LimitByArea is false, the employee ends up with no area links.
                m_empMgr.DeleteEmployeeAreas(m_employee.Id);

                if (m_employee.LimitByArea)
                {
                    foreach (Guid id in LimitedAreas)
                    {
                        m_empMgr.AddEmployeeArea(m_employee.Id, id);
                    }
                }
                #endregion

                // Authority is written only when both view flags are true and the face-id manager
                // returns a record for this employee; with no record, the step is skipped.
                if (m_view.IsSendDetailsToKioskCommandVisible && m_view.FaceIdAuthorityEnabled)
                {
                    AlvotoFaceIdEmployee faceidEmployee = m_faceIdManager.Retrieve(m_employee.Id);
                    if (faceidEmployee != null)
                    {
                        faceidEmployee.Authority = m_view.FaceIdAuthority;
                        m_faceIdManager.Save(faceidEmployee);
                    }
                }
                #region Integrated POS check
                // Existing employee integrated with POS is being flag to have the flag "IntegratedPointOfSale" removed.
                if (priorEmployee != null)
                {
                    // If the employee had a POS user and now does not then 
                    if (priorEmployee.PointOfSaleUser.Id != Guid.Empty && m_employee.PointOfSaleUser.Id == Guid.Empty)
                    {

                        // Called with the previously stored employee id, its POS user id and
                        // false, once the POS link has been cleared since the stored state, for
                        // example by SetIntegratePOS(false).
                        m_empMgr.IntegrateWithPointOfSale(priorEmployee.Id, priorEmployee.PointOfSaleUser.Id, false);
                    }
                }
                #endregion
                transaction.Complete();
            }

            // These two lines run only after the scope has closed without an exception. If Save
            // throws, RequiresSave stays true and the view remains marked dirty.
            m_view.NextCardNumber = m_empMgr.NextAvailableEmployeeCard(m_employee.GroupId);
            m_view.RequiresSave = false;
        }

        /// <summary>
        /// Lists the areas of the site that the employee's default area belongs to, using
        /// DefaultArea.SiteId.
        /// </summary>
        public Collection<Area> RetrieveHierachy()
        {
           return m_areaMgr.RetrieveSiteList(m_employee.DefaultArea.SiteId);
        }

        public Collection<WorkType> RetrieveWorkTypeList()
        {
            return m_WorkTypeMgr.RetrieveList();
        }

        public WorkType RetrieveWorkType(Int32 id)
        {
            return m_WorkTypeMgr.Retrieve(id);
        }

        public Collection<WageAward> RetrieveWageAwardList()
        {
            return m_WageAwardManager.RetrieveList();
        }

        public Collection<TaxScale> RetrieveTaxScaleList()
        {
            return m_taxManager.RetrieveList();
        }

        public IEnumerable<Calendar> RetrieveCalendarList()
        {
            return m_calendarManager.RetrieveCalendarList();
        }

        public Area RetrieveSite(Guid id)
        {
            return m_areaMgr.RetrieveSite(id);
        }

        /// <summary>
        /// Uses the configured group rather than the employee's GroupId, the same source as GroupId
        /// in the constructor.
        /// </summary>
        public Collection<Area> RetrieveSiteList()
        {
            return m_areaMgr.RetrieveSiteList(m_configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId));
        }

        public Area RetrieveArea(Guid id)
        {
            return m_areaMgr.Retrieve(id);
        }

        /// <summary>
        /// Used by SetView to fill the view's payroll code; VerifyPayrollCode reads the same code
        /// manager directly.
        /// </summary>
        private string RetrievePayrollCode(Guid employeeId)
        {
            return m_payrollManager.EmployeeCodeManager.EmployeeCode(employeeId);
        }

        /// <summary>
        /// Called only from Save, inside its transaction scope.
        /// </summary>
        private void UpdatePayrollCode(Guid employeeId, string code)
        {
            m_payrollManager.EmployeeCodeManager.UpdateCode(employeeId, code);
        }

        /// <summary>
        /// Lists the override entitlements that the payroll interface's entitlement manager offers,
        /// for the OREntitlementCode choice.
        /// </summary>
        public Collection<PayEntitlement> RetrieveOREntitlementCodes()
        {
            return m_payrollManager.EntitlementManager.RetrieveOverrideList();
        }

        public Collection<WageClassification> RetrieveWageClassificationList(Guid wageRateId)
        {
            return m_wageRateManager.RetrieveWageClassificationList(wageRateId);
        }

        public WageClassification RetrieveWageClassification(Guid id)
        {
            return m_wageRateManager.RetrieveWageClassification(id);
        }

        public WageRate RetrieveWageRate(Guid id)
        {
            return m_wageRateManager.Retrieve(id);
        }
        
        /// <summary>
        /// Marks the passed object with IsFirst and persists the choice immediately, without
        /// Update. A null selection does nothing.
        /// </summary>
        public void SetDefaultClassification(EmployeeTypeClassification selectedClassification)
        {
            if (selectedClassification != null)
            {
                selectedClassification.IsFirst = true;
                m_empMgr.SetDefaultClassification(m_employee.Id, selectedClassification);
            }    
        }

        /// <summary>
        /// True when the status manager returns at least one weekly status record of the given code
        /// for the group of the employee's default area. RemoveEmployeeTypeClassification calls it
        /// with WeeklyStatusCode.New.
        /// </summary>
        public Boolean FinancialsIncomplete(WeeklyStatusCode weeklyStatusId)
        {
            var result = m_statusManager.RetrieveList(m_employee.DefaultArea.GroupId, new WeeklyStatusCode[] { weeklyStatusId });
            return result.Any();
        }

        /// <summary>
        /// A pass-through to the code manager for any code type the view asks for by Guid, where
        /// RetrieveDuties fixes the type to Duties.
        /// </summary>
        public Collection<ICode> RetrieveBaseCode(Guid code)
        {
            return m_codeManager.RetrieveActiveList(code);
        }

        /// <summary>
        /// Uses the same lookup as SetView and SetWorkType, keyed on the employee's current work
        /// type.
        /// </summary>
        public Collection<WorkingHours> RetrieveWorkingHours()
        {
            return m_workingHoursManager.RetrieveList((WorkTypeCode)m_employee.WorkType.Id);
        }

        /// <summary>
        /// Enabling ties the grace period to this employee through its reference code and employee
        /// id; disabling clears both. This method does not call Update, so toggling on its own does
        /// not mark the view dirty. For an unsaved employee the reference id stays Guid.Empty even
        /// when enabled.
        /// </summary>
        public void SetGracePeriodEnabled(bool isEnabled)
        {
            if (m_employee != null)
            {
                m_view.IsGracePeriodEnabled = isEnabled;
                if (isEnabled)
                {
                    m_employee.GracePeriod.ReferenceCode = GracePeriodReferenceCode.Employee;
                    m_employee.GracePeriod.ReferenceId = m_employee.Id;
                }
                else
                {
                    m_employee.GracePeriod.ReferenceCode = GracePeriodReferenceCode.None;
                    m_employee.GracePeriod.ReferenceId = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Writes the value to both the view and the employee, then marks the view dirty; with no
        /// employee loaded, nothing changes.
        /// </summary>
        public void SetORideFingerprint (Boolean orFingerprint)
        {
            if (m_employee != null)
            {
                //Temporary set the value, so when saving you get the correct value
                m_view.OverrideFingerprint = orFingerprint;
                m_employee.OverrideFingerprint = orFingerprint;
                Update();
            }
        }
        /// <summary>
        /// Clock-on accepts 0 to 10 inclusive, so 10 is stored and 11 throws. The range check comes
        /// before the null check, so an out-of-range value throws even with no employee loaded.
        /// </summary>
        public void SetGracePeriodClockOn(int value)
        {
            if (value < 0 || value > 10) throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes"); 
            if (m_employee != null)
            {
                m_employee.GracePeriod.ClockOn = value;
                m_view.GracePeriodClockOnMinutes = value;
                Update();
            }
        }

        /// <summary>
        /// Uses the same 0 to 10 range and the same order of checks as SetGracePeriodClockOn.
        /// </summary>
        public void SetGracePeriodClockOff(int value)
        {
            if (value < 0 || value > 10) throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");
            if (m_employee != null)
            {
                m_employee.GracePeriod.ClockOff = value;
                m_view.GracePeriodClockOffMinutes = value;
                Update();
            }
        }

        /// <summary>
        /// The total break length uses the same 0 to 10 limit as clock-on and clock-off.
        /// </summary>
        public void SetGracePeriodTotalBreak(int value)
        {
            if (value < 0 || value > 10) throw new ArgumentOutOfRangeException("Grace period should be between 0 and 10 minutes");
            if (m_employee != null)
            {
                m_employee.GracePeriod.TotalLength = value;
                m_view.GracePeriodTotalBreakMinutes = value;
                Update();
            }
        }

        /// <summary>
        /// Increments accept 0 to 60 inclusive, so 60 is stored and 61 throws. As with the minute
        /// setters, the range check runs before the employee null check.
        /// </summary>
        public void SetGracePeriodStartIncrement(int value)
        {
            if (value < 0 || value > 60) throw new ArgumentOutOfRangeException("Grace period should round to between 0 and 60 minutes");
            if (m_employee != null)
            {
                m_employee.GracePeriod.StartIncrement = value;
                m_view.GracePeriodStartIncrement = value;
                Update();
            }
        }

        /// <summary>
        /// Uses the same 0 to 60 range as SetGracePeriodStartIncrement.
        /// </summary>
        public void SetGracePeriodEndIncrement(int value)
        {
            if (value < 0 || value > 60) throw new ArgumentOutOfRangeException("Grace period should round to between 0 and 60 minutes");
            if (m_employee != null)
            {
                m_employee.GracePeriod.EndIncrement = value;
                m_view.GracePeriodEndIncrement = value;
                Update();
            }
        }

        /// <summary>
        /// Uses the same 0 to 60 range as the other increment setters.
        /// </summary>
        public void SetGracePeriodBreakLengthIncrement(int value)
        {
            if (value < 0 || value > 60) throw new ArgumentOutOfRangeException("Grace period should round to between 0 and 60 minutes");
            if (m_employee != null)
            {
                m_employee.GracePeriod.BreakLengthIncrement = value;
                m_view.GracePeriodBreakLengthIncrement = value;
                Update();
            }
        }
        /// <summary>
        /// The checks run in this order: terminated status, then empty or longer than 20
        /// characters, then non-digit characters, then ownership by another employee. For example,
        /// "123a" fails the digit check, and a 21-digit string fails the length check. A card that
        /// passes is added to m_employee.Cards and the view; no manager call stores it here.
        /// </summary>
        public void AddCard(string cardNumber)
        {
            if (m_employee != null)
            {
                if (m_employee.EmployeeStatusCode == EmploymentStatus.Terminated) throw new ArgumentException("Cannot assign Time Attendance login to a terminated employee");
                if (string.IsNullOrEmpty(cardNumber) || cardNumber.Length > 20)
                {
                    throw new ArgumentException("Invalid Card Number");   
                }
                foreach (char c in cardNumber)
                {
                    if (!Char.IsNumber(c))
                    {
                        throw new ArgumentException("Card number should only contain number [0-9] characters");
                    }
                }
                // This throws only when the card is not yet recorded for this employee but does
                // exist in the group. A card already held by this employee passes, and the Any
                // check below then skips adding it twice.
                if (!m_empMgr.EmployeeCardExists(m_employee.Id, cardNumber) && m_empMgr.EmployeeCardExists(cardNumber, m_employee.GroupId))
                {
                    throw new ArgumentException("Card Number is already assigned to a different employee");
                }
                if (!m_employee.Cards.Any(o => o.Equals(cardNumber)))
                {
                    m_employee.Cards.Add(cardNumber);
                    m_view.AddCardNumber(cardNumber);
                }
                // The next free card number is recomputed after every accepted call, including one
                // that added nothing because the card was already listed.
                m_view.NextCardNumber = m_empMgr.NextAvailableEmployeeCard(m_employee.GroupId);
                Update();
            }
        }

        /// <summary>
        /// Removes the card from the in-memory list and the view only; no manager is called until
        /// Save.
        /// </summary>
        public void RemoveCard(string cardNumber)
        {
            if (m_employee != null)
            {
                m_employee.Cards.Remove(cardNumber);
                m_view.RemoveCardNumber(cardNumber);
                Update();
            }
        }

        /// <summary>
        /// Like most setters below, this writes into m_employee without a null check and then calls
        /// Update.
        /// </summary>
        public void SetSalutation(BaseCode value)
        {
            m_employee.Salutation = value;
            Update();
        }

        public void SetSex(Int32 value)
        {
            m_employee.Sex = value;
            Update();
        }

        public void SetSurName(String value)
        {
            m_employee.LastName = value;
            Update();
        }

        public void SetGivenNames(String value)
        {
            m_employee.GivenName = value;
            Update();
        }

        public void SetPrefferedNames(String value)
        {
            m_employee.FirstName = value;
            Update();
        }

        /// <summary>
        /// The age is captured before the date changes. Only when the computed Age differs
        /// afterwards, for example going from 17 to 18, are the age label and the age-filtered
        /// classification list rebuilt.
        /// </summary>
        public void SetBirthdate(DateTime value)
        {
            Int32 age = m_employee.Age;
            m_employee.DateOfBirth = value;
            Update();
            if (m_employee.Age != age)
            {
                m_view.Age = string.Format("Age: {0}", m_employee.Age);
                AddEmployeeClassifications(m_employee.Id,m_employee.Age);
            }
        }

        public void SetContact(String value)
        {
            m_employee.ContactName = value;
            Update();
        }

        public void SetContactPhone(String value)
        {
            m_employee.ContactPhone = value;
            Update();
        }

        public void SetAddress1(String value)
        {
            m_employee.Address1 = value;
            Update();
        }

        public void SetAddress2(String value)
        {
            m_employee.Address2 = value;
            Update();
        }

        public void SetSuburb(String value)
        {
            m_employee.Suburb = value;
            Update();
        }

        public void SetPostcode(String value)
        {
            m_employee.Postcode = value;
            Update();
        }

        public void SetHomePhone(String value)
        {
            m_employee.HomePhone = value;
            Update();
        }

        public void SetStartDate(DateTime value)
        {
            m_employee.StartDate = value;
            Update();
        }

        /// <summary>
        /// Unlike most neighbouring setters, this one checks for a loaded employee first. SetStatus
        /// overwrites the date whenever the status changes.
        /// </summary>
        public void SetTerminationDate(DateTime value)
        {
            if (m_employee != null)
            {
                m_employee.TerminationDate = value;
                Update();
            }
        }

        public void SetEmail(String value)
        {
            m_employee.Email = value;
            Update();
        }

        public void SetMobilePhone(String value)
        {
            m_employee.MobilePhone = value;
            Update();
        }

        public void SetState(ICode value)
        {
            m_employee.State = value;
            Update();
        }

        /// <summary>
        /// Replaces the presenter's LimitedAreas rather than anything on m_employee. Save reads it
        /// when rewriting the area links.
        /// </summary>
        public void SetLimtiedAreas(Collection<Guid> value)
        {
            LimitedAreas = value;
            Update();
        }

        /// <summary>
        /// Sets only the flag. Save turns it off again when LimitedAreas is empty.
        /// </summary>
        public void SetLimtByArea(Boolean value)
        {
            m_employee.LimitByArea= value;
            Update();
        }

        public void SetReceiveEmail(Boolean value)
        {
            m_employee.CanReceiveEmail = value;
            Update();
        }

        public void SetReceiveSms(Boolean value)
        {
            m_employee.CanReceiveSms = value;
            Update();
        }

        /// <summary>
        /// The view list is always cleared. It is refilled only for a stored employee, so an
        /// unsaved one ends up with an empty classification list.
        /// </summary>
        private void AddEmployeeClassifications(Guid employeeId,Int32 atAge)
        {
            m_view.ClearClassifications();
            if (employeeId != Guid.Empty)
            {
                Collection<EmployeeTypeClassification> employeeClassifications = m_empMgr.RetrieveEmployeeClassifications(employeeId, atAge);
                foreach (EmployeeTypeClassification etc in employeeClassifications)
                {
                    m_view.AddEmployeeTypeClassification(etc);
                }
            }
        }

        /// <summary>
        /// A classification the employee already has raises a warning and changes nothing.
        /// Otherwise it is linked to this employee and stored immediately. For a Salary work type,
        /// the wage classification description is blanked afterwards, on the object handed to the
        /// view.
        /// </summary>
        public void AddEmployeeTypeClassification(EmployeeTypeClassification classification)
        {
            if (classification != null)
            {
                if (m_empMgr.HasClassification(m_employee.Id, classification))
                {
                    m_view.DisplayWarning("Error trying to link a Wage Category to the Employee.\nEmployee has already been linked to this Employee Type and Wage Category", "Warning");
                }
                else
                {
                    classification.Employee = m_employee;
                    m_empMgr.AddEmployeeClassification(m_employee.Id, classification);
                    if (m_employee.WorkType.Id == (int)WorkTypeCode.Salary) classification.WageClassification.Description = string.Empty;
                    m_view.AddEmployeeTypeClassification(classification);
                }
            }
        }

        /// <summary>
        /// Refuses with a warning and returns false when the classification is used in a roster, or
        /// when any weekly status record with status New exists for the group. Otherwise it removes
        /// the classification, updates the view and reloads both default lists from storage. A null
        /// argument returns false.
        /// </summary>
        public Boolean RemoveEmployeeTypeClassification(EmployeeTypeClassification classification)
        {
            if (classification != null)
            {
                if (m_empTypeMgr.IsUsedInRoster(classification))
                {
                    m_view.DisplayWarning("Employee is in existing non completed roster, schedule or template with this employee type and classification.\nPlease remove employee from these first before removing this entry.", "Alert");
                    return false;
                }
                if (FinancialsIncomplete(WeeklyStatusCode.New))
                {
                    m_view.DisplayWarning("Weekly Financials are in progress and must be completed before removing this employee type and classification", "Alert");
                    return false;
                }
                m_empMgr.RemoveEmployeeClassification(m_employee.Id, classification);
                m_view.RemoveEmployeeTypeClassification(classification);
                m_view.SetClassificationDefaults(EmployeeClassificationDefaultReferenceType.Roster, m_empTypeMgr.RetrieveClassificationDefaults(m_employee.Id, EmployeeClassificationDefaultReferenceType.Roster));
                m_view.SetClassificationDefaults(EmployeeClassificationDefaultReferenceType.Schedule, m_empTypeMgr.RetrieveClassificationDefaults(m_employee.Id, EmployeeClassificationDefaultReferenceType.Schedule));
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Nothing happens when the value equals the current work type. Otherwise WorkingHours is
        /// reset to a new empty instance, so the rebuilt list preselects only an option whose Id
        /// matches that empty instance.
        /// </summary>
        public void SetWorkType(WorkType value)
        {
            if (m_employee.WorkType != value)
            {
                m_employee.WorkType = value;
                m_view.SetWorkType(m_employee.WorkType);
                m_employee.WorkingHours = new WorkingHours();
                m_view.ClearWorkingHours();
                Collection<WorkingHours> workingHours = m_workingHoursManager.RetrieveList((WorkTypeCode)m_employee.WorkType.Id);
                foreach (WorkingHours wh in workingHours)
                {
                    m_view.AddWorkingHours(wh, wh.Id == m_employee.WorkingHours.Id);
                }
                Update();
            }
        }

        /// <summary>
        /// The value is stored without checking that it belongs to the current work type's list.
        /// </summary>
        public void SetWorkingHours(WorkingHours workingHours)
        {
            m_employee.WorkingHours = workingHours;
            Update();
        }


        public void SetWageAward(WageAward value)
        {
            m_employee.WageAward = value;
            Update();
        }

        public void SetOREntitlmentCode(Guid value)
        {
            m_employee.OverrideEntitlementCode = value;
            Update();
        }

        public void SetPreferredHours(Double value)
        {
            m_employee.PreferredHours = value;
            Update();
        }

        public void SetSalaryWeeklyAmount(Decimal value)
        {
            m_employee.SalaryWeeklyAmount = value;
            Update();
        }

        public void SetPayrollOption(PayrollReporting value)
        {
            m_employee.PayrollReporting = value;
            Update();
        }

        /// <summary>
        /// Read from configuration on each access. SetStatus uses it to find the week-ending date.
        /// </summary>
        public DayOfWeek StartDayOfWeek
        {
            get
            { 
                return m_configuration.GetValue <DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
            }
        }

        /// <summary>
        /// Terminated sets the termination date to the week-ending date of today's date, using the
        /// configured start day. Any other status resets it to DateTime.MinValue. Either way the
        /// view is told directly, since its value was computed here rather than typed.
        /// </summary>
        public void SetStatus(EmploymentStatus value)
        {
            m_employee.EmployeeStatusCode = value;
            if (value == EmploymentStatus.Terminated)
                m_employee.TerminationDate = DateUtilities.Weekending(DateTime.Now.Date, StartDayOfWeek);
            else
                m_employee.TerminationDate = DateTime.MinValue;
            m_view.TerminationDate = m_employee.TerminationDate;
            Update();
        }

        public void SetPayrollCycle(PayrollCycle payrollCycle)
        {
            m_employee.PayrollCycle = payrollCycle;
            Update();
        }

        /// <summary>
        /// Returns an empty string when the code is acceptable, or the error text otherwise. The
        /// validator's LastError comes first. The uniqueness check runs only when the code differs
        /// from the one stored for this employee, so re-entering the current code passes even
        /// though it exists.
        /// </summary>
        public String VerifyPayrollCode(String value)
        {
            if (!m_payrollManager.Validator.IsValidEmployeeCode(value))
            {
                return m_payrollManager.Validator.LastError;
            }

            string oldCode = m_payrollManager.EmployeeCodeManager.EmployeeCode(m_employee.Id);

            if (oldCode != value)
            {

                if (m_payrollManager.EmployeeCodeManager.Exists(value))
                    return "Payroll code is already in use";
            }

            return string.Empty;
        }

        /// <summary>
        /// An invalid code is ignored without any message, so the caller should check it with
        /// VerifyPayrollCode first. Save writes the view's code rather than this field.
        /// </summary>
        public void SetPayrollCode(String value)
        {
            if (m_payrollManager.Validator.IsValidEmployeeCode(value))
            {
                m_employee.PayrollCode = value;
                Update();
            }

        }
        public void SetTaxScale(TaxScale value)
        {
            m_employee.TaxScale = value;
            Update();
        }

        /// <summary>
        /// Stores a clone rather than the list item itself; a null user is ignored.
        /// </summary>
        public void SetSecurityUser(SecurityUser user)
        {
            if (user != null)
            {
                m_employee.SecurityUser = (SecurityUser)user.Clone();
                Update();
            }
        }

        /// <summary>
        /// After the clone is stored, the expiry date is read back from m_employee.ExpiryDate and
        /// pushed to the view.
        /// </summary>
        public void SetEmployementVisa(EmployeeVisa visa)
        {
            if (visa != null)
            {
                m_employee.Visa = (EmployeeVisa)visa.Clone();
                m_view.SetExpiryDate(m_employee.ExpiryDate);
                Update();
            }
        }

        public void SetCalendarId(Guid id)
        {
            m_employee.CalendarId = id;
            Update();
        }

        /// <summary>
        /// The area is cloned without a null check, and the next free card number is recomputed for
        /// the new area's group.
        /// </summary>
        public void SetDefaultArea(Area area)
        {
            m_employee.DefaultArea = (Area)area.Clone();
            m_view.NextCardNumber = m_empMgr.NextAvailableEmployeeCard(m_employee.DefaultArea.GroupId);
            Update();
        }

        /// <summary>
        /// With true, the user chooses to link or create. Linking a picked user stores a clone of
        /// it; cancelling the picker clears the POS user while the flag stays true, so Save
        /// synchronises. Choosing No keeps the current POS user and only changes the label. With
        /// false the link is cleared, which lets Save unlink a previously stored POS user.
        /// </summary>
        public void SetIntegratePOS(Boolean value)
        {
            m_employee.IntegratedPointOfSale = value;

            if (value) 
            {
                if (m_view.DisplayPrompt("Do you wish to link to an existing Point of Sale user?\nBy Choosing No a new user will be created in the Point of Sale system", "Link to existing"))
                {
                    PointOfSaleUser pointOfSaleUser = m_view.PromptForPointOfSaleUser();
                    if (pointOfSaleUser != null)
                    {
                        m_employee.PointOfSaleUser = (PointOfSaleUser)pointOfSaleUser.Clone();
                        m_view.PointOfSaleUsername = string.Format("UserId:{0} Shortname: {1}", m_employee.PointOfSaleUser.UserId, m_employee.PointOfSaleUser.ShortName);
                    }
                    else
                    {
                        m_employee.PointOfSaleUser = new PointOfSaleUser();
                        m_view.PointOfSaleUsername = string.Empty;
                    }
                }
                else
                {
                    m_view.PointOfSaleUsername = "Created when employee saved";
                }
            }
            else
            {
                m_employee.PointOfSaleUser = new PointOfSaleUser();
                m_view.PointOfSaleUsername = string.Empty;
            }
            Update();
        }

        public void SetPayrollExtra(Boolean value)
        {
            m_employee.PayrollExtras = value;
            Update();
        }

        public void SetTFN(String value)
        {
            m_employee.TaxFileNumber = value;
            Update();
        }

        public void SetCountrtyCode(String value)
        {
            m_employee.CountryCode = value;
            Update();
        }

        public void SetSuperFund(BaseCode value)
        {
            m_employee.Superfund = value;
            Update();
        }

        public void SetMemberNo(String value)
        {
            m_employee.MemberNumber = value;
            Update();
        }

        public void SetPayMethod(String value)
        {
            m_employee.PayMethod = value;
            Update();
        }

        public void SetBSB(String value)
        {
            m_employee.BankStateBranch = value;
            Update();
        }

        public void SetBankAccoutNo(String value)
        {
            m_employee.AccountNo = value;
            Update();
        }

        public void SetAccountName(String value)
        {
            m_employee.AccountName = value;
            Update();
        }


        public void SetComment(String value)
        {
            m_employee.Comments = value;
            Update();
        }

        /// <summary>
        /// Stores the view's collection in the presenter property and marks the view dirty.
        /// </summary>
        public void SetEmployeeTypeClassification(Collection<EmployeeTypeClassification> value)
        {
            EmployeeTypeClassification = value;
            Update();
        }

        /// <summary>
        /// The entitlement and, when the manager has no balance for its day type, a new zero-state
        /// balance are written in one scope. Both view lists are refreshed only after the scope
        /// closes. The entitlement argument is dereferenced without a null check.
        /// </summary>
        public void AddEmployeeLeaveEntitlement(EmployeeLeaveEntitlement entitlement)
        {
            using (var tran = TransactionScopeBuilder.CreateDefault())
            {
                m_empMgr.AddEntitlement(m_employee.Id, entitlement);
                if (m_empMgr.RetrieveLeaveBalance(m_employee, entitlement.Entitlement.DayType) == null)
                {
                    var b = new EmployeeLeaveBalance();
                    b.EmployeeId = m_employee.Id;
                    b.DayType = entitlement.Entitlement.DayType;
                    m_empMgr.InitialiseLeaveBalance(m_employee, b);
                }
                tran.Complete();
            }
            m_view.SetLeaveEntitlements(mLeaveEntitlementManager.RetrieveLeaveEntitlements(m_employee));
            m_view.SetLeaveBalances(m_empMgr.RetrieveLeaveBalances(m_employee.Id));
        }

        /// <summary>
        /// Removes by entitlement id and refreshes only the entitlement list; the leave balances
        /// shown are left as they were.
        /// </summary>
        public void RemoveLeaveEntitlement(EmployeeLeaveEntitlement entitlement)
        {
            if (entitlement != null)
            {
                m_empMgr.RemoveEntitlement(entitlement.Id);
                m_view.SetLeaveEntitlements(mLeaveEntitlementManager.RetrieveLeaveEntitlements(m_employee));
            }
        }

        /// <summary>
        /// Records a manual adjustment for the balance's day type. It is stamped with the
        /// SecurityUser resolved from IoC, the week-ending date of the current time, and the time
        /// of processing. The amount is stored exactly as given, and then the balances are
        /// reloaded.
        /// </summary>
        public void WriteLeaveAdjustment(EmployeeLeaveBalance balance, decimal adjustmentAmount, string reason)
        {
            if (balance != null)
            {
                LeaveBalanceActivity a = new LeaveBalanceActivity();
                a.SecurityUser = IoC.Resolve<SecurityUser>();
                a.WeekendingDate = DateUtilities.Weekending(DateTime.Now, m_configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek));
                a.GroupId = m_employee.GroupId;
                a.EmployeeId = m_employee.Id;
                a.DayTypeId = balance.DayType.Id;
                a.Reason = reason;
                a.Amount = adjustmentAmount;
                a.IsManualAdjustment = true;
                a.ProcessedTime = DateTime.Now;
                mLeaveBalanceActivityManager.Insert(a);
                m_view.SetLeaveBalances(m_empMgr.RetrieveLeaveBalances(m_employee.Id));
            }
        }

        /// <summary>
        /// The availability presenter comes from IoC and is disposed when its Display returns;
        /// nothing happens when no employee is loaded.
        /// </summary>
        public void DisplayAvailability()
        {
            if (m_employee != null)
            {
                using (EmployeeAvailabilityPresenter e = IoC.Resolve<EmployeeAvailabilityPresenter>())
                {
                    e.Display(m_employee);
                }
            }
        }

        /// <summary>
        /// Works like DisplayAvailability but passes only the employee id to the calendar
        /// presenter.
        /// </summary>
        public void DisplayEmployeeCalendar()
        {
            if (m_employee != null)
            {
                using (EmployeeCalendarPresenter e = IoC.Resolve<EmployeeCalendarPresenter>())
                {
                    e.Display(m_employee.Id);
                }
            }
        }

        /// <summary>
        /// Returns false when no employee is loaded or no importer can be resolved. Otherwise it
        /// sends the in-memory employee, which includes unsaved edits, and returns the importer's
        /// result.
        /// </summary>
        public Boolean SendDetailsToKiosk()
        {
            if (m_employee == null) return false;

            DeviceImporter importer = IoC.Resolve<DeviceImporter>();
            if (importer == null) return false;

            return importer.SendEmployeeDetailsToKiosk(m_employee);
        }


        /// <summary>
        /// The device presenter is seeded with the view's face-id number, and its FaceId is read
        /// back after Display. Cancelling returns false. Polling runs only when the face id is
        /// positive and a device was chosen; every other path returns false.
        /// </summary>
        public Boolean ExtractDetailsFromKiosk()
        {
            if (m_employee == null) return false;

            using (EmployeeDevicePresenter p = IoC.Resolve<EmployeeDevicePresenter>())
            {
                p.FaceId = m_view.FaceIdUserNumber;
                Guid deviceId = Guid.Empty;
                if (p.Display())
                {
                    deviceId = p.DeviceId;
                }
                else return false;

                DeviceImporter importer = IoC.Resolve<DeviceImporter>();
                if (importer == null) return false;
                if (p.FaceId > 0 && deviceId != Guid.Empty) return importer.PollEmployeeDetailsFromDevice(p.FaceId, m_employee, deviceId);
            }

            return false;
        }

      

        #region IDisposable Members
        /// <summary>
        /// Disposes only the view; the injected managers are left to whoever created them.
        /// </summary>
        public void Dispose()
        {
            m_view.Dispose();
        }
        #endregion
    }
}
