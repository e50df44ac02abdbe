/*
 * Holds assembly-qualified type names as string constants, so designer, editor and controller
 * factory types can be named by string. Each full string carries the type name, assembly name,
 * version, culture and public key token, the form that .NET type resolution by name accepts. For
 * the strong-named entries, the version and token in the string must match the deployed assembly
 * or the type will not load. The class only groups constants and cannot be created.
 */
namespace SelleZo.Sequence.HotOperations.ComponentModel
{
    internal class Cm
    {
        /// <summary>
        /// These first four types are resolved from the SelleZo.Sequence.Extensions.Design
        /// assembly.
        /// </summary>
        internal const string FormActivityDesigner = "SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string FormActivityWebDesigner = "SelleZo.Sequence.Design.Web.UI.Forms.Activities.FormActivityWebDesigner, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string ActivityEntityDataModelWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.ActivityEntityDataModelWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string ActivityFormTemplateWebUITypeEditor = "SelleZo.Sequence.Design.Web.UI.Editors.ActivityFormTemplateWebUITypeEditor, SelleZo.Sequence.Extensions.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// These four types are resolved from the SelleZo.Sequence.HotOperations.Design assembly.
        /// </summary>
        internal const string DynamicTaskActivityRolesWebUITypeEditor = "SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityRolesWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DynamicTaskActivityDueDateWebUITypeEditor = "SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityDueDateWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DynamicTaskActivityWebUITypeEditor = "SelleZo.Sequence.HotOperations.Design.Web.UI.Editors.DynamicTaskActivityWebUITypeEditor, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string HotOperationSolutionDesigner = "SelleZo.Sequence.HotOperations.Design.Web.HotOperationSolutionDesigner, SelleZo.Sequence.HotOperations.Design, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// This name has no assembly part, only the namespace and type name, unlike every other
        /// constant here.
        /// </summary>
        internal const string ControllerFactoryBuilder = "SelleZo.Sequence.Client.Controllers.IControllerFactoryBuilder";
        /// <summary>
        /// These two types are resolved from the SelleZo.Sequence.HotOperations.Client assembly.
        /// </summary>
        internal const string HotOperationSolutionControllerFactoryBuilder = "SelleZo.Sequence.HotOperations.Client.Controllers.HotOperationSolutionControllerFactoryBuilder, SelleZo.Sequence.HotOperations.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";
        internal const string DynamicTaskActivityControllerFactoryBuilder = "SelleZo.Sequence.HotOperations.Client.Controllers.DynamicTaskActivityControllerFactoryBuilder, SelleZo.Sequence.HotOperations.Client, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1";

        /// <summary>
        /// The private constructor keeps the class from being created; members are read through the
        /// type name.
        /// </summary>
        private Cm()
        {
        }
    }
}
