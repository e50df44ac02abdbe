/*
 * Defines the combo box dashboard filter, registered under the "ComboBox" metadata name that
 * ComboDashboardFilterPropertiesAdapter also carries. Its data source and multi-select flag are
 * held in the element's stored values.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.DataStreams.ComponentModel;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams
{
	[Serializable]
	[ComponentController(typeof(ComboBoxDashboardFilterBinding), typeof(IDashboardFilterBinding))]
	[DashboardFilterMetadata("ComboBox", "ComboBox")]
	public sealed class ComboBoxDashboardFilter : DashboardFilter
	{
		public ComboBoxDashboardFilterDataSource DataSource
		{
			// A data source that was never set reads as a new visual-based source.
			get { return Get<ComboBoxDashboardFilterDataSource>("DataSource", new VisualBasedComboBoxDashboardFilterDataSource()); }
			set { Set<ComboBoxDashboardFilterDataSource>("DataSource", value); }
		}

		public bool AllowMultipleSelections
		{
			get { return Get("AllowMultipleSelections", false); }
			set { Set("AllowMultipleSelections", value); }
		}

		public override IList<string> Values
		{
			// Builds a new one-element list holding the filter's own Name on each read.
			get { return new List<string>() { Name }; }
		}
	}
}
