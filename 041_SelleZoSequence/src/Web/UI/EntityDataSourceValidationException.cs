using System;
using System.Collections.Generic;
using System.Web.DynamicData;

namespace SelleZo.Sequence.Web.UI
{
	/// <summary>
	/// Raised when the values given to an entity data source cannot be set on the data object; holds
	/// the error of each property by property name.
	/// </summary>
	[Serializable]
	public sealed class EntityDataSourceValidationException : Exception, IDynamicValidatorException
	{
		private readonly Dictionary<string, Exception> innerExceptions;

		public EntityDataSourceValidationException(string message, Dictionary<string, Exception> innerExceptions)
			: base(message)
		{
			this.innerExceptions = innerExceptions ?? new Dictionary<string, Exception>();
		}

		public IDictionary<string, Exception> InnerExceptions
		{
			get { return this.innerExceptions; }
		}
	}
}
