/*
 * Holds the markup editor settings and reports each change through the FormDesignerOptions that
 * owns it. A setter raises a notification only when the value actually changes. The reported name
 * is prefixed with "MarkupOptions." so it reads as a path from the owner. Until SetParent is
 * called, changes are stored but not reported.
 */
namespace SelleZo.Sequence.Forms.Design {
    
    public sealed class FormDesignerMarkupOptions {

        private FormDesignerOptions parent;

        private bool highlightCurrentLine;
        private bool highlightMatchingTag;
        private bool showLineNumbers;
        private bool insertAttributeValueQuotesWhenTyping;
        private bool autoCompleteEnabled;
        private bool autoListMembers;
        private string font;
        private double fontSize;

        /// <summary>
        /// Defaults: every editor feature switched on, and Consolas at size 10.
        /// </summary>
        public FormDesignerMarkupOptions() {
            highlightCurrentLine = true;
            highlightMatchingTag = true;
            showLineNumbers = true;
            insertAttributeValueQuotesWhenTyping = true;
            autoCompleteEnabled = true;
            autoListMembers = true;
            font = "Consolas";
            fontSize = 10;
        }

        public bool HighlightCurrentLine {
            get {
                return highlightCurrentLine;
            }
            set {
                if (highlightCurrentLine != value) {
                    highlightCurrentLine = value;
                    OnPropertyChanged("HighlightCurrentLine");
                }
            }
        }

        public bool HighlightMatchingTag {
            get {
                return highlightMatchingTag;
            }
            set {
                if (highlightMatchingTag != value) {
                    highlightMatchingTag = value;
                    OnPropertyChanged("HighlightMatchingTag");
                }
            }
        }

        public bool ShowLineNumbers {
            get {
                return showLineNumbers;
            }
            set {
                // Setting the current value again is silent. Changing ShowLineNumbers from true to
                // false reports "MarkupOptions.ShowLineNumbers"; setting false again reports
                // nothing.
                if (showLineNumbers != value) {
                    showLineNumbers = value;
                    OnPropertyChanged("ShowLineNumbers");
                }
            }
        }

        public bool InsertAttributeValueQuotesWhenTyping {
            get {
                return insertAttributeValueQuotesWhenTyping;
            }
            set {
                if (insertAttributeValueQuotesWhenTyping != value) {
                    insertAttributeValueQuotesWhenTyping = value;
                    OnPropertyChanged("InsertAttributeValueQuotesWhenTyping");
                }
            }
        }

        public bool AutoCompleteEnabled {
            get {
                return autoCompleteEnabled;
            }
            set {
                if (autoCompleteEnabled != value) {
                    autoCompleteEnabled = value;
                    OnPropertyChanged("AutoCompleteEnabled");
                }
            }
        }

        public bool AutoListMembers {
            get {
                return autoListMembers;
            }
            set {
                if (autoListMembers != value) {
                    autoListMembers = value;
                    OnPropertyChanged("AutoListMembers");
                }
            }
        }

        public string Font {
            get {
                return font;
            }
            set {
                // Strings compare by value, so assigning an equal font name raises nothing; null
                // is stored and reported like any other change.
                if (font != value) {
                    font = value;
                    OnPropertyChanged("Font");
                }
            }
        }

        public double FontSize {
            get {
                return fontSize;
            }
            set {
                // Uses exact double equality: going from 10 to 10.5 is reported, and 10 to 10 is
                // not.
                if (fontSize != value) {
                    fontSize = value;
                    OnPropertyChanged("FontSize");
                }
            }
        }

        /// <summary>
        /// Called by the FormDesignerOptions.MarkupOptions setter; whichever parent was set last
        /// receives all later notifications.
        /// </summary>
        internal void SetParent(FormDesignerOptions parent) {
            this.parent = parent;
        }

        private void OnPropertyChanged(string propertyName) {
            if (parent != null) {
                // For example, a FontSize change reaches the parent as "MarkupOptions.FontSize".
                parent.OnPropertyChangedInternal("MarkupOptions." + propertyName);
            }
        }

    }

}
