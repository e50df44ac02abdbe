namespace SelleZo.Sequence.DataStreams.Runtime
{
	using System;
    using System.Threading;

	/// <summary>
	/// Contains descriptor information of parameter.
	/// </summary>
	/// <remarks>
	/// The purpose to create descriptor object is simple define declared
	/// parameter once, and reuse it on many cases.
	/// </remarks>
	public sealed class ParameterDescriptor
	{
		private Lazy<IParameterBinding?> binding;

		/// <summary>
		/// Creates new instance of <see cref="ParameterDescriptor"/>.
		/// </summary>
		/// <param name="parameter">Declared parameter.</param>
		/// <param name="configuration"><see cref="IDataStreamConfiguration"/> used for descriptor.</param>
		public ParameterDescriptor(Parameter parameter, IDataStreamConfiguration configuration)
		{
			Parameter = parameter;
			Configuration = configuration;

			// The binding is created once per descriptor and shared by every request that uses it,
			// so binding implementations must tolerate concurrent use. A creation failure is
			// cached and rethrown on each later read.
			binding = new Lazy<IParameterBinding?>(() => 
                {
                    return ParameterBindingFactory.CreateBinding(this);
                }, LazyThreadSafetyMode.ExecutionAndPublication);
		}

		/// <summary>
		/// Name of parameter
		/// </summary>
		public string Name
		{
            get
            {
				return Parameter.Name;
            }
        }

        /// <summary>
        /// Gets declared parameter.
        /// </summary>
        public Parameter Parameter
		{
			get;
		}

		/// <summary>
		/// Gets configuration used for creating this instance.
		/// </summary>
		public IDataStreamConfiguration Configuration
		{
			get;
		}

        /// <summary>
        /// Get parameter binding that associated with descriptor.
        /// </summary>
        public IParameterBinding? Binding
        {
            get
            {
				return binding.Value;
            }
        }
	}
}
