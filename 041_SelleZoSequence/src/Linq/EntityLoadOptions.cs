/*
 * Collects the loading instructions for entity queries: which association members to load eagerly,
 * which to defer, and which lambda operations to apply to member or element sequences. Public
 * Include, IncludeWith, AssociateWith and Apply calls all reduce to the private sets and the
 * operation dictionary. The query side reads them back through IsIncluded, IsDeferLoaded and
 * GetAssociations. Association operations are keyed by MemberInfo, and Apply operations are keyed
 * by element Type, which is also a MemberInfo. As a result, both kinds share one dictionary.
 */
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Linq.Expressions;
using SelleZo.Sequence.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace SelleZo.Sequence.Linq
{
    public sealed class EntityLoadOptions
    {
        private HashSet<MemberInfo> included;
        private HashSet<MemberInfo> deferred;
        /// <summary>
        /// Uses reference equality on MemberInfo, so a lookup must use the same reflection object
        /// that was registered. The two HashSets use the default equality instead.
        /// </summary>
        private Dictionary<MemberInfo, List<LambdaExpression>> operations;
        private EntityModel model;

        private bool enableQueryPlanCaching;
        private bool enableQueryDataCaching;
        private int commandTimeout;

        public EntityLoadOptions(EntityModel model)
        {
            this.model = model;
            this.included = new HashSet<MemberInfo>();
            this.deferred = new HashSet<MemberInfo>();
            this.operations = new Dictionary<MemberInfo, List<LambdaExpression>>(ReferenceEqualityComparer<MemberInfo>.Instance);
        }

        public EntityModel Model
        {
            get { return model; }
        }

        internal bool EnableQueryPlanCaching
        {
            get { return enableQueryPlanCaching; }
            set { enableQueryPlanCaching = value; }
        }

        internal bool EnableQueryDataCaching
        {
            get { return enableQueryDataCaching; }
            set { enableQueryDataCaching = value; }
        }

        internal int CommandTimeout
        {
            get { return commandTimeout; }
            set { commandTimeout = value; }
        }

        public void IncludeWith<T>(Expression<Func<T, object>> fnMember)
        {
            IncludeWith((LambdaExpression)fnMember, false);
        }

        public void IncludeWith<T>(Expression<Func<T, object>> fnMember, bool deferLoad)
        {
            IncludeWith((LambdaExpression)fnMember, deferLoad);
        }

        public void Include(EntityAssociation association)
        {
            Include(association, false);
        }

        public void Include(EntityAssociation association, bool deferLoad)
        {
            Include(association.Member.ClrMember, deferLoad);
        }

        public void Include(EntityName queryName, string associationName)
        {
            Include(queryName, associationName, false);
        }

        /// <summary>
        /// When the named member is not an association, the call does nothing rather than throwing.
        /// </summary>
        public void Include(EntityName queryName, string associationName, bool deferLoad)
        {
            var query = model.GetQuery(queryName);
            var association = query.ElementType.GetMember(associationName);
            if (association.IsAssociation)
            {
                Include(association.ClrMember, deferLoad);
            }
        }

        public void IncludeWith(LambdaExpression fnMember)
        {
            IncludeWith(fnMember, false);
        }

        /// <summary>
        /// The lambda must start with a member access on its parameter. For example, c =&gt;
        /// c.Orders includes Orders only. c =&gt; c.Orders.Where(o =&gt; o.Total &gt; 10) includes
        /// Orders and also registers the filter through AssociateWith.
        /// </summary>
        public void IncludeWith(LambdaExpression fnMember, bool deferLoad)
        {
            var rootMember = RootMemberFinder.Find(fnMember, fnMember.Parameters[0]);
            if (rootMember == null)
                throw new InvalidOperationException("Subquery does not originate with a member access");

            Include(rootMember.Member, deferLoad);

            if (rootMember != fnMember.Body)
            {
                AssociateWith(fnMember);
            }
        }

        public void AssociateWith<T>(Expression<Func<T, IEnumerable>> memberQuery)
        {
            AssociateWith((LambdaExpression)memberQuery);
        }

        public void AssociateWith(LambdaExpression memberQuery)
        {
            var rootMember = RootMemberFinder.Find(memberQuery, memberQuery.Parameters[0]);
            if (rootMember == null)
                throw new InvalidOperationException("Subquery does not originate with a member access");

            // Rewrites the body so that it depends only on the member's value. For example, c =>
            // c.Orders.Where(o => o.Total > 10) becomes root => root.Where(o => o.Total > 10),
            // stored under the Orders member. A body that is just the member access adds nothing.
            if (rootMember != memberQuery.Body)
            {
                var root = Expression.Parameter(rootMember.Type, "root");
                var simplified = ExpressionReplacer.Replace(memberQuery.Body, rootMember, root);
                AddOperation(rootMember.Member, Expression.Lambda(simplified, root));
            }
        }

        public void Apply<T>(Expression<Func<IEnumerable<T>, IEnumerable<T>>> fnApply)
        {
            Apply((LambdaExpression)fnApply);
        }

        public void Apply(EntityName queryName, Expression<Func<IEnumerable<IDataRow>, IEnumerable<IDataRow>>> fnApply)
        {
            // The EntityName is cast to string for the emptiness check, so an empty name is
            // rejected the same way as a null one.
            if (string.IsNullOrEmpty((string)queryName))
            {
                throw new ArgumentNullException("queryName");
            }

            if (fnApply == null)
            {
                throw new ArgumentNullException("fnApply");
            }

            if (fnApply.Parameters.Count != 1)
            {
                throw new ArgumentException("Apply function has wrong number of arguments.");
            }

            var query = model.GetQuery(queryName);
            if (!query.ElementType.IsDataTable)
            {
                throw new InvalidOperationException("Apply function can not be used with strongly-typed objects.");
            }

            // Keyed by the query's CLR element type, so every query sharing that element type
            // receives this operation.
            AddOperation(query.ElementType.ClrElementType, fnApply);
        }

        public void Apply(EntityQuery query, Expression<Func<IEnumerable<IDataRow>, IEnumerable<IDataRow>>> fnApply)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            if (fnApply == null)
                throw new ArgumentNullException("fnApply");

            if (fnApply.Parameters.Count != 1)
                throw new ArgumentException("Apply function has wrong number of arguments.");

            if (!query.ElementType.IsDataTable)
                throw new InvalidOperationException("Apply function can not be used with strongly-typed objects.");

            AddOperation(query.ElementType.ClrElementType, fnApply);
        }

        public void Apply(LambdaExpression fnApply)
        {
            if (fnApply == null)
                throw new ArgumentNullException("fnApply");

            if (fnApply.Parameters.Count != 1)
                throw new ArgumentException("Apply function has wrong number of arguments.");

            // The element type comes from the lambda's single parameter type, for example T in
            // IEnumerable<T>. Row-based types are rejected here because they must go through the
            // EntityName or EntityQuery overloads.
            Type elementType = TypeUtilEx.GetElementType(fnApply.Parameters[0].Type);
            if (typeof(IDataRow).IsAssignableFrom(elementType))
            {
                throw new InvalidOperationException("Apply function can only be used with strongly-typed objects.");
            }

            AddOperation(elementType, fnApply);
        }

        internal void Include(MemberInfo member) { this.Include(member, false); }
        internal void Include(MemberInfo member, bool deferLoad)
        {
            // The member is added to the included set before Defer validates it, so a member whose
            // deferral throws still remains included.
            included.Add(member);

            if (deferLoad)
                Defer(member);
        }

        internal bool IsIncluded(MemberInfo member)
        {
            return included.Contains(member);
        }

        internal bool IsDeferLoaded(MemberInfo member)
        {
            return deferred.Contains(member);
        }

        internal List<LambdaExpression> GetAssociations(MemberInfo member)
        {
            List<LambdaExpression> list;
            // Returns null, not an empty list, when no operations are registered for the member.
            operations.TryGetValue(member, out list);
            return list;
        }

        private void AddOperation(MemberInfo member, LambdaExpression operation)
        {
            List<LambdaExpression> list;
            if (!operations.TryGetValue(member, out list))
            {
                list = new List<LambdaExpression>();
                operations.Add(member, list);
            }
            list.Add(operation);
        }

        /// <summary>
        /// Generic member types can be deferred only when they are IEnumerable&lt;&gt;,
        /// IList&lt;&gt; or EntityReference&lt;&gt;. Non-generic member types are accepted without
        /// a check.
        /// </summary>
        private void Defer(MemberInfo member)
        {
            var type = member.GetMemberType();
            if (type.IsGenericType)
            {
                var genTypeDef = type.GetGenericTypeDefinition();
                if (genTypeDef != typeof(IEnumerable<>) && genTypeDef != typeof(IList<>) && genTypeDef != typeof(EntityReference<>))
                {
                    throw new InvalidOperationException(string.Format("The member '{0}' cannot be deferred due to its type.", member));
                }
            }

            deferred.Add(member);
        }
    }
}
