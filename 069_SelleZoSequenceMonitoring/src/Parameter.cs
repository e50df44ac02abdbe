using System;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// Class that represents the parameter of query in dashboard filter. 
    /// </summary>
    [Serializable]
    public class Parameter : Base<Parameter>
 
    {
        private int id;
        private string name;
        private string type;
        private object defaultValue;
        private int controlType;
        private string source;
        private string displayFiled;
        private bool show;
        private CaptionParameterList caption;

        /// <summary>
        /// Construction raises no change event; only the property setters call OnChange.
        /// </summary>
        internal Parameter(int id, string name, string type, string defaultValue, int controlType, string source, string displayfiled, bool show, CaptionParameterList captionParameterList)
        {
            this.id = id;
            this.name = name;
            // Null type, default value, source and display field become empty strings, so the XML
            // writer and the ToString call on DefaultValue never see null; name and caption are
            // kept as given.
            this.type = type == null ? string.Empty : type;
            this.defaultValue = defaultValue == null ? string.Empty : defaultValue;
            this.controlType = controlType;
            this.source = source == null ? string.Empty : source;
            this.displayFiled = displayfiled == null ? string.Empty : displayfiled ;
            this.show = show;
            caption = new CaptionParameterList();
            // The caption passed in replaces the empty list made on the line above, so Caption is
            // null whenever null is passed.
            caption = captionParameterList;
        }

        /// <summary>
        /// Id of parameter. Autincrement for new parameters.
        /// </summary>
        public int Id
        {
            get { return id; }
            // Id has no change notification, so reassigning it does not mark the parameter or its
            // list as changed.
            internal set { id = value; }
        }

        /// <summary>
        /// Parameter name. Must be unique within a query. 
        /// </summary>
        public string Name
        {
            get { return name; }
            // Each setter stores the value first and then raises OnChange, so handlers already see
            // the new value; the value is stored even when it is unchanged.
            set 
            { 
                name = value;
                OnChange(null);
            }
        }

        /// <summary>
        /// Parameter type.
        /// </summary>
        public string Type
        {
            get { return type; }
            set 
            { 
                type = value;
                OnChange(null);
            }
        }

        /// <summary>
        /// Parameter default value. 
        /// </summary>
        public object DefaultValue
        {
            get { return defaultValue; }
            set 
            { 
                defaultValue = value;
                OnChange(null);
            }
        }

        /// <summary>
        /// Parameter control type.
        /// </summary>
        public int ControlType
        {
            get { return controlType; }
            set 
            {
                controlType = value;
                OnChange(null);
            }
        }
        
        /// <summary>
        /// Parameter source. Is used only with combo and multiselect controls. 
        /// </summary>
        public string Source
        {
            get { return source; }
            set 
            { 
                source = value;
                OnChange(null);
            }
        }

        public string DisplayField
        {
            get { return displayFiled; }
            set
            {
                displayFiled = value;
                OnChange(null);
            }
        }

        public bool Show
        {
            get { return show; }
            set
            {
                show = value;
                OnChange(null);
            }
        }

        public CaptionParameterList Caption
        {
            get { return caption; }
            set
            {
                caption = value;
                OnChange(null);
            }
        }

        /// <summary>
        /// Compares two Parameter according to Id.
        /// </summary>
        /// <param name="param">Parameter to compare with.</param>
        /// <returns>
        /// Less than zero if this Parameter is less than Parameter param.
        /// Zero if this Parameter id is equal to Parameter param.
        /// Greater than zero if this Parameter is greater than Parameter param.
        /// </returns>
        public override int CompareTo(Parameter param)
        {
            // Parameters are ordered by Id alone, so two parameters with equal Ids compare as
            // equal whatever their names.
            return this.Id.CompareTo(param.Id);
        }
    }
}
