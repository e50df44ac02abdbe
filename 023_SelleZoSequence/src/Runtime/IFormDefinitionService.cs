/*
 * Declares form access in layers. An internal cache offers typed lookups, and a definition service
 * offers untyped and generic lookups. A design service adds and deletes forms and opens edit
 * contexts. The disposable edit context validates and submits changes to the form or its data
 * tables, as the submit flags select.
 */
namespace SelleZo.Sequence.Runtime
{
    using SelleZo.Sequence.Forms;
    using System;

    /// <summary>
    /// Takes a form id and a System.Type, the same arguments as the untyped lookup on
    /// IFormDefinitionService.
    /// </summary>
    internal interface IFormDefinitionCacheService
    {
        StandaloneForm GetForm(Guid formId, System.Type formType);
        Boolean TryGetForm(Guid formId, System.Type formType, out StandaloneForm form);
    }

    public interface IFormDefinitionService
    {
        StandaloneForm GetForm(Guid formId, System.Type formType);
        Boolean TryGetForm(Guid workflowId, System.Type formType, out StandaloneForm workflow);
        /// <summary>
        /// The generic overloads require T to derive from StandaloneForm and to have a public
        /// parameterless constructor.
        /// </summary>
        T GetForm<T>(Guid formId) where T : StandaloneForm, new();
        Boolean TryGetForm<T>(Guid workflowId, out T workflow) where T : StandaloneForm, new();
    }

    public interface IFormDesignService
    {
        T GetForm<T>(Guid formId) where T : StandaloneForm, new();
        Boolean TryGetForm<T>(Guid formId, out T form) where T : StandaloneForm, new();
        void AddForm<T>(T form) where T : StandaloneForm, new();
        void DeleteForm<T>(T form) where T : StandaloneForm, new();
        /// <summary>
        /// An edit context can be requested for a whole form or from a single FormField.
        /// </summary>
        IFormEditContext<T> RequestEditContext<T>(T form) where T : StandaloneForm, new();
        IFormEditContext<T> RequestEditContext<T>(FormField field) where T : StandaloneForm, new();
    }

    /// <summary>
    /// Being IDisposable, each context must be disposed once the caller is done with it.
    /// </summary>
    public interface IFormEditContext<T> : IDisposable where T : StandaloneForm
    {
        T Form { get; }
        FormField Field { get; }
        void Validate();
        void SubmitChanges();
        /// <summary>
        /// The overload without options and the one taking FormEditContextSubmitOptions let a
        /// caller choose what gets submitted.
        /// </summary>
        void SubmitChanges(FormEditContextSubmitOptions options);
    }

    [Flags]
    public enum FormEditContextSubmitOptions
    {
        DefinitionOnly = 1,
        DataTablesOnly = 2,
        /// <summary>
        /// Combines both flags: 1 | 2 gives 3.
        /// </summary>
        All = DefinitionOnly | DataTablesOnly
    }
}
