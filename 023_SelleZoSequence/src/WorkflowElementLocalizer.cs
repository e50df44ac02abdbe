/*
 * Resolves a workflow element's property value from the current localization context and falls
 * back to the element's own value. On first use under a context, Initialize walks up the Parent
 * links to the nearest element whose type has LocalizationProviderAttribute, which may be the
 * owner itself. It records the LocalId path below that element, which produces the same keys as
 * WorkflowElementLocalizationMap. Get then asks LocalizationContext.Current for the translation
 * using that root and key. It returns strings directly, turns strings into expressions through a
 * per-culture cache, and converts other resource types with a TypeConverter. Initialization and
 * the expression cache share a single lock object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Globalization;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    internal sealed class WorkflowElementLocalizer
    {
        #region Fields

        /// <summary>
        /// Joins path segments and property names into resource keys.
        /// WorkflowElementLocalizationMap uses the same separator, so the keys built on both sides
        /// match.
        /// </summary>
        internal static readonly char ResourceKeySeparator = '_';
        private WorkflowElement owner;

        // Extra optimitazion data.
        private WorkflowElement localizationRoot;
        /// <summary>
        /// For example "a_b" for element b under a under the localization root; empty when the
        /// owner is the root itself.
        /// </summary>
        private string uid; // unique id based on path.
        /// <summary>
        /// Set only after Initialize returns, inside the lock, so concurrent first callers run
        /// Initialize once.
        /// </summary>
        private bool initialized;

        /// <summary>
        /// Created lazily by EnsureLocalizedExpressions, holding parsed expressions keyed by
        /// property name and UI culture name.
        /// </summary>
        private IDictionary<string, SqExpression> localizedExpressions;
        private object lockObject;

        #endregion

        #region Constructors

        internal WorkflowElementLocalizer(WorkflowElement owner)
        {
            Guard.ArgumentNotNull("owner", owner);

            this.owner = owner;
            this.lockObject = new object();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Without a current LocalizationContext, nothing is initialized and the owner's own value
        /// is returned. A translation is used only if it is a string for a string or SqExpression
        /// target, or if a TypeConverter can convert it to T; otherwise the owner's value wins.
        /// </summary>
        public T Get<T>(string propertyName)
        {
            if (LocalizationContext.Current != null)
            {
                // Acquire Lock
                if (!initialized)
                {
                    lock (this.lockObject)
                    {
                        if (!initialized)
                        {
                            Initialize();
                            initialized = true;
                        }
                    }
                }

                // If localization root, then there are translations for this workflow element.
                if (localizationRoot != null)
                {
                    // With uid "a_b" and property "Title" the key is "a_b_Title"; at the root it
                    // is just "Title".
                    string propertyKey = uid.Length == 0 ? propertyName :
                        uid + ResourceKeySeparator + propertyName;

                    // Try get ObjectValue.
                    object propertyValue = LocalizationContext.Current.GetObject(localizationRoot, propertyKey);
                    // A null result means there is no translation for this key, so control falls
                    // through to the owner's value.
                    if (propertyValue != null)
                    {
                        Type resourceType = propertyValue.GetType();
                        Type propType = typeof(T);

                        // Handle expression cases.
                        if (resourceType == typeof(string))
                        {
                            if (propType == typeof(string))
                            {
                                return (T)propertyValue;
                            }
                            else if (propType == typeof(SqExpression))
                            {
                                // The cache is created before TryGetLocalizedExpression, which
                                // reads it without a null check.
                                EnsureLocalizedExpressions();
                                SqExpression localizedExpression;
                                // When no expression can be built, control drops to the
                                // TypeConverter path for the string, and from there to the owner's
                                // value.
                                if (TryGetLocalizedExpression(propertyName,
                                    (string)propertyValue, out localizedExpression))
                                {
                                    return (T)(object)localizedExpression;
                                }
                            }
                        }

                        // Reached for non-string resources, and for strings whose target type is
                        // neither string nor a buildable SqExpression.
                        TypeConverter typeConverter = TypeDescriptor.GetConverter(resourceType);
                        if (typeConverter.CanConvertTo(propType))
                        {
                            return (T)typeConverter.ConvertTo(propertyValue, propType);
                        }
                    }
                }
            }
            // Return value from main resource.
            return owner.Get<T>(propertyName);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Walks from the owner toward the top of the tree. Trace for owner b, parent a,
        /// grandparent R with the attribute: after b the path is "b", after a it is "a_b", and at R
        /// localizationRoot becomes R and uid becomes "a_b". If no element on the way has the
        /// attribute, localizationRoot stays null and Get never reads uid.
        /// </summary>
        private void Initialize()
        {
            // Iterate through root.
            WorkflowElement element = owner;
            string localUid = string.Empty;
            do
            {
                // If LocalizationProviderAttribute found, then this is localization Root.
                if (Attribute.IsDefined(element.GetType(), typeof(LocalizationProviderAttribute), true))
                {
                    this.localizationRoot = element;
                    this.uid = localUid;
                    break;
                }

                if (localUid.Length > 0)
                {
                    localUid = element.LocalId + ResourceKeySeparator + localUid;
                }
                else
                {
                    localUid = element.LocalId;
                }

                element = element.Parent;
            } while (element != null);
        }

        /// <summary>
        /// Double-checked creation, so concurrent first callers share one dictionary.
        /// </summary>
        private void EnsureLocalizedExpressions()
        {
            if (this.localizedExpressions == null)
            {
                lock (this.lockObject)
                {
                    if (this.localizedExpressions == null)
                    {
                        this.localizedExpressions = new Dictionary<string, SqExpression>();
                    }
                }
            }
        }

        /// <summary>
        /// The key adds the UI culture name, for example "Condition:fr-FR", so each culture gets
        /// its own entry. The resource text is parsed only when the owner's own value is an
        /// UnParsedExpression whose format is not Object; it is parsed in that same format and then
        /// cached. Otherwise false is returned and nothing is cached, so the same check repeats on
        /// the next call.
        /// </summary>
        private bool TryGetLocalizedExpression(string propertyName, string resourceValue, out SqExpression localizedExpression)
        {
            string key = propertyName + ":" + GlobalizationInfo.Current.UICulture.Name;
            if (!this.localizedExpressions.TryGetValue(key, out localizedExpression))
            {
                lock (this.lockObject)
                {
                    if (!this.localizedExpressions.TryGetValue(key, out localizedExpression))
                    {
                        SqExpression originalExpression = owner.Get<SqExpression>(propertyName);
                        if (originalExpression is UnParsedExpression)
                        {
                            UnParsedExpression unparsed = (UnParsedExpression)originalExpression;
                            if (unparsed.Format != SqExpressionFormat.Object)
                            {
                                localizedExpression = SqExpression.Create(resourceValue, unparsed.Format);
                                this.localizedExpressions.Add(key, localizedExpression);
                                return true;
                            }
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
