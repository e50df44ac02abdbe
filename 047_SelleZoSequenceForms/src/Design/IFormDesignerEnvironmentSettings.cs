using SelleZo.Sequence.Forms.Core;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// Represents the form designer environment settings interface.
    /// </summary>
    public interface IFormDesignerEnvironmentSettings
    {
        /// <summary>Gets form view template's compatibility level.</summary>
        FormViewTemplateCompatibilityLevel CompatibilityLevel { get; }

        /// <summary>Gets the control templates virtual path.</summary>
        string ControlTemplatesVirtualPath { get; }

        /// <summary>Gets the model provider control type.</summary>
        Type DataSourceControlType { get; }

        /// <summary>Gets the control tag prefix.</summary>
        string ControlTagPrefix { get; }

        /// <summary>Gets the data source control tag name.</summary>
        string DataSourceControlTagName { get; }

        /// <summary>Gets the list of designer extension factories.</summary>
        IList<IFormDocumentDesignerExtensionFactory> Extensions { get; }
    }
}
