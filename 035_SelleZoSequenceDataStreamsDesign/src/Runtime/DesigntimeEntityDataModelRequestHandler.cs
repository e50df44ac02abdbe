/*
 * Serves design-time data view requests with generated sample data in place of real query results.
 * The response echoes the request's name and id with status OK and carries a DataRowCollection
 * that writes the sample table as JSON.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.DataStreams.Contracts;
using SelleZo.Sequence.DataStreams.Runtime;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    internal sealed class DesigntimeEntityDataModelRequestHandler : IRequestHandler
    {
        private IDataViewSampleDataGenerator sampleDataGenerator;

        public DesigntimeEntityDataModelRequestHandler(IDataViewSampleDataGenerator sampleDataGenerator)
        {
            this.sampleDataGenerator = sampleDataGenerator;
        }

        public async Task<IResponse> ProcessRequestAsync(IRequest request, CancellationToken cancellationToken)
        {
            // Yields first so the caller gets an incomplete task back before sample generation
            // starts.
            await Task.Yield();

            // Throws if the request is not a DataViewRequest.
            DataViewRequest dataViewRequest = (DataViewRequest)request;

            var response = new DataViewResponse()
            {
                Name = dataViewRequest.Name,
                Id = dataViewRequest.Id,
                Status = (int)ResponseStatusCode.OK
            };

            var sampleDataTable = await sampleDataGenerator.GenerateSampleDataAsync();
            var data = new DataRowCollection(sampleDataTable);

            response.Data = data;

            return response;
        }

        private class DataRowCollection : IRawObject
        {
            private System.Data.DataTable sampleDataTable;

            public DataRowCollection(System.Data.DataTable sampleDataTable)
            {
                this.sampleDataTable = sampleDataTable;
            }

            /// <summary>
            /// Writes one object per row and one property per column, in column order; e.g. columns
            /// Region and Total with two rows give [{"Region":…,"Total":…},{…}]. An empty table
            /// writes [].
            /// </summary>
            public void WriteTo(IRawObjectWriter writer)
            {
                writer.WriteStartArray();
                foreach (System.Data.DataRow dataRow in sampleDataTable.Rows)
                {
                    writer.WriteStartObject();
                    foreach (System.Data.DataColumn dataColumn in sampleDataTable.Columns)
                    {
                        writer.WritePropertyName(dataColumn.ColumnName);
                        writer.WriteValue(dataRow[dataColumn]);
                    }
                    writer.WriteEndObject();
                }

                writer.WriteEndArray();
            }
        }
    }
}
