/*
 * Declares binding contracts and the visual definition editor contract; each bindable item carries
 * a key, an SqExpression value and a data type; the editor raises QueryChanged and PropertyChanged
 * and tracks the selected query, assignments and state.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.DataStreams.Design.Views.Visuals
{
    interface IAssignmentBinder : IBindable
    {
        ParameterFilterAssignment Assignment { get; set; }
    }

    interface IBindable
    {
        string BindingKey { get; set; }

        SelleZo.Sequence.Expressions.SqExpression BindingValue { get; set; }

        ParameterDataType BindingDataType { get; set; }
    }

    /// <summary>
    /// T is limited to Parameter or a subtype; the typed Parameter is read-only while the binding
    /// members stay settable.
    /// </summary>
    interface IParameterBinder<T> : IBindable
        where T : Parameter
    {
        T Parameter { get; }
    }

    interface IVisualDefinitionEditor
    {
        event EventHandler QueryChanged;

        event EventHandler PropertyChanged;

        string SelectedQueryName { get; set; }

        IVisualFormatterEditor VisualFormatterEditor { get; }

        IVisualKpiEditor VisualKpiEditor { get; }

        List<ParameterFilterAssignment> Assignments { get; set; }

        IDictionary State { get; }

        /// <summary>
        /// The formatter and KPI editors are read-only properties, so these methods are how they
        /// get assigned.
        /// </summary>
        void SetVisualFormatterEditor(IVisualFormatterEditor editor);

        void SetVisualKpiEditor(IVisualKpiEditor editor);

        void NotifyVisualPropertyChanged();
    }
}
