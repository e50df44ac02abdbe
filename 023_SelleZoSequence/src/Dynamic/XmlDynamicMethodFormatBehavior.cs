/*
 * Attaches cached XML formatters to dynamic proxy methods, and compiles or binds the data those
 * methods read and write. XmlDynamicMethodFormatBehavior builds one formatter per MethodInfo, but
 * only when the proxy settings both support and enable formatting. ListBinder and MemberBinder
 * swap the RuntimeExpression's data source while a binder runs, then put the saved source back.
 * CompiledMethod.Compile turns a method binding into delegates over object arrays for the
 * initializer, headers, parameters and return value, keeping only those that match the
 * definition's parameter direction.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Channels;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SelleZo.Sequence.Dynamic.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Dynamic 
{
    public sealed class XmlDynamicMethodFormatBehavior : IDynamicProxyBehavior
    {
        private Type proxyType = null;
        /// <summary>
        /// Keyed by MethodInfo and shared by every method this behavior is applied to, so each
        /// method's formatter is built once. The concurrent dictionary lets the first lookup run
        /// without the lock; only adds are serialized.
        /// </summary>
        private IDictionary<MemberInfo, XmlDynamicMethodFormatter> cache = new ConcurrentDictionary<MemberInfo, XmlDynamicMethodFormatter>();

        public XmlDynamicMethodFormatBehavior(Type proxyType)
        {
            this.proxyType = proxyType;
        }

        /// <summary>
        /// If either settings flag is false, the method's existing formatters are left untouched.
        /// </summary>
        public void ApplyBehavior(DynamicMethod method)
        {
            DynamicProxySettings settings = method.Proxy.Settings;
            if (settings.SupportsFormatting && settings.FormattingEnabled)
            {
                MethodInfo methodInfo = method.MethodInfo;

                XmlDynamicMethodFormatter formatter;
                // The second lookup inside the lock stops two threads that both missed the first
                // lookup from each adding the same method, since Add throws on a duplicate key.
                if (!cache.TryGetValue(methodInfo, out formatter))
                {
                    lock (this)
                    {
                        if (!cache.TryGetValue(methodInfo, out formatter))
                        {
                            formatter = new XmlDynamicMethodFormatter(methodInfo, proxyType);
                            cache.Add(methodInfo, formatter);
                        }
                    }
                }
                // One formatter object serves both the request and the response side.
                method.RequestFormatter = formatter;
                method.ResponseFormatter = formatter;
            }
        }
    }

    internal sealed class ListBinder<T>
    {
        internal ListBinder()
        {
        }

        /// <summary>
        /// Reads rows from ds until it runs out or maxLength items have been added. Each item comes
        /// from binder while ds is the expression's data source, and is added to instance through
        /// addMethod by reflection. If ds or binder is null, instance is returned unchanged. A
        /// negative maxLength never equals count, so it sets no limit.
        /// </summary>
        public IEnumerable<T> Complete(RuntimeExpression rt, IEnumerable<T> instance, MethodInfo addMethod, IMethodDataReader ds, int maxLength, Func<RuntimeExpression, Object, int, T> binder)
        {
            if (ds != null && binder != null)
            {
                int count = 0;
                object savedDataSource = rt.DataSource;

                while (ds.MoveNext())
                {
                    // The limit is checked after MoveNext, so the reader is advanced once more.
                    // With maxLength 2 and five rows, two items are added, and the third MoveNext
                    // moves to row three before the loop breaks.
                    if (maxLength == count)
                        break;

                    rt.SetDataSource(ds);

                    // Passing null and 0 makes the binder use the expression's current source,
                    // which is ds.
                    addMethod.Invoke(instance, new object[] { binder(rt, null, 0) });

                    // The source is restored after each item, so the original source is in place
                    // however the loop ends.
                    rt.SetDataSource(savedDataSource);

                    count++;
                }
            }
            return instance;
        }
    }

    internal sealed class MemberBinder<T>
    {
        RuntimeExpression rt;
        object savedDataSource;
        T instance;

        /// <summary>
        /// Saves the current source before changing it. A non-null dataSource becomes the
        /// expression's source, and a reader is positioned at index. With null, nothing changes and
        /// Complete simply restores the same source.
        /// </summary>
        internal MemberBinder(RuntimeExpression rt, object dataSource, int index)
        {
            this.savedDataSource = rt.DataSource;
            this.rt = rt;

            if (dataSource != null)
            {
                this.rt.SetDataSource(dataSource);

                IMethodDataReader ds = dataSource as IMethodDataReader;
                if (ds != null) ds.MoveTo(index);
            }
        }

        public T Instance
        {
            get { return instance; }
            set { instance = value; }
        }

        /// <summary>
        /// Must be called to undo the constructor's source swap. It returns default(T) if Instance
        /// was never set.
        /// </summary>
        public T Complete()
        {
            rt.SetDataSource(savedDataSource);
            return instance;
        }
    }

    internal sealed class CompiledMethod
    {
        Type serviceType;
        MethodInfo method;
        Func<object[], object> initializer;
        IDynamicProxyInstanceProvider instanceProvider;

        IDictionary<MemberInfo, Func<object[], object>> headers;
        IDictionary<ParameterInfo, Func<object[], object>> parameters;
        Func<object[], object> returnValue;

        List<ParameterInfo> inParametersInfo;
        List<ParameterInfo> outParametersInfo;

        private CompiledMethod()
        {
        }

        internal Type ServiceType
        {
            get { return serviceType; }
        }

        internal MethodInfo Method
        {
            get { return method; }
        }

        internal Func<object[], object> Initializer
        {
            get { return initializer; }
        }

        internal IDynamicProxyInstanceProvider InstanceProvider
        {
            get { return instanceProvider; }
        }

        internal IDictionary<MemberInfo, Func<object[], object>> Headers
        {
            get { return headers; }
        }

        internal IDictionary<ParameterInfo, Func<object[], object>> Parameters
        {
            get { return parameters; }
        }

        internal Func<object[], object> ReturnValue
        {
            get { return returnValue; }
        }

        internal System.Collections.ObjectModel.ReadOnlyCollection<ParameterInfo> InParametersInfo
        {
            // Wraps the list copied from the binding at compile time; callers cannot change it.
            get { return inParametersInfo.AsReadOnly(); }
        }

        internal System.Collections.ObjectModel.ReadOnlyCollection<ParameterInfo> OutParametersInfo
        {
            get { return outParametersInfo.AsReadOnly(); }
        }

        internal ParameterInfo ReturnParameter
        {
            get { return method.ReturnParameter; }
        }

        /// <summary>
        /// For In definitions, an instance provider comes from the first BindingExtension. If there
        /// is no extension, or it returns null, an initializer is compiled from the type binding
        /// instead. Definitions without In get neither.
        /// </summary>
        internal static CompiledMethod Compile(MethodDefinition definition, DynamicProxy proxy, BindingContext ctx)
        {
            MethodBinding binding = ctx.MethodBinding;
            TypeTypeBinding typeBinding = ctx.TypeBinding;

            CompiledMethod holder = new CompiledMethod();

            holder.serviceType = proxy.ProxyType;
            holder.method = binding.MethodInfo;

            if ((definition.ParameterDirection & ParameterDirection.In) != 0)
            {
                var extension = proxy.Extensions.OfType<BindingExtension>().FirstOrDefault();
                if (extension != null)
                {
                    holder.instanceProvider = extension.GetInstanceProvider(ctx);
                }

                if (holder.instanceProvider == null)
                {
                    holder.initializer = BindingCompiler.Compile(typeBinding, ctx);
                }
            }

            holder.inParametersInfo = new List<ParameterInfo>(binding.InParametersInfo);
            holder.outParametersInfo = new List<ParameterInfo>(binding.OutParametersInfo);

            var headers = new Dictionary<MemberInfo, Func<Object[], Object>>();
            // Only a WebMethodBinding supplies headers; other bindings leave an empty dictionary,
            // never null.
            if (binding is WebMethodBinding)
            {
                foreach (MemberBinding memberBinding in ((WebMethodBinding)binding).Headers)
                {
                    headers.Add(memberBinding.MemberInfo, BindingCompiler.Compile(memberBinding, ctx));
                }
            }
            holder.headers = headers;

            var parameters = new Dictionary<ParameterInfo, Func<Object[], Object>>();
            foreach (ParameterBinding parameterBinding in binding.Parameters)
            {
                ParameterInfo parameterInfo = parameterBinding.ParameterInfo;
                // The return value shares the parameter list (at position -1: Mono gives a new
                // ReturnParameter object on each read, so it is not compared by reference). It is
                // compiled only when the definition includes Out and is never put in the parameters
                // dictionary.
                if (parameterInfo.Position < 0)
                {
                    if ((definition.ParameterDirection & ParameterDirection.Out) != 0)
                    {
                        holder.returnValue = BindingCompiler.Compile(parameterBinding, ctx);
                    }
                }
                else if ((definition.ParameterDirection & TypeUtil.GetParameterDirection(parameterInfo)) != 0)
                {
                    // Add throws if two bindings carry the same ParameterInfo.
                    parameters.Add(parameterBinding.ParameterInfo, BindingCompiler.Compile(parameterBinding, ctx));
                }
            }
            holder.parameters = parameters;

            return holder;
        }
    }
}
