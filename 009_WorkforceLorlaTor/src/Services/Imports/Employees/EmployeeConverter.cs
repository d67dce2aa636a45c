/*
 * Builds a new Employee from one EmployeeImportRecord, deciding insert versus update by whether
 * the record's payroll code already maps to an employee id. Convert first validates the record and
 * copies its fields, then resolves reference data (area, employee type, wage classifications,
 * working hours, state, salutation, super fund, calendar) through the private Retrieve helpers. It
 * then backfills blanks from the stored employee in MergeWithExistingData, and finally derives
 * status, work type and wage award in CalculateFields before checking working hours against work
 * type. The injected managers, the configured start day of week and the group id are shared by all
 * of these steps. Failures surface as EmployeeImportException carrying the employee code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RENDALOR.Configuration;
using log4net;
using Workforce.LorlaTor.Core;
using Workforce.LorlaTor.Services.Interfaces;
using Workforce.LorlaTor.Services.PayrollInterfaces;
using System.Globalization;
using Calendar = Workforce.LorlaTor.Core.Calendar;

namespace Workforce.LorlaTor.Services.Imports.Employees
{
	/// <summary>
	/// Fields are only assigned in the constructor; each Convert call builds a fresh Employee and
	/// keeps nothing between calls.
	/// </summary>
	public class EmployeeConverter
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(EmployeeConverter));

		private IPayrollIdentification mPayrollIdentification;
		private IEmployeeManager mEmployeeManager;
		private IEmployeeCodeManager mEmployeeCodeManager;
		private IEmployeeTypeManager mEmployeeTypeManager;
		private ILocationCodeManager mLocationCodeManager;
		private IAreaManager mAreaManager;
		private ICodeManager mCodeManager;
		private IWorkingHoursManager mWorkingHoursManager;
		private IWageRateManager mWageRateManager;
		private IWageAwardManager mWageAwardManager;
		private ICalendarManager mCalendarManager;
		private ITaxScalesManager mTaxScalesManager;
		private IWorkTypeManager mWorkTypeManager;
		
		/// <summary>
		/// Used only in CalculateFields to move a termination date to its week-ending date.
		/// </summary>
		private DayOfWeek mStartDayOfWeek;
		/// <summary>
		/// Assigned to the GroupId of every employee this converter produces.
		/// </summary>
		private Guid mGroupId;

		public EmployeeConverter(
			IConfiguration configuration,
			IPayrollIdentification payrollIdentification,
			IEmployeeManager employeeManager,
			IEmployeeCodeManager employeeCodeManager,
			IEmployeeTypeManager employeeTypeManager,
			ILocationCodeManager locationCodeManager,
			IAreaManager areaManager,
			ICodeManager codeManager,
			IWorkingHoursManager workingHoursManager,
			IWageRateManager wageRateManager,
			IWageAwardManager wageAwardManager,
			ICalendarManager calendarManager,
			ITaxScalesManager taxScalesManager,
			IWorkTypeManager workTypeManager)
		{
			// Every dependency is checked before any field is assigned, so construction either
			// fails with an ArgumentNullException naming the parameter or yields a fully wired
			// converter.
			AssertNotNull(configuration, "configuration");
			AssertNotNull(payrollIdentification, "payrollIdentification");
			AssertNotNull(employeeManager, "employeeManager");
			AssertNotNull(employeeCodeManager, "employeeCodeManager");
			AssertNotNull(employeeTypeManager, "employeeTypeManager");
			AssertNotNull(locationCodeManager, "locationCodeManager");
			AssertNotNull(areaManager, "areaManager");
			AssertNotNull(codeManager, "codeManager");
			AssertNotNull(workingHoursManager, "workingHoursManager");
			AssertNotNull(wageRateManager, "wageRateManager");
			AssertNotNull(wageAwardManager, "wageAwardManager");
			AssertNotNull(calendarManager, "calendarManager");
			AssertNotNull(taxScalesManager, "taxScalesManager");
			AssertNotNull(workTypeManager, "workTypeManager");
			
			mPayrollIdentification = payrollIdentification;
			mEmployeeManager = employeeManager;
			mEmployeeCodeManager = employeeCodeManager;
			// The employee code manager and the location code manager are the two that translate
			// payroll codes into ids (EmployeeId and AreaId in Convert and RetrieveDefaultArea),
			// and both get their ApplicationId from the payroll identification here, before any
			// lookup runs.
			mEmployeeCodeManager.ApplicationId = mPayrollIdentification.ApplicationId;
			mEmployeeTypeManager = employeeTypeManager;
			mLocationCodeManager = locationCodeManager;
			mLocationCodeManager.ApplicationId = mPayrollIdentification.ApplicationId;
			mAreaManager = areaManager;
			mCodeManager = codeManager;
			mWorkingHoursManager = workingHoursManager;
			mWageRateManager = wageRateManager;
			mWageAwardManager = wageAwardManager;
			mCalendarManager = calendarManager;
			mTaxScalesManager = taxScalesManager;
			mWorkTypeManager = workTypeManager;

			// Both values are read once at construction, so later configuration changes are not
			// seen by an existing converter.
			mStartDayOfWeek = configuration.GetValue<DayOfWeek>(SiteSettingConfigSwitches.StartDayOfWeek);
			mGroupId = configuration.GetValue<Guid>(SiteSettingConfigSwitches.GroupId);
		}
		
		private static void AssertNotNull(object obj, string paramName)
		{
			if (obj == null)
				throw new ArgumentNullException(paramName);
		}
		
		/// <summary>
		/// Returns a new, unsaved Employee or throws EmployeeImportException; a null record gives
		/// ArgumentNullException.
		/// </summary>
		public Employee Convert(EmployeeImportRecord record)
		{
			AssertNotNull(record, "record");

			// These four checks apply to inserts and updates alike; only the first has no employee
			// code to report, so it uses the overload without one.
			string employeeCode = record.EmployeeCode;
			if (string.IsNullOrEmpty(employeeCode))
				throw new EmployeeImportException(EmployeeImportMessages.MissingEmployeePayrollCode, "Missing Employee Payroll Code");
			if (string.IsNullOrEmpty(record.SiteCode))
				throw new EmployeeImportException(EmployeeImportMessages.MissingSitePayrollCode, employeeCode, "Missing Site Payroll Code");
			if (string.IsNullOrEmpty(record.FirstName))
				throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing First Name");
			if (string.IsNullOrEmpty(record.LastName))
				throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing Last Name");	

			Employee employee = new Employee();

			employee.PayrollCode = employeeCode;
			employee.Id = mEmployeeCodeManager.EmployeeId(employeeCode);
			// An unknown payroll code comes back as Guid.Empty, which makes this an insert; the
			// flag then decides which fields are mandatory and whether the lookup helpers throw or
			// return null when something cannot be resolved.
			bool inserting = employee.Id == Guid.Empty;
			employee.GroupId = mGroupId;
			employee.GivenName = record.FirstName;
			employee.LastName = record.LastName;
			
			if (inserting)
			{
				//These fields are required for inserting only... o/w merge with existing data
				if (record.DateOfBirth == DateTime.MinValue) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing DOB");
				if (string.IsNullOrEmpty(record.Address1)) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing Address1");
				if (string.IsNullOrEmpty(record.Suburb)) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing Suburb");
				if (string.IsNullOrEmpty(record.StateDescription)) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing State");
				if (string.IsNullOrEmpty(record.PostCode)) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing PostCode");
				if (string.IsNullOrEmpty(record.Gender)) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing Sex");
				if (record.StartDate == DateTime.MinValue) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing StartDate");
				// DateTime.MinValue is the "not supplied" marker for dates here, the same marker
				// MergeWithExistingData uses to restore existing dates on an update.
				if (record.WageRates.Count() == 0) throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, "Missing WageRates");
			}
			// Blank values are copied as they are; for updates, MergeWithExistingData later
			// replaces most blanks with the stored values, but phones, email, contact details and
			// TerminationDate are not backfilled there, so the record's values stand.
			employee.DateOfBirth = record.DateOfBirth;
			employee.Address1 = record.Address1;
			employee.Address2 = record.Address2;
			employee.Suburb = record.Suburb;
			employee.Postcode = record.PostCode;
			employee.HomePhone = record.PhoneHome;
			employee.MobilePhone = record.PhoneMobile;
			employee.Email = record.Email;
			employee.ContactName = record.ContactName;
			employee.ContactPhone = record.ContactPhone;
			// Sex stays at the Employee's initial value when Gender is blank.
			if (!string.IsNullOrEmpty(record.Gender))
				employee.Sex = ParseSex(record.Gender);
			employee.StartDate = record.StartDate;
			employee.SalaryWeeklyAmount = record.SalaryWeeklyAmount;
			// Zero preferred hours is treated as "not supplied" by MergeWithExistingData, which
			// then keeps the stored value.
			employee.PreferredHours = (double) record.PreferredHours;
			// On an update the flag is only taken from the record when LimitByAreaSpecified is
			// set; otherwise MergeWithExistingData restores the stored setting.
			if (inserting || record.LimitByAreaSpecified)
				employee.LimitByArea = record.LimitByArea;
			employee.Comments = record.Comments;
			employee.TerminationDate = record.TerminationDate;
			employee.MemberNumber = record.MemberNumber;
			employee.TaxFileNumber = record.TaxFileNumber;

			// Both flags start false; an update gets the stored settings back in
			// MergeWithExistingData, and CalculateFields then clears either one that has no email
			// or mobile number behind it.
			employee.CanReceiveEmail = false;
			employee.CanReceiveSms = false;
			
			//Get Default Area
			Area defaultArea = RetrieveDefaultArea(employeeCode, record.SiteCode, record.DefaultAreaDescription, inserting);
			if (defaultArea != null)
				employee.DefaultArea = defaultArea;

			//Get Employee Type
			EmployeeType employeeType = RetrieveEmployeeType(employeeCode, record.EmployeeTypeDescription, inserting);
			if (employeeType != null)
			{
				EmployeeTypeClassification primaryClassification = new EmployeeTypeClassification();
				primaryClassification.IsFirst = true;
				primaryClassification.EmployeeType = employeeType;
				if (record.WageRates.Count() > 0)
				{
					decimal wageRate = record.WageRates.ElementAt(0);
					primaryClassification.WageClassification = RetrieveWageClassification(employeeType.Id, wageRate);
				}
				employee.EmployeeTypeClassification.Add(primaryClassification);

				if (record.WageRates.Count() > 1)
				{
					// Count() and ElementAt(i) enumerate WageRates again on each pass.
					for (int i = 1; i < record.WageRates.Count(); i++)
					{
						EmployeeTypeClassification secondaryClassification = new EmployeeTypeClassification();
						secondaryClassification.IsFirst = false;
						secondaryClassification.EmployeeType = employeeType;
						decimal wageRate = record.WageRates.ElementAt(i);
						secondaryClassification.WageClassification = RetrieveWageClassification(employeeType.Id, wageRate);
						employee.EmployeeTypeClassification.Add(secondaryClassification);
					}
				}
			}

			//Get Working Hours
			WorkingHours workingHours = RetrieveWorkingHours(employeeCode, record.WorkingHoursDescription, inserting);
			if (workingHours != null)
				employee.WorkingHours = workingHours;

			//Get State
			ICode state = RetrieveState(employeeCode, record.StateDescription, false);
			if (state != null)
				employee.State = (ICode) state.Clone();

			//Get Salutation
			ICode salutation = RetrieveSalutation(employeeCode, record.Salutation, false, employee.Sex == EmployeeSexType.Male);
			if (salutation != null)
				employee.Salutation = (ICode) salutation.Clone();

			//Get Superfund
			ICode superfund = RetrieveSuperFund(employeeCode, record.SuperFundDescription);
			if (superfund != null)
				employee.Superfund = (ICode) superfund.Clone();

			//Get Calendar
			Calendar calendar = RetrieveCalendar(employeeCode, record.CalendarDescription, inserting);
			if (calendar != null)
				employee.CalendarId = calendar.Id;

			//If Update merge with existing data
			MergeWithExistingData(employee, record.LimitByAreaSpecified);

			// With LimitByArea on, the default area's id is added to EmployeeArea unless already
			// present, so the list never holds it twice.
			if ((employee.LimitByArea) && (!employee.EmployeeArea.Any(o => o == employee.DefaultArea.Id)))
                employee.EmployeeArea.Add(employee.DefaultArea.Id);

			// MergeWithExistingData overwrites PayrollReporting and PayrollCycle with stored
			// values unconditionally, so parsing the record's values afterwards is what lets them
			// take effect on an update.
			if (!string.IsNullOrEmpty(record.PayrollReportingDescription))
				employee.PayrollReporting = ParsePayrollReporting(record.PayrollReportingDescription);

			if (!string.IsNullOrEmpty(record.PayrollCycleDescription))
				employee.PayrollCycle = ParsePayrollCycle(record.PayrollCycleDescription);

			//If existing employee didn't have a tax scale retrieve a default one
			if (string.IsNullOrEmpty(employee.TaxScale.Description))
				employee.TaxScale = RetrieveDefaultTaxScale(employeeCode);

			// CalculateFields sets WorkType, and CheckEmployeeWorkingHours compares against it, so
			// this order is required.
			CalculateFields(employee);
			CheckEmployeeWorkingHours(employee);

			return employee;
		}

		/// <summary>
		/// Does nothing for an insert (Guid.Empty id) or when the stored employee cannot be
		/// retrieved. Otherwise a field the record left blank takes the stored value: empty
		/// strings, DateTime.MinValue dates, zero amounts, empty Guids and codes with an empty
		/// Description all count as blank.
		/// </summary>
		private void MergeWithExistingData(Employee employee, bool limitByAreaSpecified)
		{
			if (employee.Id != Guid.Empty)
			{
				Employee existing = mEmployeeManager.Retrieve(employee.Id);
				if (existing == null)
					return;

				// Keeps the stored flag when the record did not explicitly specify one.
				if (!limitByAreaSpecified)
					employee.LimitByArea = existing.LimitByArea;

				//Locations 
				IEnumerable<Area> areas = mEmployeeManager.RetrieveEmployeeAreasIgnoreLimitFlag(employee.Id);
				foreach (Area area in areas.Where(o => !employee.EmployeeArea.Contains(o.Id)))
					employee.EmployeeArea.Add(area.Id);

				//FirstName
				employee.FirstName = existing.FirstName;
				
				if (employee.DateOfBirth == DateTime.MinValue) employee.DateOfBirth = existing.DateOfBirth;
				
				if (string.IsNullOrEmpty(employee.Address1)) employee.Address1 = existing.Address1;
				
				// Address2 is restored only when Address1 is unchanged (including when it was
				// itself just restored); e.g. a record with a new Address1 and blank Address2
				// leaves Address2 empty.
				if ((string.IsNullOrEmpty(employee.Address2)) && (employee.Address1 == existing.Address1)) employee.Address2 = existing.Address2;
				
				if (string.IsNullOrEmpty(employee.Suburb)) employee.Suburb = existing.Suburb;
				
				if (string.IsNullOrEmpty(employee.Postcode)) employee.Postcode = existing.Postcode;

				if (string.IsNullOrEmpty(employee.State.Description)) employee.State = (ICode) existing.State.Clone();
				
				if (string.IsNullOrEmpty(employee.Salutation.Description)) employee.Salutation = (ICode) existing.Salutation.Clone();

				if (employee.StartDate == DateTime.MinValue) employee.StartDate = existing.StartDate;

				// A supplied zero salary is indistinguishable from "not supplied", so it cannot
				// clear a stored amount; PreferredHours below follows the same rule.
				if (employee.SalaryWeeklyAmount == 0.0m) employee.SalaryWeeklyAmount = existing.SalaryWeeklyAmount;

				if (employee.PreferredHours == 0.0) employee.PreferredHours = existing.PreferredHours;

				if (string.IsNullOrEmpty(employee.Comments)) employee.Comments = existing.Comments;

				if (string.IsNullOrEmpty(employee.MemberNumber)) employee.MemberNumber = existing.MemberNumber;

				if (string.IsNullOrEmpty(employee.TaxFileNumber)) employee.TaxFileNumber = existing.TaxFileNumber;

				// Id and SiteId of the default area are filled independently, each only where
				// empty.
				if (employee.DefaultArea.Id == Guid.Empty) employee.DefaultArea.Id = existing.DefaultArea.Id;

				if (employee.DefaultArea.SiteId == Guid.Empty) employee.DefaultArea.SiteId = existing.DefaultArea.SiteId;

				// Stored classifications are cloned in only when the record produced none, i.e.
				// when no employee type was supplied.
				if (!employee.EmployeeTypeClassification.Any())
				{
					foreach (EmployeeTypeClassification classification in existing.EmployeeTypeClassification)
						employee.EmployeeTypeClassification.Add((EmployeeTypeClassification)classification.Clone());
				}

				if (string.IsNullOrEmpty(employee.WorkingHours.Description)) employee.WorkingHours = (WorkingHours) existing.WorkingHours.Clone();

				if (string.IsNullOrEmpty(employee.Superfund.Description)) employee.Superfund = (ICode) existing.Superfund.Clone();

				if (employee.CalendarId == Guid.Empty) employee.CalendarId = existing.CalendarId;

				//Fields which are not specified in EmployeeImportRecord just get taken from existing
				employee.PayrollReporting = existing.PayrollReporting;
				employee.PayrollCycle = existing.PayrollCycle;
				employee.BankStateBranch = existing.BankStateBranch;
				employee.PayMethod = existing.PayMethod;
				employee.AccountName = existing.AccountName;
				employee.AccountNo = existing.AccountNo;
				employee.Cards.AddRange(existing.Cards);
				employee.GracePeriod = (GracePeriod) existing.GracePeriod.Clone();
				employee.IntegratedPointOfSale = existing.IntegratedPointOfSale;
				employee.IsAlwaysAvailable = existing.IsAlwaysAvailable;
				employee.OverrideEntitlementCode = existing.OverrideEntitlementCode;
				employee.OverrideFingerprint = existing.OverrideFingerprint;
				employee.PointOfSaleUser = (PointOfSaleUser) existing.PointOfSaleUser.Clone();
				employee.SecurityUser = (SecurityUser) existing.SecurityUser.Clone();
                employee.EmployeeStandardWeek.AddRange(existing.EmployeeStandardWeek);
				// The stored tax scale always replaces the current one; Convert falls back to the
				// default tax scale only if this one has an empty Description.
				employee.TaxScale = (TaxScale) existing.TaxScale.Clone();

				#region EmailSmsUnchecked
				//Leave existing settings for communication
				employee.CanReceiveEmail = existing.CanReceiveEmail;
				employee.CanReceiveSms = existing.CanReceiveSms;
				#endregion
			}
		}

		/// <summary>
		/// Derives values from the merged employee; WorkType and WageAward lookups throw if they
		/// cannot be resolved, so every converted employee needs a complete default classification.
		/// </summary>
		private void CalculateFields(Employee employee)
		{
			//Get employeeStatus
			if (employee.TerminationDate == DateTime.MinValue)	//Not terminated
			{
				// With no termination, a StartDate after the current local time gives Pending,
				// otherwise Current; e.g. a start date of tomorrow is Pending, yesterday is
				// Current. Any termination date gives Terminated.
				if (employee.StartDate > DateTime.Now)
					employee.EmployeeStatusCode = EmploymentStatus.Pending;
				else
					employee.EmployeeStatusCode = EmploymentStatus.Current;
			}
			else	//Terminated
				employee.EmployeeStatusCode = EmploymentStatus.Terminated;

			//Get PayrollExtras
			employee.PayrollExtras = false;
			// PayrollExtras is true when any one of tax file number, member number or a non-empty
			// super fund id is present.
			if ((!string.IsNullOrEmpty(employee.TaxFileNumber))
				|| (!string.IsNullOrEmpty(employee.MemberNumber))
				|| (employee.Superfund.Id != Guid.Empty))
				employee.PayrollExtras = true;

			if (string.IsNullOrEmpty(employee.FirstName))
				employee.FirstName = employee.GivenName;

			// A flag survives only if the matching contact detail exists, e.g. CanReceiveSms true
			// with an empty MobilePhone becomes false.
			employee.CanReceiveEmail = employee.CanReceiveEmail && !string.IsNullOrEmpty(employee.Email);
			employee.CanReceiveSms = employee.CanReceiveSms && !string.IsNullOrEmpty(employee.MobilePhone);

			//WorkType -- Calculated from DefaultClassification.EmployeeType.WorkType
			employee.WorkType = RetrieveWorkType(employee);

			//WageAward -- Calculated from DefaultClassification.EmployeeType.WageRate.WageAward
			employee.WageAward = RetrieveWageAward(employee);

			// The status check above has already used the raw date; only the stored date is moved
			// to the week ending for the configured start day.
			if (employee.TerminationDate != DateTime.MinValue)
				employee.TerminationDate = DateUtilities.Weekending(employee.TerminationDate, mStartDayOfWeek);
		}

		/// <summary>
		/// Walks DefaultClassification, EmployeeType, WageRate, WageAward; any null link falls
		/// through to the final throw. The not-found exception raised inside the try is caught by
		/// the same block, logged and rewrapped with its message and as inner exception, so callers
		/// always see WageAwardNotFound.
		/// </summary>
		private WageAward RetrieveWageAward(Employee employee)
		{
			if (employee.DefaultClassification != null)
			{
				if (employee.DefaultClassification.EmployeeType != null)
				{
					if (employee.DefaultClassification.EmployeeType.WageRate != null)
					{
						if (employee.DefaultClassification.EmployeeType.WageRate.WageAward != null)
						{
							try
							{
								WageAward wageAward = mWageAwardManager.Retrieve(employee.DefaultClassification.EmployeeType.WageRate.WageAward.Id);
								if (wageAward == null)
									throw new EmployeeImportException(EmployeeImportMessages.WageAwardNotFound, employee.PayrollCode, "Could not determine Wage Award");
								
								return (WageAward) wageAward.Clone();
							}
							catch (Exception e)
							{
								log.Error("Error in RetrieveWageAward:", e);
								throw new EmployeeImportException(EmployeeImportMessages.WageAwardNotFound, employee.PayrollCode, e.Message, e);
							}
						}
					}
				}
			}

			throw new EmployeeImportException(EmployeeImportMessages.WageAwardNotFound, employee.PayrollCode, "Could not determine Wage Award -- missing default classification required details");
		}

		/// <summary>
		/// Same pattern as RetrieveWageAward: any null link in DefaultClassification, EmployeeType,
		/// WorkType reaches the final throw, and failures inside the try are logged and rewrapped
		/// as WorkTypeNotFound.
		/// </summary>
		private WorkType RetrieveWorkType(Employee employee)
		{
			if (employee.DefaultClassification != null)
			{
				if (employee.DefaultClassification.EmployeeType != null)
				{
					if (employee.DefaultClassification.EmployeeType.WorkType != null)
					{
                        try
                        {
                            WorkType workType = mWorkTypeManager.Retrieve(employee.DefaultClassification.EmployeeType.WorkType.Id);
                            if (workType == null)
                                throw new EmployeeImportException(EmployeeImportMessages.WorkTypeNotFound, employee.PayrollCode, "Could not determine Work Type");
                            
                            return (WorkType)workType.Clone();
                        }
                        catch (Exception e)
                        {
                            log.Error("Error in RetrieveWorkType:", e);
                            throw new EmployeeImportException(EmployeeImportMessages.WorkTypeNotFound, employee.PayrollCode, e.Message, e);
                        }
					}
				}
			}
			
			throw new EmployeeImportException(EmployeeImportMessages.WorkTypeNotFound, employee.PayrollCode, "Could not determine Work Type -- missing default classification required details");
		}

		/// <summary>
		/// Only checked when both are set, and it reads WorkingHours.WorkType.Id, so working hours
		/// are expected to carry a work type; a mismatch fails the record.
		/// </summary>
		private void CheckEmployeeWorkingHours(Employee employee)
		{
			if ((employee.WorkingHours != null) && (employee.WorkType != null))
			{
				if (employee.WorkingHours.WorkType.Id != employee.WorkType.Id)
					throw new EmployeeImportException(EmployeeImportMessages.WorkingHoursNotFound, employee.PayrollCode, "Supplied Working Hours Description is not valid for the Work Type of the employee");
			}
		}

		/// <summary>
		/// Two lookups: the employee type id and wage amount give a wage rate detail id, which then
		/// gives the classification; the result is cloned before use. There is no try block, so
		/// manager failures propagate unwrapped.
		/// </summary>
		private WageClassification RetrieveWageClassification(Guid employeeTypeId, decimal amount)
		{
			Guid wageRateDetailId = mWageRateManager.RetrieveWageRateDetailId(employeeTypeId, amount);
			WageClassification cls = mWageRateManager.RetrieveWageClassification(wageRateDetailId);
			return (WageClassification) cls.Clone();
		}

		private ICode RetrieveSuperFund(string employeeCode, string superfundDescription)
		{
			string superfund = superfundDescription.Trim();
			try
			{
				IEnumerable<ICode> superFunds = mCodeManager.RetrieveList("Super Funds");
				// Matching is case-insensitive on the trimmed description and returns the first
				// match or null; only failures from the code manager are wrapped as
				// MissingRequiredField.
				return superFunds.FirstOrDefault(o => o.Description.Equals(superfund, StringComparison.InvariantCultureIgnoreCase));
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveSuperFund:", e);
				throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, e.Message, e);
			}
		}

		private ICode RetrieveState(string employeeCode, string stateDescription, bool useDefault)
		{
			// Trimmed and upper-cased before the blank check, so a whitespace-only value counts as
			// blank and yields null unless useDefault is set.
			string state = stateDescription.Trim().ToUpperInvariant();
			if (string.IsNullOrEmpty(state))
			{
				if (useDefault)
				{
					state = "SA";
				}
				else
				{
					return null;
				}
			}

			try
			{
				IEnumerable<ICode> states = mCodeManager.RetrieveList("State");
				return states.FirstOrDefault(o => o.Description.Equals(state, StringComparison.InvariantCultureIgnoreCase));
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveState:", e);
				throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, e.Message, e);
			}
		}

		private ICode RetrieveSalutation(string employeeCode, string salutationDescription, bool useDefault, bool isMale)
		{
			// Whitespace-only values count as blank; with useDefault set, a blank salutation is
			// chosen from isMale before the case-insensitive lookup.
			string salutation = salutationDescription.Trim();
			if (string.IsNullOrEmpty(salutation))
			{
				if (useDefault)
				{
					if (isMale)
						salutation = "Mr";
					else
						salutation = "Ms";
				}
				else
					return null;
			}

			try
			{
				IEnumerable<ICode> salutations = mCodeManager.RetrieveList("Salutation");
				return salutations.FirstOrDefault(o => o.Description.Equals(salutation, StringComparison.InvariantCultureIgnoreCase));
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveSalutation:", e);
				throw new EmployeeImportException(EmployeeImportMessages.MissingRequiredField, employeeCode, e.Message, e);
			}
		}

		/// <summary>
		/// An insert needs a description that matches a calendar, otherwise it throws; an update
		/// returns null for a blank or unknown description so the stored CalendarId is kept.
		/// Exceptions thrown inside the try are logged and rewrapped as RetrieveCalendar.
		/// </summary>
		private Calendar RetrieveCalendar(string employeeCode, string calendarDescription, bool inserting)
		{
			if (string.IsNullOrEmpty(calendarDescription))
			{
				if (inserting)
					throw new EmployeeImportException(EmployeeImportMessages.RetrieveCalendar, employeeCode, "Missing calendar description for new employee");
				else
					return null;
			}

			try
			{
				Calendar calendar = mCalendarManager.RetrieveCalendar(calendarDescription);
				if (calendar == null)
				{
					if (inserting)
						throw new EmployeeImportException(EmployeeImportMessages.RetrieveCalendar, employeeCode, "Supplied Calendar does not exist in Workforce");
				}
				return calendar;
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveCalendar:", e);
				throw new EmployeeImportException(EmployeeImportMessages.RetrieveCalendar, employeeCode, e.Message, e);
			}
		}

		/// <summary>
		/// Unlike the employee type lookup, the description must match exactly (case and
		/// whitespace); an unknown description throws for updates as well as inserts, and only a
		/// blank one is tolerated on update.
		/// </summary>
		private WorkingHours RetrieveWorkingHours(string employeeCode, string workingHoursDescription, bool inserting)
		{
			if (string.IsNullOrEmpty(workingHoursDescription))
			{
				if (inserting)
					throw new EmployeeImportException(EmployeeImportMessages.WorkingHoursNotFound, employeeCode, "Missing Working Hours for new employee");
				else
					return null;
			}

			try
			{
				var whs = mWorkingHoursManager.RetrieveList();
				WorkingHours wh = whs.FirstOrDefault(o => o.Description == workingHoursDescription);
				if (wh == null)
					throw new EmployeeImportException(EmployeeImportMessages.WorkingHoursNotFound, employeeCode, "Supplied Working Hours does not exist in Workforce");

				return wh;
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveWorkingHours:", e);
				throw new EmployeeImportException(EmployeeImportMessages.WorkingHoursNotFound, employeeCode, e.Message, e);
			}
		}

		/// <summary>
		/// Matching is case-insensitive; an inactive type is still accepted but logged as a
		/// warning, and a clone is returned.
		/// </summary>
		private EmployeeType RetrieveEmployeeType(string employeeCode, string employeeTypeDescription, bool inserting)
		{
			if (string.IsNullOrEmpty(employeeTypeDescription))
			{
				if (inserting)
					throw new EmployeeImportException(EmployeeImportMessages.EmployeeTypeNotFound, employeeCode, "Missing Employee Type for new employee");
				else
					return null;
			}

			try
			{
				var ets = mEmployeeTypeManager.RetrieveList();
				EmployeeType et = ets.FirstOrDefault(o => o.Description.Equals(employeeTypeDescription, StringComparison.InvariantCultureIgnoreCase));
				if (et == null)
					throw new EmployeeImportException(EmployeeImportMessages.EmployeeTypeNotFound, employeeCode, "Supplied Employee Type does not exist in Workforce");

				if (!et.IsActive)
					log.WarnFormat("{0} is not an active Employee Type in Workforce", et.Description);

				return (EmployeeType) et.Clone();
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveEmployeeType:", e);
				throw new EmployeeImportException(EmployeeImportMessages.EmployeeTypeNotFound, employeeCode, e.Message, e);
			}			
		}

		/// <summary>
		/// The default tax scale is the first in the list with a null or empty TaxCode; it is
		/// returned as it comes from the list, not cloned, and a missing default fails the record.
		/// </summary>
		private TaxScale RetrieveDefaultTaxScale(string employeeCode)
		{
			try
			{
				var tss = mTaxScalesManager.RetrieveList();
				TaxScale ts = tss.FirstOrDefault(o => string.IsNullOrEmpty(o.TaxCode));
				if (ts == null)
					throw new EmployeeImportException(EmployeeImportMessages.TaxScaleNotFound, employeeCode, "Missing Default Import Tax Scale in Workforce");

				return ts;
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveDefaultTaxScale:", e);
				throw new EmployeeImportException(EmployeeImportMessages.TaxScaleNotFound, employeeCode, e.Message, e);
			}
		}

		/// <summary>
		/// Resolves in stages: site code to area id through the location code manager, then the
		/// area by id and description, which must be a cost centre. On an insert each failed stage
		/// throws; on an update each returns null, a non-cost-centre area also logging a debug
		/// message, and the stored default area is kept.
		/// </summary>
		private Area RetrieveDefaultArea(string employeeCode, string siteCode, string areaDescription, bool inserting)
		{
			try
			{
				Guid areaId = mLocationCodeManager.AreaId(siteCode);
				if (areaId == Guid.Empty)
				{
					if (inserting)
						throw new EmployeeImportException(EmployeeImportMessages.EmployeeDefaultAreaNotFound, employeeCode, "Supplied Site Payroll Code doesn't match an Area in Workforce");
				}
				else
				{
					Area a = mAreaManager.Retrieve(areaId, areaDescription);
					if (a == null)
					{
						if (inserting)
							throw new EmployeeImportException(EmployeeImportMessages.EmployeeDefaultAreaNotFound, employeeCode, "Supplied Default Area Description does not exist in Workforce");
					}
					else
					{
						if (a.AreaType == AreaType.CostCenter)
							return (Area) a.Clone();
						else
						{
							if (inserting)
								throw new EmployeeImportException(EmployeeImportMessages.EmployeeDefaultAreaNotFound, employeeCode, "Supplied Default Area Description does not match a Cost Centre in Workforce");
							else
                                log.DebugFormat("Attempting to set Default Area of employee {0} to {1} - not a cost centre so won't update this time", employeeCode, a.Description);
						}
					}
				}
			}
			catch (Exception e)
			{
				log.Error("Error occurred in RetrieveDefaultArea:", e);
				throw new EmployeeImportException(EmployeeImportMessages.EmployeeDefaultAreaNotFound, employeeCode, e.Message, e);
			}

			return null;
		}
		
		/// <summary>
		/// Only the first character of the trimmed, upper-cased input counts: " special " gives 'S'
		/// and SpecialWorkingConditions, "contract" gives Contractor, and blank or any other letter
		/// gives Normal.
		/// </summary>
		private static PayrollReporting ParsePayrollReporting(string input)
		{
			string norm = input.Trim().ToUpperInvariant();
			char c = 'N';
			if (norm.Length > 0)
				c = norm[0];

			if (c.Equals('C'))
				return PayrollReporting.Contractor;
			else if (c.Equals('S'))
				return PayrollReporting.SpecialWorkingConditions;
			else
				return PayrollReporting.Normal;
		}

		/// <summary>
		/// First character decides: "fortnightly" gives 'F' and Fortnightly, "W" Weekly, "monthly"
		/// Monthly; blank or anything else gives Default.
		/// </summary>
		private static PayrollCycle ParsePayrollCycle(string input)
		{
			string norm = input.Trim().ToUpperInvariant();
			char c = 'D';
			if (norm.Length > 0)
				c = norm[0];

			if (c.Equals('W'))
				return PayrollCycle.Weekly;
			else if (c.Equals('F'))
				return PayrollCycle.Fortnightly;
			else if (c.Equals('M'))
				return PayrollCycle.Monthly;
			else
				return PayrollCycle.Default;
		}
		
		/// <summary>
		/// First character decides: "female" or "F" gives Female; blank or any other input, such as
		/// "X", gives Male.
		/// </summary>
		private static int ParseSex(string input)
		{
			string norm = input.Trim().ToUpperInvariant();
			char c = 'M';
			if (norm.Length > 0)
				c = norm[0];

			if (c.Equals('F'))
				return EmployeeSexType.Female;
			else
				return EmployeeSexType.Male;
		}
	}
}
