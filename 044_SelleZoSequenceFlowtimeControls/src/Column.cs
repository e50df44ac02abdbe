/*
 * Serializable settings for one grid column, holding its name, visibility, sort flag, sort
 * direction and position in plain fields behind unchecked get/set properties.
 */
using System;

namespace SelleZo.Sequence.Flowtime.Controls
{
    [Serializable]
    [System.Xml.Serialization.XmlRoot("Column")]
    public class Column
    {
        #region Private Members

        private string name;
        private bool visible;
        private bool sort;

        /// <summary>
        /// A new column reports -1 until a caller assigns a position.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Defaults to Descending even while Sort is false.
        /// </summary>
        private System.Web.UI.WebControls.SortDirection sortDirection = System.Web.UI.WebControls.SortDirection.Descending;

        #endregion

        #region Constructor

        /// <summary>
        /// Leaves Name null and Visible false; XmlSerializer needs this public parameterless
        /// constructor.
        /// </summary>
        public Column()
        { }

        /// <summary>
        /// Chains to the two-argument constructor, so a column made by name alone is visible.
        /// </summary>
        public Column(string name)
            : this(name, true)
        { }

        public Column(string name, bool visible)
        {
            Name = name;
            Visible = visible;
        }

        #endregion


        #region Public Properties

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public int Index
        {
            get { return index; }
            set { index = value; }
        }

        public bool Sort
        {
            get { return sort; }
            set { sort = value; }
        }

        public System.Web.UI.WebControls.SortDirection SortDirection
        {
            get { return sortDirection; }
            set { sortDirection = value; }
        }

        #endregion
    }
}
