/*
 * Contracts for pluggable job host components: a service provider with Open and Close, built by a
 * factory from the host context and name/value configuration.
 */
using System;
using System.Collections.Specialized;


using SelleZo.Sequence;
using SelleZo.Sequence.Design;

namespace SelleZo.Sequence.Jobs.Design
{
    public interface IJobHostComponent : IServiceProvider
    {
        void Open();
        void Close();
    }

    public interface IJobHostComponentFactory
    {
        IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config);
    }
}
