/*
 * A sealed, serializable collection of BusinessRule items owned by a BusinessRuleExpression.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
namespace SelleZo.Sequence.Expressions
{
	[Serializable]
	public sealed class BusinessRuleCollection : WorkflowElementCollection<BusinessRule>
	{		
		#region Constructors

		public BusinessRuleCollection(string qualifiedName, BusinessRuleExpression owner)
			: base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Deserialization constructor that rebuilds the collection from SerializationInfo through
        /// the base class.
        /// </summary>
        private BusinessRuleCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
		#endregion

		/// <summary>
		/// Backing storage is a new, empty List, so a collection holds no rules until some are
		/// added.
		/// </summary>
		protected override ICollection<BusinessRule> LoadItems()
		{
			return new List<BusinessRule>();
		}
	}
}
