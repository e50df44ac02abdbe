/*
 * Base class for dashboard filters. Id, order, name, alias and width are kept in the element's
 * property bag. Values lists the parts of the filter's parameter, and by default the only part is
 * the filter name. The three GetNamedParameters methods project Values, so a subclass that
 * overrides Values and those methods changes every parameter the filter exposes. Init gives the
 * filter an Id once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    [DataContract]
    public abstract class DashboardFilter : DataStreamElement, IDashboardFilter, IPersistedWorkflowElement, IDashboardFilterFactoryComponent
    {
        internal const string FilterNameDisplayDelimiter = ".";
        /// <summary>
        /// This delimiter separates the filter name from the part in parameter values, as in
        /// Period##From. Name and FilterNamedValueCollection refuse names that contain it, so a
        /// name can never carry a part separator of its own.
        /// </summary>
        internal const string FilterNameValueDelimiter = "##";

        [DataMember]
        public Guid Id { get { return Get<Guid>("Id"); } }

        [DataMember]
        public int Order { get { return Get<int>("Order", 0); } set { Set<int>("Order", value); } }

        [DataMember]
        [Required]
        public string Name
        {
            get { return Get<string>("Name"); }
            set 
            {
                if (value.IndexOf(FilterNameValueDelimiter) != -1)
                {
                    throw new InvalidFilterNameException(value);
                }
                Set<string>("Name", value);
            }
        }

        [DataMember]
        [Required]
        public string Alias { get { return Get<string>("Alias"); } set { Set<string>("Alias", value); } }

        /// <summary>
        /// Width is 220 while the bag holds no value.
        /// </summary>
        [DataMember]
        public int Width { get { return Get<int>("Width", 220); } set { Set<int>("Width", value); } }

        [DataMember]
        public virtual IList<string> Values
        {
            get 
            {
                return new List<string> { Name };
            }
        }

        public virtual IDictionary<string, string> GetNamedParameters()
        {
            // Each value maps to itself, so with the default Values a filter named Region yields
            // the single entry Region to Region.
            return Values.ToDictionary(m => m);
        }

        public virtual IList<string> GetNamedParametersDisplayText()
        {
            return Values;
        }

        public virtual IList<string> GetNamedParametersValues()
        {
            return Values;
        }

        protected override void Init()
        {
            base.Init();
            // Only an empty Id is replaced, so an Id already present in the bag is kept when Init
            // runs again.
            if (Id == Guid.Empty)
            {
                Set<Guid>("Id", Guid.NewGuid());
            }
        }
    }
}
