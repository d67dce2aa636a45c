using System;

namespace Workforce.LorlaTor.Core.Penalties
{
    /// <summary>
    /// An object representing a recurring penalty
    /// </summary>
    public class RecurringPenalty
    {
        private Guid id = Guid.Empty;
        private Employee employee;
        private Penalty penalty;
        private double amount;
        private bool paidIfExceedsGross;
        private bool paidIfNotRostered;

        /// <summary>
        /// Gets or sets the id of the recurring penalty
        /// </summary>
        public Guid Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets or sets the employee for the recurring penalty
        /// </summary>
        public Employee Employee
        {
            get
            {
                return employee;
            }
            set
            {
                employee = value;
            }
        }

        /// <summary>
        /// Gets or sets the penalty for the recurring penalty
        /// </summary>
        public Penalty Penalty
        {
            get
            {
                return penalty;
            }

            set
            {
                penalty = value;
            }
        }

        /// <summary>
        /// Gets or sets the amount of the recurring penalty
        /// </summary>
        public double Amount
        {
            get
            {
                return amount;
            }

            set
            {
                amount = value;
            }
        }

        /// <summary>
        /// Gets or sets if the recurring penalty is paid out if the net wages exceed the gross wages
        /// </summary>
        public bool PaidIfExceedsGross
        {
            get
            {
                return paidIfExceedsGross;
            }

            set
            {
                paidIfExceedsGross = value;
            }
        }

        /// <summary>
        /// Gets or sets if the recurring penalty is paid out if the employee is not rostered
        /// </summary>
        public bool PaidIfNotRostered
        {
            get
            {
                return paidIfNotRostered;
            }

            set
            {
                paidIfNotRostered = value;
            }
        }
    }
}
