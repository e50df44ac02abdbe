/*
 * Carries the inputs of one license validation: the license context, the product Guid and
 * assembly, the requested type and the component instance. It also holds the list of errors for
 * that validation. Validators such as ConstraintCollection receive one manager and pass the same
 * instance on, so every constraint in a validation sees one Errors list.
 */
namespace SelleZo.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;

    /// <summary>
    /// What a license is validated for (context, product, component) and the errors its
    /// constraints record.
    /// </summary>
    public class LicenseValidationManager
    {
        /// <summary>
        /// Set once in the constructor; none of these fields has a setter.
        /// </summary>
        private LicenseContext context;
        private Guid productGuid;
        private Assembly productAssembly;
        private Type type;
        private object component;
        private bool allowExceptions;
        /// <summary>
        /// The Errors getter returns this list itself, so callers add to it directly and see each
        /// other's entries.
        /// </summary>
        private List<LicenseValidationError> errors = new List<LicenseValidationError>();

        public LicenseValidationManager(LicenseContext context, Guid productGuid, Assembly productAssembly, Type type, object component, bool allowExceptions)
        {
            this.context = context;
            this.productGuid = productGuid;
            this.productAssembly = productAssembly;
            this.type = type;
            this.component = component;
            this.allowExceptions = allowExceptions;
        }

        public LicenseContext Context
        {
            get { return context; }
        }

        public Guid ProductGuid
        {
            get { return productGuid; }
        }

        public Assembly ProductAssembly
        {
            get { return productAssembly; }
        }

        public Type Type
        {
            get { return type; }
        }

        public object Component
        {
            get { return component; }
        }

        public List<LicenseValidationError> Errors
        {
            get { return errors; }
        }
    }
}
