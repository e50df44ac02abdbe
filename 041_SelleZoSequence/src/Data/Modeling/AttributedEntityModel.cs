/*
 * Builds an entity model from a reflected context type. The default container is created first
 * because the workspace wrapper reads its namespace when constructed. Namespace resolution goes
 * through WeakEntityModelWorkspace, which answers local namespaces itself, maps 'ref' aliases
 * through EntityImportAttribute, makes the result absolute and then defers to the outer workspace.
 * XML annotations declared with EntityAnnotationAttribute are deserialized lazily for each
 * requested type and cached by EntityAnnotationManager behind a reader-writer lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.Caching;
using System.Threading;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.DataAnnotations;
using SelleZo.Sequence.Utility;
using System.Xml;
using System.Xml.Serialization;

namespace SelleZo.Sequence.Data.Modeling
{
	internal sealed class AttributedEntityModel : EntityModel
	{
		#region Class Members
		private class WeakEntityModelWorkspace : IEntityModelWorkspace
		{
			private AttributedEntityModel model;
			private IEntityModelWorkspace workspace;
			private EntityNamespace baseNs;

			public WeakEntityModelWorkspace(AttributedEntityModel model, IEntityModelWorkspace workspace)
			{
				this.model = model;
				this.workspace = workspace;

				this.baseNs = model.container.Namespace;
			}

			public EntityContainer GetContainer(EntityNamespace ns)
			{
				// Null, Self and the base namespace short-circuit to the default container, so
				// these resolve even when no outer workspace was supplied.
				if (ns == null || ns == EntityNamespace.Self || ns == baseNs)
					return model.DefaultContainer;

				if (this.workspace == null)
					throw new InvalidOperationException(string.Format("The namespace {0} can not be resolved.", ns));

				var anyNs = this.GetAbsoluteNamespace(ns);
				return this.workspace.GetContainer(anyNs);
			}

			private EntityNamespace GetAbsoluteNamespace(EntityNamespace ns)
			{
				EntityNamespace anyNs = null;

				// A 'ref' namespace names an import alias in its Container part. For example, a
				// Container of 'Sales' picks the first EntityImportAttribute whose Alias is
				// 'sales', with case ignored, and a missing alias throws.
				if (ns.Scheme == "ref")
				{
					foreach (EntityImportAttribute importAttr in model.contextType.GetAttributes(typeof(EntityImportAttribute)))
					{
						if (string.Compare(importAttr.Alias, ns.Container, StringComparison.OrdinalIgnoreCase) == 0)
						{
							anyNs = importAttr.Namespace;
							break;
						}
					}

					if (anyNs == null)
						throw new InvalidOperationException(string.Format("The aliased namespace import '{0}' was not found.", ns.Container));
				}
				else
					anyNs = ns;

				// Aliased and direct namespaces alike are made absolute against the base namespace
				// before the outer workspace sees them.
				return this.baseNs.MakeAbsolute(anyNs);
			}
		}

		private class EntityAnnotationManager
		{
			private Type contextType;
			private System.Threading.ReaderWriterLock rwlock;
			private Dictionary<Type, object> annotations;

			internal EntityAnnotationManager(Type contextType)
			{
				this.contextType = contextType;
			}

			internal T GetAnnotation<T>() where T : IXmlSerializable, new()
			{
				object xmlAnnotation = null;
				var type = typeof(T);

				// The dictionary and the lock are created lazily. CompareExchange only installs an
				// instance while the field is still null, so racing threads all end up using the
				// single winning instance.
				if (this.annotations == null)
					Interlocked.CompareExchange(ref this.annotations, new Dictionary<Type, object>(), null);

				if (this.rwlock == null)
					Interlocked.CompareExchange(ref this.rwlock, new System.Threading.ReaderWriterLock(), null);

				// This is a double-checked lookup. Cached hits are served under the read lock. The
				// write lock then rechecks, because another thread may have filled the entry
				// between releasing the read lock and acquiring the write lock.
				this.rwlock.AcquireReaderLock(Timeout.Infinite);
				try
				{
					if (this.annotations.TryGetValue(type, out xmlAnnotation))
						return (T)xmlAnnotation;
				}
				finally
				{
					this.rwlock.ReleaseReaderLock();
				}

				this.rwlock.AcquireWriterLock(Timeout.Infinite);
				try
				{
					if (!this.annotations.TryGetValue(type, out xmlAnnotation))
					{
						var serializer = new EntityAnnotationSerializer<T>();

						// Every annotation attribute whose name and namespace match the
						// serializer's root is deserialized, so when several match, the last one
						// with non-empty content wins. When none match, null is cached and the
						// attributes are not searched again.
						foreach (EntityAnnotationAttribute annotationAttr in this.contextType.GetCustomAttributes(typeof(EntityAnnotationAttribute), true))
						{
							if (annotationAttr.Name == serializer.Name && annotationAttr.Namespace == serializer.Namespace)
							{
								string xmlSource = annotationAttr.RawContent;
								if (!string.IsNullOrEmpty(xmlSource))
								{
									using (StringReader stringReader = new StringReader(xmlSource))
									using (XmlReader reader = XmlReader.Create(stringReader))
									{
										xmlAnnotation = serializer.Deserialize(reader);
									}
								}
							}
						}

						this.annotations[type] = xmlAnnotation;
					}
				}
				finally
				{
					this.rwlock.ReleaseWriterLock();
				}

				return (T)xmlAnnotation;
			}
		}

		private class EntityAnnotationSerializer<T>
			where T : IXmlSerializable, new()
		{
			private XmlRootAttribute xmlRootAttribute;

			internal EntityAnnotationSerializer()
			{
				var type = typeof(T);

				// The root element name falls back to the CLR type name when T has no XmlRoot or
				// leaves ElementName empty. For example, an unnamed class MyAnnotation matches
				// attributes named 'MyAnnotation'.
				this.xmlRootAttribute = type.GetAttribute<XmlRootAttribute>();
				if (this.xmlRootAttribute == null)
					this.xmlRootAttribute = new XmlRootAttribute();

				if (string.IsNullOrEmpty(this.xmlRootAttribute.ElementName))
					this.xmlRootAttribute.ElementName = type.Name;
			}

			internal string Name
			{
				get
				{
					return xmlRootAttribute.ElementName;
				}
			}

			internal string Namespace
			{
				get { return xmlRootAttribute.Namespace; }
			}

			internal T Deserialize(XmlReader reader)
			{
				T xmlAnnotation = new T();
				
				// A fresh reader is advanced once so that ReadXml starts on the first node rather
				// than before the document.
				if (reader.ReadState == ReadState.Initial)
					reader.Read();

				xmlAnnotation.ReadXml(reader);

				return xmlAnnotation;
			}
		}
		#endregion

		#region Private Fields

		private IReflectedType contextType;
		private EntityContextAttribute contextAttr;
		private IEntityModelWorkspace workspace;
		private AttributedEntityContainer container;
		private EntityAnnotationManager annotationManager;

		#endregion

		#region Constructors

		internal AttributedEntityModel(IReflectedType contextType, IEntityModelWorkspace workspace)
		{
			this.contextType = contextType;
			this.contextAttr = (EntityContextAttribute)this.contextType.GetAttribute(typeof(EntityContextAttribute));

			this.container = new AttributedEntityContainer(this, contextType);
			this.workspace = new WeakEntityModelWorkspace(this, workspace);
		}

		#endregion

		#region EntityModel Members

		public override Type ContextType
		{
			get { return this.contextType.UnderlyingType; }
		}

		public override EntityContainer DefaultContainer
		{
			get { return container; }
		}

		public override ReadOnlyCollection<EntityContainer> Containers
		{
			get
			{
				var list = new List<EntityContainer>();

				list.Add(DefaultContainer);
				// Each import with a non-empty alias is resolved from the address 'ref:' plus the
				// alias through GetContainer, which runs the alias lookup above; null results are
				// dropped from the list.
				foreach (EntityImportAttribute imp in this.ContextType.GetCustomAttributes(typeof(EntityImportAttribute), true))
				{
					if (!string.IsNullOrEmpty(imp.Alias))
					{
						var addr = "ref:" + imp.Alias;
						var ec = this.GetContainer(addr);

						if (ec != null)
							list.Add(ec);
					}
				}

				return list.AsReadOnly();
			}
		}

		public override EntityContainer GetContainer(EntityNamespace ns)
		{
			return this.workspace.GetContainer(ns);
		}

		public override T GetAnnotation<T>()
		{
			// The annotation manager is created on the first request using the same
			// CompareExchange pattern, bound to the context's CLR type.
			if (annotationManager == null)
				Interlocked.CompareExchange(ref annotationManager, new EntityAnnotationManager(ContextType), null);

			return annotationManager.GetAnnotation<T>();
		}
		#endregion
	}
}
