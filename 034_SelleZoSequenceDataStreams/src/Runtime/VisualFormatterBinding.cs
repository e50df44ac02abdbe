/*
 * Supports formatter bindings for visuals. VisualFormatterBinding<T> is a base that keeps the
 * descriptor and the visual's formatter, typed as T, for subclasses. VisualFormatterBindingFactory
 * creates IVisualFormatterBinding instances through a static cache keyed by the formatter's
 * runtime type. Each cached factory is built on first use from the ComponentControllerAttribute
 * mapping, and a visual without a formatter produces null.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    #region VisualFormatterBinding

    internal abstract class VisualFormatterBinding<T> where T : VisualFormatter
    {
        protected VisualFormatterBinding(VisualDescriptor visualDescriptor)
        {
            this.VisualDescriptor = visualDescriptor;
            // The cast runs once, at construction. A null formatter is stored as null, while a
            // formatter that is not a T throws InvalidCastException here rather than later.
            this.VisualFormatter = (T)this.VisualDescriptor.Visual.Formatter;
        }

        protected VisualDescriptor VisualDescriptor { get; }

        protected T VisualFormatter { get; }
    }

    #endregion

    #region VisualFormatterBindingFactory

    internal sealed class VisualFormatterBindingFactory : IVisualFormatterBindingFactory
    {
        private VisualFormatterBindingFactory()
        {
        }

        internal static VisualFormatterBindingFactory Instance { get; } = new VisualFormatterBindingFactory();

        /// <summary>
        /// Holds one entry per formatter type. The compiled factory in each entry casts to the
        /// descriptor type seen on the first call for that formatter type.
        /// </summary>
        private static ConcurrentDictionary<Type, IVisualFormatterBindingFactory> factoryCache = new ConcurrentDictionary<Type, IVisualFormatterBindingFactory>();

        IVisualFormatterBinding IVisualFormatterBindingFactory.CreateBinding(VisualDescriptor visualDescriptor)
        {
            Guard.ArgumentNotNull("descriptor", visualDescriptor);
            Guard.ArgumentNotNull("descriptor.visual", visualDescriptor.Visual);

            // Returns null instead of throwing, so visuals without a formatter pass through and
            // callers must handle a null binding.
            if (visualDescriptor.Visual.Formatter != null)
            {
                Type visualType = visualDescriptor.Visual.Formatter.GetType();

                return factoryCache
                    .GetOrAdd(visualType, _ => CreateFactory(visualType, visualDescriptor.GetType()))
                    .CreateBinding(visualDescriptor);
            }

            return null;
        }

        private static IVisualFormatterBindingFactory CreateFactory(Type formatterType, Type descriptorType)
        {
            // Resolved from a ComponentControllerAttribute on the formatter type, or on one of its
            // interfaces, whose BaseTypeName names IVisualFormatterBinding.
            Type translatorBindingType = formatterType.GetComponentType<IVisualFormatterBinding>();
            if (translatorBindingType == null)
            {
                throw new InvalidOperationException();
            }

            if (typeof(IVisualFormatterBindingFactory).IsAssignableFrom(translatorBindingType))
            {
                return (IVisualFormatterBindingFactory)Activator.CreateInstance(translatorBindingType, true);
            }

            // Debug.Assert is compiled only into debug builds, so release builds do not check here
            // that the mapped type implements IVisualFormatterBinding.
            System.Diagnostics.Debug.Assert(typeof(IVisualFormatterBinding).IsAssignableFrom(translatorBindingType));

            return new CompiledParameterBindingFactory(translatorBindingType, descriptorType);
        }

        private class CompiledParameterBindingFactory : IVisualFormatterBindingFactory
        {
            private Func<VisualDescriptor, IVisualFormatterBinding> func;

            public CompiledParameterBindingFactory(Type bindingType, Type descriptorType)
            {
                ConstructorInfo compatibleConstructor = GetApplicableConstructor(bindingType, descriptorType);

                // The compiled delegate amounts to descriptor => new
                // Binding((DescriptorType)descriptor), or new Binding() when only a parameterless
                // constructor fits. Compiling once avoids constructor reflection on every binding.
                ParameterExpression param = Expression.Parameter(typeof(object));
                UnaryExpression convertParam = Expression.Convert(param, descriptorType);
                NewExpression expression = compatibleConstructor.GetParameters().Length == 0
                    ? Expression.New(compatibleConstructor)
                    : Expression.New(compatibleConstructor, convertParam);

                this.func = Expression.Lambda<Func<VisualDescriptor, IVisualFormatterBinding>>(expression, param).Compile();
            }

            public IVisualFormatterBinding CreateBinding(VisualDescriptor descriptor)
            {
                // Each call builds a new binding; only the factory is shared across descriptors.
                return func(descriptor);
            }

            private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
            {
                var constructors = bindingType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                foreach (ConstructorInfo constructor in constructors)
                {
                    ParameterInfo[] parameterInfos = constructor.GetParameters();
                    // IsAssignableFrom lets a parameter declared with a base type accept a derived
                    // descriptor. A parameter typed VisualDescriptor matches any descriptorType
                    // derived from it, but a parameter typed more narrowly than descriptorType
                    // does not.
                    if (parameterInfos.Length == 1 && parameterInfos[0].ParameterType.IsAssignableFrom(descriptorType))
                    {
                        return constructor;
                    }
                }

                return bindingType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
        }
    }

    #endregion
}
