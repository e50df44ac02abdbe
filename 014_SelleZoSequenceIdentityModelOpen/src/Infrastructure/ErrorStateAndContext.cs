/*
 * Pairs a value of type T with an ErrorInfo so that steps chained through Process can carry either
 * the value or an error forward.
 */
namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	class ErrorStateAndContext<T>
	{
		public ErrorInfo State;
		public T context;

		public static ErrorStateAndContext<T> MakeUnerredState( T context )
		{
			ErrorInfo info = new ErrorInfo()
			{
				State = eErrorState.None,
				ErrorMessage = ""
			};

			return new ErrorStateAndContext<T>
			{
				context = context,
				State = info
			};
		}

		public static ErrorStateAndContext<T> MakeSuccessState( T context )
		{
			ErrorInfo info = new ErrorInfo()
			{
				State = eErrorState.Success,
				ErrorMessage = ""
			};

			return new ErrorStateAndContext<T>
			{
				context = context,
				State = info
			};
		}

		public static ErrorStateAndContext<T> MakeErredState( T context, ErrorInfo errorInfo )
		{
			// The caller's ErrorInfo is marked Error in place and reused, so a null errorInfo
			// throws here.
			errorInfo.State = eErrorState.Error;

			return new ErrorStateAndContext<T>
			{
				context = context,
				State = errorInfo
			};
		}
	}
}
