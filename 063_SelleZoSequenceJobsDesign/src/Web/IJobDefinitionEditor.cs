using System;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    /// <summary>
    /// Editing surface for a job definition; its job host and command can be locked through
    /// CanChangeJobHost and CanChangeCommand.
    /// </summary>
    public interface IJobDefinitionEditor
    {
        /// <summary>
        /// Gets the id of the job host where this job was parsed and created.
        /// </summary>
        Guid JobHostId { get; }

        /// <summary>
        /// Gets the job name.
        /// </summary>
        string JobName { get; }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>
        /// The host.
        /// </value>
        IComponentDesignerHost Host { get; set; }

        /// <summary>
        /// Gets or sets the allowed command types.
        /// </summary>
        /// <value>
        /// The allowed command types.
        /// </value>
        Type[] AllowedCommandTypes { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can change job host.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance can change job host; otherwise, <c>false</c>.
        /// </value>
        bool CanChangeJobHost { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance can change command.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can change command; otherwise, <c>false</c>.
        /// </value>
        bool CanChangeCommand { get; set; }
    }
}
