/*
 * Process-wide cache that builds one schema per Type and hands out the same instance on later
 * requests, keeping attribute and element schemas in separate dictionaries. All access goes
 * through static methods on a single private instance, and each lookup-or-create runs under a
 * lock.
 */
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design.Intellisense
{
    internal sealed class TypeSchemaCache
    {
        #region Fields

        private static TypeSchemaCache instance = new TypeSchemaCache();

        private Dictionary<Type, AttributeTypeSchema> attributeTypes = new Dictionary<Type, AttributeTypeSchema>();
        private Dictionary<Type, ElementTypeSchema> elementTypes = new Dictionary<Type, ElementTypeSchema>();
        /// <summary>
        /// Kept apart from the dictionary: GetAttributeTypeSchema(typeof(string)) builds and caches
        /// a different instance.
        /// </summary>
        private AttributeTypeSchema stringAttributeTypeSchema = new AttributeTypeSchema(typeof(string));
        private object attributeTypesLock = new object();
        private object elementTypesLock = new object();

        #endregion

        #region Constructors

        private TypeSchemaCache()
        {            
        }

        #endregion

        #region Properties

        internal static AttributeTypeSchema StringAttributeTypeSchema
        {
            get { return instance.stringAttributeTypeSchema; }
        }
    
        #endregion

        #region Methods

        internal static AttributeTypeSchema GetAttributeTypeSchema(Type type)
        {
            return instance.GetOrCreateAttributeTypeSchema(type);
        }

        internal static ElementTypeSchema GetElementTypeSchema(Type type)
        {
            return instance.GetOrCreateElementTypeSchema(type);
        }

        private AttributeTypeSchema GetOrCreateAttributeTypeSchema(Type type)
        {
            AttributeTypeSchema schema;
            // The Dictionary is read only under the lock, so no thread reads it while another
            // writes to it.
            lock (attributeTypesLock)
            {
                if (!attributeTypes.TryGetValue(type, out schema))
                {
                    schema = new AttributeTypeSchema(type);
                    // Add throws on a duplicate key; the check under the lock prevents that.
                    attributeTypes.Add(type, schema);
                }
            }
            return schema;
        }

        private ElementTypeSchema GetOrCreateElementTypeSchema(Type type)
        {
            ElementTypeSchema schema;
            lock (attributeTypesLock)
            {
                if (!elementTypes.TryGetValue(type, out schema))
                {
                    schema = new ElementTypeSchema(type);
                    // The schema is stored before Init runs, so a request for the same type made
                    // during Init on the same thread re-enters the lock and gets this schema
                    // instead of building another.
                    elementTypes.Add(type, schema);
                    // Init runs under the lock, so other threads asking for any element schema
                    // wait until it finishes.
                    schema.Init();
                }
            }
            return schema;
        }
        #endregion
    }
}
