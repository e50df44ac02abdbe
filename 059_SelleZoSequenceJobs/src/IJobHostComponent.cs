namespace SelleZo.Sequence.Jobs
{
    using System.Collections.Specialized;

    /// <summary>
    /// Defines a component of the job host.
    /// </summary>
    public interface IJobHostComponent
    {
        /// <summary>
        /// Opens the currently instance.
        /// </summary>
        void Open();

        /// <summary>
        /// Closes the currently instance.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Defines an object that is used to create instances of <see cref="IJobHostComponent"/>.
    /// </summary>
    public interface IJobHostComponentFactory
    {
        /// <summary>
        /// Creates an instance of <see cref="IJobHostComponent"/> that represents the job host component.
        /// </summary>
        /// <param name="config">Configuration parameters used to setup the component.</param>
        /// <param name="context">The JobHostContext object, that is the root context of the hosting service.</param>
        /// <returns>An instance of <see cref="IJobHostComponent"/> that represents the job host component.</returns>
        IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config);
    }
}
