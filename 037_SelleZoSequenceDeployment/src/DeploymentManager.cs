using System;
using System.Linq;
using SelleZo.Sequence.Runtime;
using System.Xml;
using System.Xml.XPath;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment
{
    abstract class DeploymentManager<TService, TDefinition, TExportDefinition, TImportDefinition, TImportType>
    {
        #region Constructors

        /// <summary>
        /// Init runs from this constructor before any derived constructor body, so an override must
        /// not rely on fields a subclass sets in its own constructor.
        /// </summary>
        internal DeploymentManager(TService service)
        {
            Guard.ArgumentNotNull("service", service);
            this.Service = service;
            this.Init();
        }

        #endregion

        #region External Properties

        protected TService Service { get; private set; }

        #endregion

        #region Internal Properties

        internal TDefinition Definition { get; set; }

        #endregion

        #region Protected Properties

        protected int CountProcessedItems { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Hook for derived managers; called once from the base constructor after Service is set.
        /// </summary>
        protected virtual void Init()
        {
        }

        #endregion

        #region Main Methods

        /// <summary>
        /// Implementations should raise ExportStarted and ExportCompleted, and on failure raise
        /// ExportCompleted with a failure status before rethrowing.
        /// </summary>
        internal abstract void Export(DeploymentPackage package, TExportDefinition definition);

        internal abstract void Import(DeploymentPackage package, TImportDefinition definition);

        /// <summary>
        /// Writes this manager's section of the objects list that later drives GetItemsToImport;
        /// writing nothing means the manager offers no items.
        /// </summary>
        internal abstract void CreateDeploymentItemsList(XmlWriter writer, DeploymentPackage package, TImportType importType);

        #endregion

        #region Events

        /// <summary>
        /// Occurs when an export activity starts.
        /// </summary>
        internal event EventHandler<DeploymentProcessManagerEventArgs> ExportStarted;

        /// <summary>
        /// Occurs when an export activity completes
        /// </summary>
        internal event EventHandler<DeploymentProcessManagerEventArgs> ExportCompleted;

        /// <summary>
        /// Occurs when an import activity starts.
        /// </summary>
        internal event EventHandler<DeploymentProcessManagerEventArgs> ImportStarted;

        /// <summary>
        /// Occurs when an import activity completes.
        /// </summary>
        internal event EventHandler<DeploymentProcessManagerEventArgs> ImportCompleted;

        /// <summary>
        /// Occurs when an item is being exported.
        /// </summary>
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemExporting;

        /// <summary>
        /// Occurs when an item has been exported.
        /// </summary>
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemExported;

        /// <summary>
        /// Occurs when an item has been imported.
        /// </summary>
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemImported;
        /// <summary>
        /// Raised before an imported item is stored, so a handler sees the item before the write
        /// that may fail.
        /// </summary>
        internal event EventHandler<DeploymentProcessItemEventArgs> ItemImporting;

        /// <summary>
        /// Raises the <see cref="ExportStarted"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessManagerEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnExportStarted(DeploymentProcessManagerEventArgs e)
        {
            // The null check and the call read the field twice, so a handler removed on another
            // thread between them can still cause a null reference.
            if (ExportStarted != null)
            {
                ExportStarted(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ExportCompleted"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessManagerEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnExportCompleted(DeploymentProcessManagerEventArgs e)
        {
            if (ExportCompleted != null)
            {
                ExportCompleted(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ImportStarted"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessManagerEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnImportStarted(DeploymentProcessManagerEventArgs e)
        {
            if (ImportStarted != null)
            {
                ImportStarted(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ImportCompleted"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessManagerEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnImportCompleted(DeploymentProcessManagerEventArgs e)
        {
            if (ImportCompleted != null)
            {
                ImportCompleted(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemExporting"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessItemEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnItemExporting(DeploymentProcessItemEventArgs e)
        {
            if (ItemExporting != null)
            {
                ItemExporting(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemExported"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessItemEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnItemExported(DeploymentProcessItemEventArgs e)
        {
            if (ItemExported != null)
            {
                ItemExported(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemImporting"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessItemEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnItemImporting(DeploymentProcessItemEventArgs e)
        {
            if (ItemImporting != null)
            {
                ItemImporting(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ItemImported"/> event.
        /// </summary>
        /// <param name="e">
        /// A <see cref="DeploymentProcessItemEventArgs"/> that contains the event data.
        /// </param>
        protected virtual void OnItemImported(DeploymentProcessItemEventArgs e)
        {
            if (ItemImported != null)
            {
                ItemImported(this, e);
            }
        }

        #endregion

        #region Protected Methods

        protected XPathNodeIterator GetItemsToImport(XPathDocument objectsList, string sectionName)
        {
            return this.GetItemsToImport(objectsList, sectionName, false);
        }

        /// <summary>
        /// Selects every element at any depth under the named section whose remove attribute equals
        /// removed.ToString(), which is "True" or "False" with a capital letter, so the list must
        /// use that spelling. The section name is put into the expression unescaped, so a name
        /// containing an apostrophe breaks the query.
        /// </summary>
        protected virtual XPathNodeIterator GetItemsToImport(XPathDocument objectsList, string sectionName, bool removed)
        {
            string objectsSelectExpression = String.Format("/{0}/{1}[@{2} = '{3}']//*[@remove = '{4}']",
                Rs.XmlElementObjectsList, Rs.XmlElementSection, Rs.XmlAttributeName, sectionName, removed.ToString());

            var xpathIterator = objectsList.CreateNavigator().Select(objectsSelectExpression);

            return xpathIterator;
        }

        protected abstract void SelectImportItems(XmlWriter writer, DeploymentPackage package, TImportDefinition definition);

        #endregion

    }

    // The workflow managers' base: the manager above over the workflow deployment service and its
    // definitions. The data stream managers' base (Analytics.DeploymentManagers.DeploymentManager) is the
    // same manager over the data stream ones.
    abstract class DeploymentManager : DeploymentManager<DeploymentService, DeploymentDefinition, ExportDefinitions, ImportDefinitions, ImportType>
    {
        internal DeploymentManager(DeploymentService service)
            : base(service)
        {
        }
    }
}
