namespace SelleZo.Sequence.Design.Properties {
    // The designer's business calendar texts (Properties.Rs): the keys are the ones the calendar pages read, the
    // English texts are in SelleZo.Sequence.Design.Properties.Rs.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Rs {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Rs() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SelleZo.Sequence.Design.Properties.Rs", typeof(Rs).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string AddExceptionRule {
            get {
                return ResourceManager.GetString("AddExceptionRule", resourceCulture);
            }
        }

        internal static string BusinessCalendarExceptionRule {
            get {
                return ResourceManager.GetString("BusinessCalendarExceptionRule", resourceCulture);
            }
        }

        internal static string CalendarTheRuleNameIsEmpty {
            get {
                return ResourceManager.GetString("CalendarTheRuleNameIsEmpty", resourceCulture);
            }
        }

        internal static string CalendarTheStartDateShouldBeLessOrEqualThanEndDate {
            get {
                return ResourceManager.GetString("CalendarTheStartDateShouldBeLessOrEqualThanEndDate", resourceCulture);
            }
        }

        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        internal static string DeleteConfirm {
            get {
                return ResourceManager.GetString("DeleteConfirm", resourceCulture);
            }
        }

        internal static string End {
            get {
                return ResourceManager.GetString("End", resourceCulture);
            }
        }

        internal static string ExceptionRules {
            get {
                return ResourceManager.GetString("ExceptionRules", resourceCulture);
            }
        }

        internal static string NoExceptionRules {
            get {
                return ResourceManager.GetString("NoExceptionRules", resourceCulture);
            }
        }

        internal static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        internal static string Start {
            get {
                return ResourceManager.GetString("Start", resourceCulture);
            }
        }
    }
}
