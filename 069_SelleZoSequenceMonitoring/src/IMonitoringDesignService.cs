using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Monitoring
{
	/// <summary>
	/// Designer web service to retrieve monitoring services.
	/// For internal use only. It can be changed without any notification.
	/// </summary>
	public interface IMonitoringDesignService
	{
		/// <summary>
		/// Returns a new filter for the caller to fill in; it is saved through
		/// UpdateDashboardFilter.
		/// </summary>
		DashboardFilter CreateDashboardFilter();

		void UpdateDashboardFilter( DashboardFilter filter );

		void DeleteDashboardFilter( Guid filterId );

		void AddPalette( Palette palette );

		void UpdatePalette( Palette palette );

		void DeletePalette( Palette palette );
	}
}
