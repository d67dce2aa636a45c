/*
 * Names the security flags that the penalty, public holiday and recurring allowance screens check,
 * as the SecurityFlag numbers that SecurityManager.HasAccessTo takes.
 */
namespace Workforce.LorlaTor.Core
{
    public static class ApplicationAction
    {
        public const int PenaltyCreate = SecurityFlag.PenaltyAllowanceSetupAdd;
        public const int PenaltyEdit = SecurityFlag.PenaltyAllowanceSetupEdit;
        public const int PenaltyRemove = SecurityFlag.PenaltyAllowanceSetupDelete;

        public const int PublicHolidayCreate = SecurityFlag.PublicCalendarAdd;
        public const int PublicHolidayEdit = SecurityFlag.PublicCalendarEdit;
        public const int PublicHolidayRemove = SecurityFlag.PublicCalendarDelete;

        public const int RecurSettingCreate = SecurityFlag.RecurringAllowancesAndDeductionsAdd;
        public const int RecurSettingEdit = SecurityFlag.RecurringAllowancesAndDeductionsEdit;
        public const int RecurSettingRemove = SecurityFlag.RecurringAllowancesAndDeductionsDelete;
    }
}
