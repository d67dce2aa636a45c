/*
 * Holds one revenue entry: its date, estimated and actual amounts, how each amount was entered,
 * its stream, an update number, comments and an adjustment flag.
 */
using System;

using Workforce.LorlaTor.Core;

namespace Workforce.LorlaTor.Core
{
	public class Revenue
	{
		#region Private Data Members

		/// <summary>
		/// Stays at DateTime.MinValue until a date is assigned.
		/// </summary>
		private DateTime revenueDate = DateTime.MinValue;
		private int updateNumber;
		private decimal estimatedRevenueAmount;
		private decimal actualRevenueAmount;
		/// <summary>
		/// Both input methods default to PosImport unless set.
		/// </summary>
		private RevenueEstimatedInputMethod estimatedinputTypeCode = RevenueEstimatedInputMethod.PosImport;
		private RevenueActualInputMethod actualInputTypeCode = RevenueActualInputMethod.PosImport;
		private string systemComments = string.Empty;
		/// <summary>
		/// Exposed as AdjustmentIndicator and defaults to true.
		/// </summary>
		private bool lorlatorAdjustIndicator = true;
		private RevenueStream m_revenueStream;

		#endregion

		#region Properties

		public int UpdateNumber
		{
			get { return updateNumber; }
			set { updateNumber = value; }
		}

		/// <summary>
		/// Lazily creates an empty RevenueStream, so this never returns null. Assigning null only
		/// causes a fresh stream to be created on the next read.
		/// </summary>
		public RevenueStream RevenueStream
		{
			get
			{
				if (m_revenueStream == null)
					m_revenueStream = new RevenueStream();

				return m_revenueStream;
			}
			set
			{
				m_revenueStream = value;
			}
		}

		public DateTime RevenueDate
		{
			get { return revenueDate; }
			set { revenueDate = value; }
		}

		public decimal EstimatedRevenueAmount
		{
			get { return estimatedRevenueAmount; }
			set { estimatedRevenueAmount = value; }
		}

		public decimal ActualRevenueAmount
		{
			get { return actualRevenueAmount; }
			set { actualRevenueAmount = value; }
		}

		public RevenueEstimatedInputMethod EstimatedInputTypeCode
		{
			get { return estimatedinputTypeCode; }
			set { estimatedinputTypeCode = value; }
		}

		public RevenueActualInputMethod ActualInputTypeCode
		{
			get { return actualInputTypeCode; }
			set { actualInputTypeCode = value; }
		}

		public string SystemComments
		{
			get { return systemComments; }
			set { systemComments = value; }
		}

		public bool AdjustmentIndicator
		{
			get { return lorlatorAdjustIndicator; }
			set { lorlatorAdjustIndicator = value; }
		}

		#endregion
	}
}
