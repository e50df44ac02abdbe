/*
 * Declares an internal data provider that stores and reads designer options per user id and page
 * name, with a synchronous and an asynchronous update and a lookup of the designer type for a
 * page.
 */
using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Providers;

namespace SelleZo.Sequence.Design.Services.Providers
{
	internal interface IDesignerOptionDataProvider : IDataProvider
	{
        void UpdateDesignerOption(int userId, DesignerOptionServiceBase option);
        IAsyncResult UpdateDesignerOptionAsync(int userId, DesignerOptionServiceBase option);
		DesignerOptionServiceBase GetDesignerOption(int userId, string pageName);
		string GetDesignerType(string pageName);
	}
}
