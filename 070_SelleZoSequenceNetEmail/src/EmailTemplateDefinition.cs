using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Expressions.Compilation;
using SelleZo.Sequence.Net.Email.Resources;
using SelleZo.Sequence.Net.Email.Utility;
using SelleZo.Sequence.Runtime;
using ComponentModel = System.ComponentModel;

namespace SelleZo.Sequence.Net.Email
{
    /// <summary>
    /// Represents an email html template, that can be used in the <see cref="EmailMessage"/>
    /// </summary>
    [global::System.Serializable()]
    public sealed class EmailTemplateDefinition : ISystemDefinitionObject, ICloneable
    {
        #region fields
        private Guid id;
        private string name;
        private string template;
        private bool isReadOnly;
        private bool isLoading;
        private EmailTemplateInvoker templateInvoker;

        /// <summary>
        /// Identifies the system data source whose first table holds the template rows.
        /// </summary>
        internal static readonly Guid TableDataSourceGuid = new Guid("5E8EC0BF-CCD2-4CD5-B916-66557C35F694");

        #endregion
        #region Constructor

        /// <summary>
        /// Leaves name and template null and the definition modifiable; used with BeginLoad/EndLoad
        /// to fill it from a data row.
        /// </summary>
        internal EmailTemplateDefinition(Guid id)
        {
            this.id = id;
        }

        internal EmailTemplateDefinition(string name, string template)
            : this(System.Guid.NewGuid(), name, template)
        {
        }

        /// <summary>
        /// Definitions built with a full set of values start read-only; Clone is the way to get an
        /// editable copy.
        /// </summary>
        internal EmailTemplateDefinition(Guid id, string name, string template)
        {
            this.id = id;
            this.name = name;
            this.template = template;
            this.isReadOnly = true;
        }
        #endregion

        #region properties

        /// <summary>
        /// Gets the email template unique identifier.
        /// </summary>
        [DataBinding("fldGuid")]
        public Guid Id
        {
            get { return this.id; }
        }

