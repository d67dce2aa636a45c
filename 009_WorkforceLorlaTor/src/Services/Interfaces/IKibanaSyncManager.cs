using System.Collections.Generic;
using Workforce.LorlaTor.Services.Exports.Kibana;

namespace Workforce.LorlaTor.Services.Interfaces
{
    public interface IKibanaSyncManager
    {
        IEnumerable<KibanaHourlyWageRecord> RetrieveList(long timeStamp);

        long GetKibanaSyncTimestamp();
        long GetLastKibanaSyncTimestamp();
        bool SetLastKibanaSyncTimestamp(long timeStamp);
    }
}
