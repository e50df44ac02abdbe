using System;
using System.ComponentModel;
using SelleZo.Sequence.Views;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
	/// <summary>
	/// How a grid shows a column: a value, a column of its own template, the row icon or the row
	/// menu button.
	/// </summary>
	public enum ViewColumnType
	{
		Data = 0,
		Custom = 1,
		Icon = 2,
		Menu = 3
	}

	/// <summary>
	/// Computes a calculated column's value from a row.
	/// </summary>
	public interface ICalculatorColumn
	{
		object CalculateValue(ICustomTypeDescriptor record);
	}

	/// <summary>
	/// A request that copies its own values into the settings of the view it reads.
	/// </summary>
	public interface IPrepareViewSettings
	{
		void PrepareViewSettings(ViewSettings settings, IServiceProvider provider);
	}
}
