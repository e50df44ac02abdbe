/*
 * Abstract base for every column definition, holding name, template, caption, width, visibility
 * and order; subclasses fix ColumnType. Caption is HTML-encoded when read and falls back to Name
 * when unset. UnsafeCaption gives the same text unencoded for internal use.
 */
using System;
using System.Web.UI.WebControls;
using System.Runtime.Serialization;
using SelleZo.Sequence.Web.Security;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [DataContract]
    public abstract class ViewColumn
    {
        private string caption;
        private Unit width;

        #region Constructors

        public ViewColumn()
        {
        }

        public ViewColumn(string name)
        {
            this.Name = name;
        }

        #endregion

        #region Properties

        [DataMember]
        public string Name
        {
            get;
            set;
        }

        [DataMember]
        public virtual string Template
        {
            get;
            set;
        }

        [DataMember]
        public string Caption
        {
            get
            {
                // With no caption set, the Name is returned HTML-encoded in its place.
                if (String.IsNullOrEmpty(caption))
                {
                    return AntiXss.HtmlEncode(Name);
                }

                return AntiXss.HtmlEncode(caption);
            }
            set
            {
                caption = value;
            }
        }

        /// <summary>
        /// Same fallback as Caption but without encoding; it is internal only.
        /// </summary>
        internal string UnsafeCaption
        {
            get
            {
                if (String.IsNullOrEmpty(caption))
                {
                    return Name;
                }
                
                return caption;
            }
        }

        [DataMember]
        public abstract ViewColumnType ColumnType
        {
            get;
            set;
        }

        private bool visible = true;
        [DataMember]
        public virtual bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
            }
        }

        [DataMember]
        public virtual Unit Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        /// <summary>
        /// Defaults to false here; DataViewColumn overrides it to default to true.
        /// </summary>
        private bool showCaption;

        [DataMember]
        public virtual bool ShowCaption
        {
            get
            {
                return showCaption;
            }
            set
            {
                showCaption = value;
            }
        }

        /// <summary>
        /// Defaults to Int32.MaxValue. ViewColumnsBuilder sorts by Order, so columns without an
        /// order go after numbered ones and keep their definition order among themselves.
        /// </summary>
        private int order = Int32.MaxValue;

        [DataMember]
        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }
        #endregion
    }
}
