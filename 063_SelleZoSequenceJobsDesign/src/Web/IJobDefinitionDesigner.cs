using System;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    /// <summary>
    /// Implemented by web designers that offer a set of command types and produce new job
    /// definitions.
    /// </summary>
    public interface IJobDefinitionDesigner
    {
        /// <summary>
        /// Gets the commands.
        /// </summary>
        /// <value>
        ///     The types.
        /// </value>
        Type[] Commands { get; }

        /// <summary>
        /// Creates the job definition.
        /// </summary>
        JobDefinition CreateJobDefinition();
    }
}
