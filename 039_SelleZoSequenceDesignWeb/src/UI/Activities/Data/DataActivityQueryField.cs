/*
 * Serializable holder for a query field's name, its data source name and a required flag, with no
 * validation or logic of its own.
 */
using System;
using System.Web.UI;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Data
{
    [Serializable]
    internal class DataActivityQueryField
    {
        public string Name
        {
            get;
            set;
        }

        public string DataSourceName
        {
            get;
            set;
        }

        public bool IsRequired
        {
            get;
            set;
        }
    }
}
