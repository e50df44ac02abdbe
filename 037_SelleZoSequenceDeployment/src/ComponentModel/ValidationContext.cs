    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.ComponentModel
{
    /// <summary>
    /// Provides a type surface for the validation methods.
    /// </summary>
    public sealed class ValidationContext
    {
        private Stack<string> sources;
        private IServiceProvider provider;
        private ValidationErrorCollection errors;
 
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationContext"/> class.
        /// </summary>
        /// <param name="provider">The service provider.</param>
        public ValidationContext(IServiceProvider provider) :
            this(provider, new ValidationErrorCollection())
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationContext"/> class.
        /// </summary>
        /// <param name="provider">The service provider.</param>
        /// <param name="errors">The list of validation errors.</param>
        public ValidationContext(IServiceProvider provider, ValidationErrorCollection errors)
        {
            // Both arguments are required. A caller's collection is kept as is, not copied, so
            // errors added here show up in it.
            Guard.ArgumentNotNull("provider", provider);
            Guard.ArgumentNotNull("errors", errors);

            this.provider = provider;
            this.errors = errors;
        }

        /// <summary>
        /// Gets the source associated with this context.
        /// </summary>
        public string CurrentSource
        {
            get
            {
                // Returns an empty string instead of throwing when no source has been pushed.
                if (Sources.Count > 0)
                    return sources.Peek();

                return string.Empty;
            }
        }

        /// <summary>
        /// The list of hierarchical sources.
        /// </summary>
        public Stack<string> Sources
        {
            get
            {
                // The stack is created on first access, so Sources never returns null.
                if (sources == null)
                {
                    sources = new Stack<string>();
                }

                return sources;
            }
        }

        /// <summary>
        /// Gets the <see cref="ValidationContext"/> associated service provider.
        /// </summary>
        public IServiceProvider Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// Gets the list of validation errors defined for this context.
        /// </summary>
        public ValidationErrorCollection Errors
        {
            get { return errors; }
        }
    }
}
