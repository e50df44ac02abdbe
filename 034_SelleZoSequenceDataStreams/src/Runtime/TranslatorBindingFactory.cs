/*
 * Creates translator bindings for visual descriptors. A single shared instance looks up a per-type
 * factory in a static cache, keyed by the runtime type of the visual's translator. The first
 * request for a translator type builds that factory from the ComponentControllerAttribute mapping.
 * If the mapped type is itself a factory it is instantiated; otherwise a call to its constructor
 * is compiled. Later requests for the same type reuse the cached factory, and a visual without a
 * translator yields null.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    internal sealed class TranslatorBindingFactory : ITranslatorBindingFactory
    {
        private TranslatorBindingFactory()
        {
        }

        internal static TranslatorBindingFactory Instance { get; } = new TranslatorBindingFactory();

        /// <summary>
        /// The key is the translator type only, so the descriptor type seen on the first call for a
        /// translator type is compiled into the factory that every later call uses.
        /// </summary>
        private static ConcurrentDictionary<Type, ITranslatorBindingFactory> factoryCache = new ConcurrentDictionary<Type, ITranslatorBindingFactory>();

        ITranslatorBinding ITranslatorBindingFactory.CreateBinding(VisualDescriptor visualDescriptor)
        {
            Guard.ArgumentNotNull("descriptor", visualDescriptor);
            Guard.ArgumentNotNull("descriptor.visual", visualDescriptor.Visual);

            if (visualDescriptor.Visual.Translator != null)
            {
                Type visualType = visualDescriptor.Visual.Translator.GetType();

                // Under concurrent first calls GetOrAdd can run the value factory more than once,
                // but only one resulting factory is stored and returned.
                return factoryCache
                    .GetOrAdd(visualType, _ => CreateFactory(visualType, visualDescriptor.GetType()))
                    .CreateBinding(visualDescriptor);
            }

            return null;
        }

        private static ITranslatorBindingFactory CreateFactory(Type visualType, Type descriptorType)
        {
            Type translatorBindingType = visualType.GetComponentType<ITranslatorBinding>();
            if (translatorBindingType == null)
            {
                // Reached when the translator type has no attribute mapping it to an
                // ITranslatorBinding type.
                throw new InvalidOperationException();
            }

            if (typeof(ITranslatorBindingFactory).IsAssignableFrom(translatorBindingType))
            {
                // The true argument allows a non-public parameterless constructor, so a mapped
                // factory can keep its constructor hidden.
                return (ITranslatorBindingFactory)Activator.CreateInstance(translatorBindingType, true);
            }

            System.Diagnostics.Debug.Assert(typeof(ITranslatorBinding).IsAssignableFrom(translatorBindingType));

            return new CompiledParameterBindingFactory(translatorBindingType, descriptorType);
        }

        private class CompiledParameterBindingFactory : ITranslatorBindingFactory
        {
            private Func<VisualDescriptor, ITranslatorBinding> func;

            public CompiledParameterBindingFactory(Type bindingType, Type descriptorType)
            {
                ConstructorInfo compatibleConstructor = GetApplicableConstructor(bindingType, descriptorType);
                // The lambda takes an object and casts it to descriptorType, so the descriptors
                // passed later must be assignable to that type.
                ParameterExpression param = Expression.Parameter(typeof(object));
                UnaryExpression convertParam = Expression.Convert(param, descriptorType);
                NewExpression expression = compatibleConstructor.GetParameters().Length == 0
                    ? Expression.New(compatibleConstructor)
                    : Expression.New(compatibleConstructor, convertParam);

                this.func = Expression.Lambda<Func<VisualDescriptor, ITranslatorBinding>>(expression, param).Compile();
            }

            public ITranslatorBinding CreateBinding(VisualDescriptor descriptor)
            {
                return func(descriptor);
            }

            private static ConstructorInfo GetApplicableConstructor(Type bindingType, Type descriptorType)
            {
                var constructors = bindingType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

                // Returns the first constructor whose single parameter accepts descriptorType. For
                // example, ScalarTranslatorBinding(VisualDescriptor) matches when descriptorType
                // is VisualDescriptor or a type derived from it. If several constructors qualify,
                // reflection's constructor order decides.
                foreach (ConstructorInfo constructor in constructors)
                {
                    ParameterInfo[] parameterInfos = constructor.GetParameters();
                    if (parameterInfos.Length == 1 && parameterInfos[0].ParameterType.IsAssignableFrom(descriptorType))
                    {
                        return constructor;
                    }
                }

                // Falls back to a parameterless constructor. With no such constructor Expression.New
                // receives null and throws.
                return bindingType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            }
        }
    }
}
