namespace SelleZo.Sequence.DataStreams.Runtime
{
    /// <summary>
    /// Exposes context for binding parameter.
    /// </summary>
    public sealed class ParameterBindingContext : IParameterBindingContext
	{
		private readonly IRequest request;
		private readonly ParameterDescriptor parameterDescriptor;

		internal ParameterBindingContext(IRequest request, ParameterDescriptor parameterDescriptor)
		{
			this.request = request;
			this.parameterDescriptor = parameterDescriptor;
		}

		/// <summary>
		/// Gets request that associated with binding.
		/// </summary>
		public IRequest Request
        {
            get
            {
				return request;
            }
        }

        /// <summary>
        /// Gets declared parameter.
        /// </summary>
        public ParameterDescriptor ParameterDescriptor
        {
            get
            {
				return parameterDescriptor;
            }
        }
    }
}
