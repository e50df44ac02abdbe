/*
 * Writes the "configuration" section for a combo-box dashboard filter, picking a mode from the
 * filter's data source type. A predefined source gives a "local" setup with its items written
 * inline. A visual-based source gives a "remote" setup that refers to a data view by id. The
 * property hands back a delegate, so the caller decides when to run it against its writer. The
 * delegate starts with a property name, so it must run while the writer has an object open.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class ComboBoxDashboardFilterBinding : DashboardFilterBinding<ComboBoxDashboardFilter>
    {
        internal ComboBoxDashboardFilterBinding(DashboardFilterDescriptor filterDescriptor)
            : base(filterDescriptor)
        {
        }

        /// <summary>
        /// The delegate reads DashboardFilter.DataSource when it runs, not when this property is
        /// read.
        /// </summary>
        internal override System.Action<IRawObjectWriter> ConfigurationContentWriter
        {
            get
            {
                return (writer) =>
                {
                    writer.WritePropertyName("configuration");

                    writer.WriteStartObject();

                    writer.WritePropertyName("data");

                    // The value written for "data" tells the reader which layout follows: "local"
                    // with inline text/value items, or "remote" with mapped field names and a data
                    // view id.
                    if (DashboardFilter.DataSource is PredefinedComboBoxDashboardFilterDataSource)
                    {
                        var filter = DashboardFilter.DataSource as PredefinedComboBoxDashboardFilterDataSource;

                        writer.WriteValue("local");

                        writer.WritePropertyName("dataTextField");
                        writer.WriteValue("text");

                        writer.WritePropertyName("dataValueField");
                        writer.WriteValue("value");

                        writer.WritePropertyName("dataSource");
                        writer.WriteStartArray();

                        // Items are written in enumeration order, each as a {text, value} object
                        // that matches the field names declared just above.
                        foreach (var item in filter.Items)
                        {
                            writer.WriteStartObject();
                            writer.WritePropertyName("text");
                            writer.WriteValue(item.Text);
                            writer.WritePropertyName("value");
                            writer.WriteValue(item.Value);
                            writer.WriteEndObject();
                        }

                        writer.WriteEndArray();
                    }
                    else if (DashboardFilter.DataSource is VisualBasedComboBoxDashboardFilterDataSource)
                    {
                        var filter = DashboardFilter.DataSource as VisualBasedComboBoxDashboardFilterDataSource;

                        writer.WriteValue("remote");

                        writer.WritePropertyName("dataTextField");
                        // Spaces are replaced before dots, so "Order Date.Year" becomes
                        // "Order$$Date$_Year".
                        writer.WriteValue(filter.TextField.Replace(" ", "$$").Replace(".", "$_"));
                        writer.WritePropertyName("dataValueField");
                        writer.WriteValue(filter.ValueField.Replace(" ", "$$").Replace(".", "$_"));

                        writer.WritePropertyName("dataView");
                        writer.WriteStartObject();
                        writer.WritePropertyName("id");
                        // If any link from the visual to its data view is null, the chain writes a
                        // null id instead of throwing.
                        writer.WriteValue(filter.Visual?.Visual?.DataViewReference?.DataView?.Id);
                        writer.WriteEndObject();
                    }

                    writer.WriteEndObject();
                };
            }
        }
    }
}
