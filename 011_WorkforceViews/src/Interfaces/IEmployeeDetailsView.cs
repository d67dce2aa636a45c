/*
 * Declares the disposable contract for the employee detail editor. It has a long set of fields for
 * personal, employment, payroll, banking, card, grace-period and face-recognition data. Lists are
 * filled by Clear then Add pairs or by whole-sequence Set calls, and BeginUpdate and EndUpdate
 * bracket bulk changes. Whole sections can be hidden, and separate Is…EditEnabled flags switch
 * editing per section. The view raises PropertyChanged and returns a bool from Display.
 */
using System;
using System.Collections.ObjectModel;
using Workforce.LorlaTor.Core;
using Workforce.Views.Presenters;
using System.ComponentModel;
using System.Collections.Generic;

namespace Workforce.Views.Interfaces
{
    /// <summary>
    /// Defines the interface for employee details view
    /// </summary>
    public interface IEmployeeDetailsView : IDisposable
    {
        /// <summary>
        /// Both accessors are public, so the code that owns the save step can query the
        /// unsaved-changes flag and clear it.
        /// </summary>
        bool RequiresSave
        {
            get;
            set;
        }
        /// <summary>
        /// The expiry date is only pushed in and has no getter, so the view can't hand this value
        /// back through this interface.
        /// </summary>
        void SetExpiryDate(DateTime expiryDate);
        bool IsAdditionalDetailsEditEnabled
        {
            get;
            set;
        }
        bool IsLimitByAreaEditEnabled
        {
            get;
            set;
        }
        bool IsEntitlementsEditEnabled
        {
            get;
            set;
        }
        /// <summary>
        /// Payroll cycles can only be cleared here. They are added back one at a time through
        /// AddPayrollCycle, whose isSelected flag marks the chosen entry.
        /// </summary>
        void ClearPayrollCycle();
        void SetRosterCycle(RosterCycle cycle);
        string PointOfSaleUsername
        {
            get;
            set;
        }
        bool IsPayrollCodeEditable
        {
            get;
            set;
        }
        /// <summary>
        /// In this interface this is the only member that returns a domain object picked through
        /// the view.
        /// </summary>
        PointOfSaleUser PromptForPointOfSaleUser();
        bool DisplayPrompt(string text, string caption);
        void ClearWorkingHours();
        void ClearEmployeeCards();
        void SetLeaveBalances(IEnumerable<EmployeeLeaveBalance> balances);
        void SetLeaveEntitlements(IEnumerable<EmployeeLeaveEntitlement> entitlements);
        /// <summary>
        /// A reference-type selector comes with the list, so one method fills whichever
        /// classification-default set the enum value names.
        /// </summary>
        void SetClassificationDefaults(EmployeeClassificationDefaultReferenceType referenceType, IEnumerable<EmployeeClassificationDefault> list);
        void ClearEmployeeVisas();
        void AddEmployeeVisa(EmployeeVisa visa, bool isSelected);
        void ClearSecurityUserList();
        void AddSecurityUser(SecurityUser user, bool isSelected);
        /// <summary>
        /// The Hide methods take whole sections out of view. This is separate from the
        /// Is…EditEnabled flags, which only switch editing on or off.
        /// </summary>
        void HideLimitByArea();
        void HideEntitlements();
        void HideComments();
        void HideTimeAndAttendance();
        /// <summary>
        /// Hide the employee details
        /// </summary>
        void HideEmployeeDetails();
        /// <summary>
        /// Disable controls for editing
        /// </summary>
        bool IsEmployeeDetailsEditEnabled
        {
            get;
            set;
        }
        bool IsTimeAttendanceEditEnabled
        {
            get;
            set;
        }
        bool IsCommentsEditEnabled
        {
            get;
            set;
        }
        void DisplayWarning(string text, string caption);
        /// <summary>
        /// Despite the Is prefix this is a void method that takes the value, so the state can be
        /// set but not read back.
        /// </summary>
        void IsClassificationControlsEnabled(bool value);
        void AddPayrollCycle(PayrollCycle payrollCycle, bool isSelected);
        void SetWorkType(WorkType newWorkType);
        void AddWorkingHours(WorkingHours workingHours, bool isSelected);
        void BeginUpdate();
        void EndUpdate();
        /// <summary>
        /// The event is declared directly here, so subscribers can reach it through
        /// IEmployeeDetailsView. The interface itself does not extend INotifyPropertyChanged.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;
        bool Display();
        void AttachPresenter(EmployeeDetailsPresenter presenter);
        void DetachPresenter();
        void LoadControls();
        void ClearClassifications();
        #region properties
        /// <summary>
        /// EmployeeName and Age are set-only, so the caller supplies them already formatted and
        /// can't read them back. Age in particular is passed as text, not a number.
        /// </summary>
        string EmployeeName
        {
            set;
        }
        /// <summary>
        /// EmployeeId is the Guid key that travels with the editable fields.
        /// </summary>
        Guid EmployeeId
        {
            get;
            set;
        }
        /// <summary>
        /// Salutation, State and SuperFund are bound as ICode objects, not free text.
        /// </summary>
        ICode Salutation
        {
            get;
            set;
        }
        /// <summary>
        /// Sex is a plain int, and this interface does not define what each number means.
        /// </summary>
        int Sex
        {
            get;
            set;
        }
        string Surname
        {
            get;
            set;
        }
        string GivenName
        {
            get;
            set;
        }
        string PreferredName
        {
            get;
            set;
        }
        /// <summary>
        /// BirthDate, StartDate and TerminationDate are non-nullable DateTime values, so this
        /// interface has no null to mean that a date is absent.
        /// </summary>
        DateTime BirthDate
        {
            get;
            set;
        }
        string Age
        {
            set;
        }
        string Contact
        {
            get;
            set;
        }
        string ContactPhone
        {
            get;
            set;
        }
        string Address1
        {
            get;
            set;
        }
        string Address2
        {
            get;
            set;
        }
        string Suburb
        {
            get;
            set;
        }
        ICode State
        {
            get;
            set;
        }
        string Postcode
        {
            get;
            set;
        }
        string HomePhone
        {
            get;
            set;
        }
        string Mobile
        {
            get;
            set;
        }
        DateTime StartDate
        {
            get;
            set;
        }
        DateTime TerminationDate
        {
            get;
            set;
        }
        string EMail
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether to limit by area
        /// </summary>
        bool LimitByArea
        {
            get;
            set;
        }
        /// <summary>
        /// The names of the limited areas
        /// </summary>
        Collection<Guid> LimitedAreas
        {
            get;
            set;
        }
        /// <summary>
        /// SetWorkType is a second way to supply a WorkType besides this setter.
        /// </summary>
        WorkType WorkType
        {
            get;
            set;
        }
        WageAward WageAward
        {
            get;
            set;
        }
        EmploymentStatus Status
        {
            get;
            set;
        }
        PayrollReporting PayrollOptions
        {
            get;
            set;
        }
        TaxScale TaxScale
        {
            get;
            set;
        }
        /// <summary>
        /// DefaultSundryArea, OREntitlementCode and CalendarId hold Guid keys to other records, not
        /// the records themselves.
        /// </summary>
        Guid DefaultSundryArea
        {
            get;
            set;
        }
        Guid OREntitlementCode
        {
            get;
            set;
        }
        bool IntegrateWithPOS
        {
            get;
            set;
        }
        /// <summary>
        /// Gets/Sets whether to allow payroll extras
        /// </summary>
        bool PayrollExtras
        {
            get;
            set;
        }
        /// <summary>
        /// PreferredHours is a double and SalaryWeeklyAmount is a decimal, so hours and money use
        /// different numeric types.
        /// </summary>
        double PreferredHours
        {
            get;
            set;
        }
        decimal SalaryWeeklyAmount
        {
            get;
            set;
        }
        string PayrollCode
        {
            get;
            set;
        }
        string TaxNo
        {
            get;
            set;
        }
        ICode SuperFund
        {
            get;
            set;
        }
        string MemberNo
        {
            get;
            set;
        }
        string PayMethod
        {
            get;
            set;
        }
        string BSB
        {
            get;
            set;
        }
        string AccountNo
        {
            get;
            set;
        }
        string AccountName
        {
            get;
            set;
        }
        string CountryCode
        {
            get;
            set;
        }
        string Comments
        {
            get;
            set;
        }
        string NextCardNumber
        {
            get;
            set;
        }
        bool ReceiveEmail
        {
            get;
            set;
        }
        bool ReceiveSms
        {
            get;
            set;
        }
        Guid CalendarId
        {
            get;
            set;
        }
        /// <summary>
        /// Classifications are added and removed one at a time. Emptying the list goes through
        /// ClearClassifications.
        /// </summary>
        void AddEmployeeTypeClassification(EmployeeTypeClassification classification);
        void RemoveEmployeeTypeClassification(EmployeeTypeClassification classification);
        /// <summary>
        /// Gets/Sets whether the send employee details to kiosk is visible
        /// </summary>
        bool IsSendDetailsToKioskCommandVisible
        {
            get;
            set;
        }
        /// <summary>
        /// Card numbers are plain strings added and removed one at a time. NextCardNumber is a
        /// separate value that can be edited.
        /// </summary>
        void AddCardNumber(string cardNumber);
        void RemoveCardNumber(string cardNumber);
        /// <summary>
        /// The grace periods are whole minutes held as ints, and the three Increment values are
        /// ints too. IsGracePeriodEnabled is a separate flag for the feature as a whole.
        /// </summary>
        int GracePeriodClockOnMinutes { get; set; }
        int GracePeriodClockOffMinutes { get; set; }
        int GracePeriodTotalBreakMinutes { get; set; }
        int GracePeriodStartIncrement { get; set; }
        int GracePeriodEndIncrement { get; set; }
        int GracePeriodBreakLengthIncrement { get; set; }
        bool IsGracePeriodEnabled { get; set; }
        /// <summary>
        /// Checked if the time clock will be overriden for needing fingerprint scan.
        /// </summary>
        bool OverrideFingerprint { get; set; }
        /// <summary>
        /// If the Lorlator database is integrated with Person Tracking System, this is the User Number of the employee.
        /// </summary>
        int FaceIdUserNumber { get; set; }
        /// <summary>
        /// Indicator if the employee will be updated with Face Id Authority once the system syncs with the PTS Server over facial recognition.
        /// </summary>
        bool FaceIdAuthorityEnabled { get; set; }
        /// <summary>
        /// The access level an employee will receive in the Person Tracking System.
        /// </summary>
        int FaceIdAuthority { get; set; }
        #endregion
        /// <summary>
        /// This flag is declared after the properties region and, like the Is…EditEnabled flags,
        /// can be read and written.
        /// </summary>
        bool IsEmployeeStatusChangeable { get; set; }
    } 
}
