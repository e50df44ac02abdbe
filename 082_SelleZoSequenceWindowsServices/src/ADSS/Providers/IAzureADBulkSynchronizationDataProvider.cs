/*
 * Data access that fills one data row from an Azure AD directory object, using the given
 * properties and tenant identifier.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.WindowsServices.ADSS.Providers
{
	public interface IAzureADBulkSynchronizationDataProvider : IDataProvider
	{
		void FillDataRow(DataRow row, IEnumerable<ADProperty> properties, Guid tenantId, IDirectoryObject directoryObject);
	}
}
