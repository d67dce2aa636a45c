using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Workforce.LorlaTor.Core
{
    /// <summary>
    /// The audit of one interface run: its counts and log lines.
    /// </summary>
    public class InterfaceAudit
    {
        private readonly List<string> m_logs = new List<string>();

        public InterfaceAudit()
        {
            InterfaceType = new InterfaceType();
        }

        public Guid Id { get; set; }

        public InterfaceType InterfaceType { get; set; }

        public DateTime RunDateTime { get; set; }

        public int RecordsProcessed { get; set; }

        public int RecordsSuccess { get; set; }

        public int RecordsFail { get; set; }

        public ReadOnlyCollection<string> Logs
        {
            get { return m_logs.AsReadOnly(); }
        }

        public void AddLog(string log)
        {
            m_logs.Add(log);
        }

        public void AddLog(IEnumerable<string> logs)
        {
            m_logs.AddRange(logs);
        }
    }
}
