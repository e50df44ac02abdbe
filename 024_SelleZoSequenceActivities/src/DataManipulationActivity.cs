namespace SelleZo.Sequence.Activities
{
	using SelleZo.Sequence;
	using System;
	using System.ComponentModel;
    using System.Transactions;
	using SelleZo.Sequence.ComponentModel;
	using SelleZo.Sequence.Data;

	/// <summary>
	/// Base activity for modifying data activities.
	/// </summary>
	[Serializable]
	public abstract class DataManipulationActivity : OperationalActivity, ICompensatableActivity
	{

		protected DataManipulationActivity()
		{
		}


		[Browsable(false)]
		public bool HasCompensatingActivity
		{
			get
			{
				if (this.CompensatingActivity == null)
				{
					return false;
				}
				return true;
			}
		}


		[Browsable(false)]
		public ActivityReference CompensatingActivity
		{
			get { return Get<ActivityReference>("CompensatingActivity"); }
			set { Set("CompensatingActivity", value); }
		}


		[BasicUIBrowsable(true)]
		public bool ThrowOnErrorInvoking
		{
			get { return Get("ThrowOnErrorInvoking", false); }
			set { Set("ThrowOnErrorInvoking", value); }
		}


		/// <summary>
		/// Get or sets whether the current activity will enlist the current execution thread in a transaction or not.
		/// </summary>
		[RsDisplayName("CmDataActivityEnableTransactionName"), RsCategory("CmActivityDataCategory")]
		public bool EnableTransaction
		{
			// Defaults to true, so a transaction is required unless turned off.
			get { return Get<bool>("EnableTransaction", true); }
			set { Set("EnableTransaction", value); }
		}


		/// <summary>
		/// Get or sets a value that specifies the time in seconds before the current transaction times out.
		/// </summary>
		[RsDisplayName("CmDataActivityTransactionTimeout"), RsCategory("CmActivityDataCategory")]
		public int TransactionTimeout
		{
			get { return Get<int>("TransactionTimeout", 180); }
			set { Set("TransactionTimeout", value); }
		}


		/// <summary>
		/// Get or sets the maximum number of rows to consider when performing the current database operation.
		/// </summary>
		[RsDisplayName("CmDataActivityMaximumRows"), RsCategory("CmActivityDataCategory")]
		public int MaximumRowsToProcess
		{
			// Zero or a negative value lets no row through.
			get { return Get<int>("MaximumRowsToProcess", 20); }
			set { Set("MaximumRowsToProcess", value); }
		}


		/// <summary>
		/// Get or sets a value that indicates whether the current database operations
		/// should fail if the maximum number of rows are reached or stop silently.
		/// </summary>
		[RsDisplayName("CmDataActivityFailOnMaxRows"), RsCategory("CmActivityDataCategory")]
		public bool FailOnMaximumRows
		{
			get { return Get<bool>("FailOnMaximumRows", false); }
			set { Set("FailOnMaximumRows", value); }
		}


		protected override DbDataSourceDefinition CreateDataSource()
		{
			return null;
		}


		/// <summary>
		/// Reuses an ambient transaction when there is one, ignoring EnableTransaction; otherwise
		/// Required joins or starts one and Suppress runs without one. The timeout in seconds
		/// applies in both cases, e.g. 180 gives a three-minute scope.
		/// </summary>
		protected TransactionScope CreateTransactionScope()
		{
			TimeSpan timeout = TimeSpan.FromSeconds(this.TransactionTimeout);
			Transaction currentTransaction = Transaction.Current;
			if (currentTransaction == null)
			{
				return new TransactionScope(this.EnableTransaction ? TransactionScopeOption.Required : TransactionScopeOption.Suppress, timeout);
			}
			return new TransactionScope(currentTransaction, timeout);
		}


		/// <summary>
		/// Checked before each row with the count already processed: with the default 20, counts 0
		/// to 19 pass and the 21st row is refused.
		/// </summary>
		protected bool CanProcessNextRow(int rowsCount)
		{
			if (rowsCount < this.MaximumRowsToProcess)
				return true;

			// At the cap this either throws or stops quietly, so rows past the limit are never
			// changed.
			if (this.FailOnMaximumRows)
			{
				throw new InvalidOperationException("Maximum number of rows reached.");
			}

			return false;
		}


	} // class DataManipulationActivity

} // namespace SelleZo.Sequence.Activities
