/*
 * Manages time-and-attendance adjustments and their reason descriptions. Create returns the Guid
 * for a new description, and reasons can be updated, deleted by description or by id, or listed as
 * ICode values.
 */
using System;
using System.Collections.ObjectModel;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface ITimeAttendanceAdjustmentManager
    {
        Guid Create(string description);
        void Delete(string description);
        void Delete(Guid id);
        TimeAttendanceAdjustment RetrieveAdjustment(Guid id);
        Collection<TimeAttendanceAdjustment> RetrieveAdjustments();
        string RetrieveReason(Guid id);
        Collection<ICode> RetrieveReasons();
        void Update(Guid id, string description);
        void WriteAdjustment(TimeAttendanceAdjustment adjustment);
    }
}
