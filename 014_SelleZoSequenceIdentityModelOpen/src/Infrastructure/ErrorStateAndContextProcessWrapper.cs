/*
 * Chains steps over ErrorStateAndContext: the next function runs only when the current state is
 * Success or None.
 */
using System;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure
{
	static class ErrorStateAndContextProcessWrapper
	{
		public static ErrorStateAndContext<T> Process<T>(
			this ErrorStateAndContext<T> inputErrorStateAndContext,
			Func<T, ErrorStateAndContext<T>> function
		)
		{
			// For a.Process(f).Process(g), if f returns an erred state then g is never invoked and
			// that same object comes back unchanged.
			if( inputErrorStateAndContext.State.State == eErrorState.Success || inputErrorStateAndContext.State.State == eErrorState.None )
			{
				var input = inputErrorStateAndContext.context;
				return function.Invoke( input );
			}
			else
			{
				//just pass along the error state
				return inputErrorStateAndContext;
			}
		}
	}
}
