namespace SelleZo.Sequence.Forms {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Rs {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Rs() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SelleZo.Sequence.Forms.Rs", typeof(Rs).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string CmActivityBehaviorCategory {
            get {
                return ResourceManager.GetString("CmActivityBehaviorCategory", resourceCulture);
            }
        }

        internal static string CmFormActivityDataModelDisplayName {
            get {
                return ResourceManager.GetString("CmFormActivityDataModelDisplayName", resourceCulture);
            }
        }

        internal static string CmFormActivityDescription {
            get {
                return ResourceManager.GetString("CmFormActivityDescription", resourceCulture);
            }
        }

        internal static string CmFormActivityDisplayName {
            get {
                return ResourceManager.GetString("CmFormActivityDisplayName", resourceCulture);
            }
        }

        internal static string CmFormActivityFormTemplateDisplayName {
            get {
                return ResourceManager.GetString("CmFormActivityFormTemplateDisplayName", resourceCulture);
            }
        }

        internal static string CmFormActivityTabsDisplayName {
            get {
                return ResourceManager.GetString("CmFormActivityTabsDisplayName", resourceCulture);
            }
        }

        internal static string CmFormCategory {
            get {
                return ResourceManager.GetString("CmFormCategory", resourceCulture);
            }
        }

        internal static string CmFormViewTemplateCompatibilityLevel {
            get {
                return ResourceManager.GetString("CmFormViewTemplateCompatibilityLevel", resourceCulture);
            }
        }

        internal static string CmFormViewTemplateGeneralCategory {
            get {
                return ResourceManager.GetString("CmFormViewTemplateGeneralCategory", resourceCulture);
            }
        }

        internal static string CmFormViewTemplateNameDisplayName {
            get {
                return ResourceManager.GetString("CmFormViewTemplateNameDisplayName", resourceCulture);
            }
        }

        internal static string CmHumanActivitiesSection {
            get {
                return ResourceManager.GetString("CmHumanActivitiesSection", resourceCulture);
            }
        }

        internal static string CmMessageDefaultSubject {
            get {
                return ResourceManager.GetString("CmMessageDefaultSubject", resourceCulture);
            }
        }

        internal static string CmMessageDefaultTaskBody {
            get {
                return ResourceManager.GetString("CmMessageDefaultTaskBody", resourceCulture);
            }
        }

        internal static string CmTaskActivityDescription {
            get {
                return ResourceManager.GetString("CmTaskActivityDescription", resourceCulture);
            }
        }

        internal static string CmTaskActivityDisplayName {
            get {
                return ResourceManager.GetString("CmTaskActivityDisplayName", resourceCulture);
            }
        }

        internal static string CmTaskActivityInstancing {
            get {
                return ResourceManager.GetString("CmTaskActivityInstancing", resourceCulture);
            }
        }

        internal static string CmTaskActivityInstancingMultipleInstancing {
            get {
                return ResourceManager.GetString("CmTaskActivityInstancingMultipleInstancing", resourceCulture);
            }
        }

        internal static string CmTaskActivityInstancingSingleInstancing {
            get {
                return ResourceManager.GetString("CmTaskActivityInstancingSingleInstancing", resourceCulture);
            }
        }

        internal static string CmTaskActivityTask {
            get {
                return ResourceManager.GetString("CmTaskActivityTask", resourceCulture);
            }
        }

        internal static string ExArgumentIsPositive {
            get {
                return ResourceManager.GetString("ExArgumentIsPositive", resourceCulture);
            }
        }

        internal static string ExArgumentMustBeOfType {
            get {
                return ResourceManager.GetString("ExArgumentMustBeOfType", resourceCulture);
            }
        }

        internal static string ExArgumentMustNotBeEmpty {
            get {
                return ResourceManager.GetString("ExArgumentMustNotBeEmpty", resourceCulture);
            }
        }

        internal static string ExArgumentTypesAreNotAssignable {
            get {
                return ResourceManager.GetString("ExArgumentTypesAreNotAssignable", resourceCulture);
            }
        }

        internal static string ExCommonOperationOnReadOnlyItem {
            get {
                return ResourceManager.GetString("ExCommonOperationOnReadOnlyItem", resourceCulture);
            }
        }

        internal static string ExDataContextManagerDoesNotBelongToActivityInstance {
            get {
                return ResourceManager.GetString("ExDataContextManagerDoesNotBelongToActivityInstance", resourceCulture);
            }
        }

        internal static string ExDataContextManagerDoesNotBelongToTaskInstance {
            get {
                return ResourceManager.GetString("ExDataContextManagerDoesNotBelongToTaskInstance", resourceCulture);
            }
        }

        internal static string ExDataContextManagerSubmitChangesCanNotBeCalledDirectly {
            get {
                return ResourceManager.GetString("ExDataContextManagerSubmitChangesCanNotBeCalledDirectly", resourceCulture);
            }
        }

        internal static string ExFormControlSkinCanBeSetInOrBeforeInitEvent {
            get {
                return ResourceManager.GetString("ExFormControlSkinCanBeSetInOrBeforeInitEvent", resourceCulture);
            }
        }

        internal static string ExFormLoaderControlCanNotHaveChildrenOfType {
            get {
                return ResourceManager.GetString("ExFormLoaderControlCanNotHaveChildrenOfType", resourceCulture);
            }
        }

        internal static string ExOperationOnCompletedActivityInstance {
            get {
                return ResourceManager.GetString("ExOperationOnCompletedActivityInstance", resourceCulture);
            }
        }

        internal static string ExTaskInstanceDoesNotBelongToActivityInstance {
            get {
                return ResourceManager.GetString("ExTaskInstanceDoesNotBelongToActivityInstance", resourceCulture);
            }
        }

        internal static string ExTaskInstanceDoesNotExist {
            get {
                return ResourceManager.GetString("ExTaskInstanceDoesNotExist", resourceCulture);
            }
        }

        internal static string FormViewTemplateCompatibilityLevelV7 {
            get {
                return ResourceManager.GetString("FormViewTemplateCompatibilityLevelV7", resourceCulture);
            }
        }

        internal static string FormViewTemplateCompatibilityLevelV8 {
            get {
                return ResourceManager.GetString("FormViewTemplateCompatibilityLevelV8", resourceCulture);
            }
        }

        internal static string TraceCreatingMessageInstances {
            get {
                return ResourceManager.GetString("TraceCreatingMessageInstances", resourceCulture);
            }
        }
    }
}
