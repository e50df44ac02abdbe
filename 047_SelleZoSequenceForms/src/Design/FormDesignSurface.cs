/*
 * A design surface that gives the root component a FormDocumentDesigner. For any other component,
 * it first uses the designer declared on the component's reflected counterpart from
 * FormReflection, and otherwise falls back to the base designer for the component itself. It also
 * holds a user id and exposes read and write locks from one wrapper as IDisposable values.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using SelleZo.Sequence.Forms.Design.Utility;

#endregion

namespace SelleZo.Sequence.Forms.Design
{
    internal class FormDesignSurface : DesignSurface
    {
        /// <summary>
        /// Created once in the constructor; ReadLock and WriteLock are both taken from this single
        /// instance.
        /// </summary>
        private ReaderWriterLockWrapper readerWriterLock;

        internal FormDesignSurface(IServiceProvider provider)
            : base(provider)
        {
            this.readerWriterLock = new ReaderWriterLockWrapper();
        }

        private int userId;
        internal int UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        internal IDisposable ReadLock
        {
            get { return this.readerWriterLock.ReadLock; }
        }

        internal IDisposable WriteLock
        {
            get { return this.readerWriterLock.WriteLock; }
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        protected override IDesigner CreateDesigner(IComponent component, bool rootDesigner)
        {
            // The root always gets FormDocumentDesigner, whatever the component type, and the
            // reflection lookup is skipped.
            if (rootDesigner)
                return new FormDocumentDesigner();

            IDesigner designer = null;

            // Yields a cached shared instance of the counterpart type (non-inherited lookup); null
            // when there is no counterpart or it is not an IComponent.
            IComponent reflectedComponent = FormReflection.GetReflectedObject(component) as IComponent;
            if (reflectedComponent != null)
            {
                if (HasDesigner(reflectedComponent))
                {
                    designer = base.CreateDesigner(reflectedComponent, rootDesigner);
                }
            }

            // Also covers the case where the base returned null for the reflected component.
            if (designer == null)
                designer = base.CreateDesigner(component, rootDesigner);

            return designer;
        }

        /// <summary>
        /// Reads only attributes declared directly on the type (inherit false) and matches
        /// IDesigner by full or assembly-qualified name, so attributes for other designer bases do
        /// not count.
        /// </summary>
        private static bool HasDesigner(IComponent component)
        {
            foreach (DesignerAttribute attribute in component.GetType().GetCustomAttributes<DesignerAttribute>(false))
                if (attribute.DesignerBaseTypeName == typeof(IDesigner).FullName || attribute.DesignerBaseTypeName == typeof(IDesigner).AssemblyQualifiedName)
                    return true;

            return false;
        }
    }
}
