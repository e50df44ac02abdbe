/*
 * Design-time operations on data streams: get, add, delete and duplicate, plus edits made through
 * an edit context.
 */
namespace SelleZo.Sequence.DataStreams.Runtime
{
    using System;
    using SelleZo.Sequence.Runtime;

    public interface IDataStreamDesignService
    {
        DataStream GetDataStream(Guid dataStream);

        void AddDataStream(DataStream dataStream);

        void DeleteDataStream(DataStream dataStream);

        string DuplicateDataStream(DataStream dataStream);

        DataStreamEditContext RequestEditContext(DataStreamElement dataStreamElement);

        /// <summary>
        /// Commits an edit context obtained from RequestEditContext, with submit options and a
        /// timeout in seconds.
        /// </summary>
        void SubmitChanges(DataStreamEditContext context, WorkflowEditContextSubmitOptions option, int secondsTimeout);
    }
}
