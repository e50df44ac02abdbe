/*
 * Contract for asynchronously producing a DataTable of sample data.
 */
using System.Data;
using System.Threading.Tasks;

namespace SelleZo.Sequence.DataStreams.Design.Runtime
{
    interface IDataViewSampleDataGenerator
    {
        Task<DataTable> GenerateSampleDataAsync();
    }
}
