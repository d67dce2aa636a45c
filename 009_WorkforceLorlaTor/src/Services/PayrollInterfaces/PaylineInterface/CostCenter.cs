using System.Collections.Generic;

namespace Workforce.LorlaTor.Services.PayrollInterfaces.PaylineInterface
{
    /// <summary>
    /// The pay elements and sundries of an employee in one cost account of a Payline timesheet.
    /// </summary>
    public class CostCenter
    {
        private readonly List<PayElement> m_payElements = new List<PayElement>();
        private readonly List<Sundry> m_sundries = new List<Sundry>();

        public CostCenter(string costAccountCode)
        {
            CostAccountCode = costAccountCode;
        }

        public string CostAccountCode { get; private set; }

        public IEnumerable<PayElement> PayElements
        {
            get { return m_payElements; }
        }

        public IEnumerable<Sundry> Sundries
        {
            get { return m_sundries; }
        }

        public void AddPayElement(PayElement payElement)
        {
            m_payElements.Add(payElement);
        }

        public void AddSundry(Sundry sundry)
        {
            m_sundries.Add(sundry);
        }
    }
}
