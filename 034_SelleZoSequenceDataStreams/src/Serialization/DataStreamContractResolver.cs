/*
 * Picks JSON contracts by assembly: types from the assembly that defines DataRequest get
 * camel-case property names, and all other types keep the default resolver's names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SelleZo.Sequence.DataStreams.Contracts;
using System;

namespace SelleZo.Sequence.DataStreams.Serialization
{
    public class DataStreamContractResolver : IContractResolver
    {
        private readonly IContractResolver camelCaseContractResolver;
        private readonly IContractResolver defaultContractSerializer;
        private readonly System.Reflection.Assembly dataStreamAssembly;

        public DataStreamContractResolver()
        {
            defaultContractSerializer = new DefaultContractResolver();
            camelCaseContractResolver = new CamelCasePropertyNamesContractResolver();
            dataStreamAssembly = typeof(DataRequest).Assembly;
        }

        public JsonContract ResolveContract(Type type)
        {
            // For example, a property ValueProperty on a type in that assembly is written as
            // valueProperty, while a same-named property on a type from another assembly stays
            // ValueProperty.
            if (type.Assembly.Equals(dataStreamAssembly))
            {
                return camelCaseContractResolver.ResolveContract(type);
            }
            return defaultContractSerializer.ResolveContract(type);
        }
    }
}