        /// <summary>
        /// Gets or sets the email template descriptive name.
        /// </summary>
        [DataBinding("fldName")]
        public string Name
        {
            get { return this.name; }
            set
            {
                // Throws on a read-only definition unless a load is in progress.
                this.ValidateState();
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the email template as html.
        /// </summary>
        [DataBinding("fldTemplate")]
        public string Template
        {
            get { return this.template; }
            set
            {
                this.ValidateState();
                this.template = value;
                this.templateInvoker = null;
            }
        }

        internal EmailTemplateInvoker TemplateInvoker
        {
            get
            {
                // The invoker is built from the Template text current at first access; setting
                // Template discards it so the next access rebuilds it. Under a race, only one created
                // invoker is kept.
                LazyInitializer.EnsureInitialized(ref this.templateInvoker, () => new EmailTemplateInvoker(this.Template));
                return this.templateInvoker;
            }
        }
        /// <summary>
        /// Gets a value indicating whether the current definition is read-only or modifiable.
        /// </summary>
        public bool IsReadOnly => this.isReadOnly;

        #endregion

        #region ICloneable implementation

        /// <summary>
        /// Creates a new, modifiable <see cref="EmailTemplateDefinition"/> object that is a copy of the current <see cref="EmailTemplateDefinition"/>.
        /// </summary>
        /// <returns>
        /// A new, modifiable copy of the current <see cref="EmailTemplateDefinition"/>.
        /// </returns>
        public object Clone()
        {
            // Shallow copy: the clone shares the same cached invoker, if one was already built,
            // and keeps the same Id.
            var returnValue = this.MemberwiseClone();
            ((EmailTemplateDefinition)returnValue).SetReadOnly(false);
            return returnValue;
        }

        internal void SetReadOnly(bool readOnly)
        {
            this.isReadOnly = readOnly;
        }
        #endregion

        #region static methods
        #region static query methods

        #region static GetEmailTemplates method
        internal static IEnumerable<EmailTemplateDefinition> GetEmailTemplates(IServiceProvider provider)
        {
            IEnumerable<SystemDataRow> rows = GetEmailTemplateRows(provider);
            IList<EmailTemplateDefinition> result = new List<EmailTemplateDefinition>();

            if (rows != null)
            {
                // Ordered by name so callers get a stable, alphabetical list.
                foreach (var row in rows.OrderBy(r => r.Field<string>("fldName")))
                {
                    result.Add(DataRowToEmailTemplateDefinition(row));
                }
            }

            return result;
        }
        #endregion

        #region static GetEmailTemplate method

        /// <summary>
        /// Gets a email template by its unique identifier.
        /// </summary>
        /// <param name="provider">Service provider.</param>
        /// <param name="id">The unique identifier.</param>
        /// <returns>The email template instance.</returns>
        /// <exception cref="ItemDoesNotExistException">The email template with the specified id does not exist.</exception>
        public static EmailTemplateDefinition GetEmailTemplate(IServiceProvider provider, Guid id)
        {
            EmailTemplateDefinition returnValue;
            if (!TryGetEmailTemplate(provider, id, out returnValue))
            {
                throw ThrowUtil.ItemDoesNotExist(string.Format(CultureInfo.CurrentCulture, Rs.ExEmailTemplateNotFoundById, id));
            }

            return returnValue;
        }

        /// <summary>
        /// Tries to get a email template by its unique identifier.
        /// </summary>
        /// <param name="provider">Service provider.</param>
        /// <param name="id">The unique identifier.</param>
        /// <param name="template">Output parameter. The email template instance.</param>
        /// <returns><c>true</c> if the item was found; otherwise <c>false</c>.</returns>
        public static bool TryGetEmailTemplate(IServiceProvider provider, Guid id, out EmailTemplateDefinition template)
        {
            // Matches on the fldGuid column by exact Guid equality.
            return TryGetEmailTemplate(provider, "fldGuid", (Guid field) => { return field == id; }, out template);
        }

        /// <summary>
        /// Gets a email template by its name.
        /// </summary>
        /// <param name="provider">Service provider.</param>
        /// <param name="name">The email template name.</param>
        /// <returns>The email template instance.</returns>
        /// <exception cref="ItemDoesNotExistException">The email template with the specified name does not exist.</exception>
        public static EmailTemplateDefinition GetEmailTemplate(IServiceProvider provider, string name)
        {
            EmailTemplateDefinition returnValue;
            if (!TryGetEmailTemplate(provider, name, out returnValue))
            {
                throw ThrowUtil.ItemDoesNotExist(string.Format(CultureInfo.CurrentCulture, Rs.ExEmailTemplateNotFoundByName, name));
            }

            return returnValue;
        }

        /// <summary>
        /// Tries to get a email template by its name.
        /// </summary>
        /// <param name="provider">Service provider.</param>
        /// <param name="name">The email template name.</param>
        /// <param name="template">Output parameter. The email template instance.</param>
        /// <returns><c>true</c> if the item was found; otherwise <c>false</c>.</returns>
        public static bool TryGetEmailTemplate(IServiceProvider provider, string name, out EmailTemplateDefinition template)
        {
            // Name lookup ignores case, so "Welcome" and "WELCOME" find the same row; the first
            // matching row wins if names repeat.
            return TryGetEmailTemplate(provider, "fldName", (string field) => string.Compare(field, name, StringComparison.OrdinalIgnoreCase) == 0 , out template);
        }

        private static bool TryGetEmailTemplate<T>(IServiceProvider provider, string columnName, Func<T, bool> selectPredicate, out EmailTemplateDefinition connection)
        {
            connection = null;

            // Unlike GetEmailTemplates, there is no null check on the rows here; the first row
            // satisfying the predicate is used.
            SystemDataRow row = GetEmailTemplateRows(provider).FirstOrDefault((SystemDataRow dr) => selectPredicate.Invoke(dr.Field<T>(columnName)));
            if (row != null)
            {
                connection = DataRowToEmailTemplateDefinition(row);
                return true;
            }
            return false;
        }
        #endregion
        private static IEnumerable<SystemDataRow> GetEmailTemplateRows(IServiceProvider provider)
        {
            // Each missing link in the chain (service, data manager, table) raises its own
            // specific exception instead of returning empty.
            var workflowService = (IWorkflowDefinitionService)provider.GetService(typeof(IWorkflowDefinitionService));
            if(workflowService == null)
            {
                throw ThrowUtil.WorkflowDefinitionServiceRequired();
            }

            var dataManager = workflowService.DataManager;

            if (dataManager == null)
            {
                throw ThrowUtil.SystemDataManagerRequired();
            }

            var dataSet = dataManager.GetData(TableDataSourceGuid);

            if(dataSet == null || dataSet.Tables.Count == 0)
            {
                throw ThrowUtil.EmailTemplateDataTableRequired();
            }

            // OfType drops any row that is not a SystemDataRow, so plain DataRows in the table are
            // silently skipped.
            return dataSet.Tables[0].AsEnumerable().OfType<SystemDataRow>();
        }
        #endregion
        #endregion

        #region Loading methods
        internal void BeginLoad()
        {
            this.isLoading = true;
        }

        internal void EndLoad()
        {
            this.isLoading = false;
        }

        /// <summary>
        /// During loading the read-only check is bypassed so a row can populate a definition.
        /// </summary>
        private void ValidateState()
        {
            if (this.isLoading)
                return;

            if (this.IsReadOnly)
            {
                throw ThrowUtil.OperationOnReadOnlyItem();
            }
        }

        #endregion
        static EmailTemplateDefinition DataRowToEmailTemplateDefinition(System.Data.DataRow row)
        {
            return new EmailTemplateDefinition(row.Field<Guid>("fldGuid"),
                row.Field<string>("fldName"),
                row.Field<string>("fldTemplate")
                );
        }

        static EmailTemplateDefinition DataRowToEmailTemplateDefinition(SystemDataRow row)
        {
            // The definition is cached on the row's State, so each row yields one shared,
            // read-only object; double-checked under the row lock so concurrent callers create it
            // only once.
            var definition = (EmailTemplateDefinition)row.State;
            if (definition == null)
            {
                lock (row.SyncRoot)
                {
                    definition = (EmailTemplateDefinition)row.State;
                    if (definition == null)
                    {
                        definition = new EmailTemplateDefinition(row.Field<Guid>("fldGuid"));
                        definition.BeginLoad();
                        // Name goes through its setter, which is allowed only because BeginLoad
                        // was called; template is written to the field directly.
                        definition.Name = row.Field<string>("fldName");
                        definition.template = row.Field<string>("fldTemplate");
                        definition.EndLoad();
                        // Marked read-only only after loading so the cached, shared object cannot
                        // be edited by callers.
                        definition.SetReadOnly(true);
                        row.State = definition;
                    }
                }
            }
            return definition;
        }
    }
}
