/*
 * Creates TransactionScopes that join any ambient transaction or start one, at either a shared,
 * changeable isolation level or snapshot isolation; the parameterless overloads forward the
 * transaction manager's default timeout.
 */
using System;
using System.Transactions;

namespace RENDALOR.Database.Core
{
	public static class TransactionScopeBuilder
	{
		/// <summary>
		/// Public mutable static read on every CreateDefault call, so changing it affects all later
		/// scopes process-wide.
		/// </summary>
		public static IsolationLevel DefaultLevel = IsolationLevel.ReadCommitted;

		public static TransactionScope CreateDefault()
		{
			return CreateDefault(TransactionManager.DefaultTimeout);
		}

		public static TransactionScope CreateDefault(TimeSpan timeout)
		{
			TransactionOptions transactionOptions = new TransactionOptions()
			{
				IsolationLevel = DefaultLevel,
				Timeout = timeout
			};

			// Required joins an ambient transaction if present, whose isolation level must match
			// these options or the constructor throws.
			return new TransactionScope(TransactionScopeOption.Required, transactionOptions);
		}

		public static TransactionScope CreateSnapshot()
		{
			return CreateSnapshot(TransactionManager.DefaultTimeout);
		}

		public static TransactionScope CreateSnapshot(TimeSpan timeout)
		{
			TransactionOptions transactionOptions = new TransactionOptions()
			{
				IsolationLevel = IsolationLevel.Snapshot,
				Timeout = timeout
			};

			return new TransactionScope(TransactionScopeOption.Required, transactionOptions);
		}
	}
}
