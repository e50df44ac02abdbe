/*
 * Describes one view of a form template: its identity and alias, target technologies, active flag,
 * compatibility level, an untyped state dictionary, and a link back to its template.
 */
using System;
using System.Collections;

namespace SelleZo.Sequence.Forms.Core
{
    public interface IFormViewTemplate
    {
        Guid Id { get; }

        string Name { get; }

        string Alias { get; }

        FormViewTechnology[] SupportedTechnologies { get; }

        IFormTemplate FormTemplate { get; }

        bool IsActive { get; }

        FormViewTemplateCompatibilityLevel CompatibilityLevel { get; }

        IDictionary State { get; }
    }
}
