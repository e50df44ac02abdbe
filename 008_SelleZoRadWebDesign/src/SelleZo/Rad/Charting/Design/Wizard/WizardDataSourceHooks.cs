using System;
using System.Collections.Generic;

namespace SelleZo.Rad.Charting.Design.Wizard
{
    // The hooks through which the chart wizard reaches its host (the chart control's designer) for
    // the data tab: the data sources on the page, the one the chart names, its data, and the
    // designer's own data source dialogs.

    /// <summary>The ids of the data source controls the chart can bind to.</summary>
    public delegate List<string> GetDataSourcesList();

    /// <summary>The id of the data source the chart is bound to; empty for none.</summary>
    public delegate string GetSelectedDataSourceName();

    /// <summary>Asks the host for the bound data source's data; it answers through DataSourceViewSelectCallback.</summary>
    public delegate void GetData();

    /// <summary>The user picked another entry of the data source list.</summary>
    public delegate void DataSourceChanged(object sender, EventArgs e);

    /// <summary>Opens the bound data source's configuration.</summary>
    public delegate void DataSourceDesignerConfigure();

    /// <summary>Writes the chosen data source id to the chart control.</summary>
    public delegate void SetDataSourceID();
}
