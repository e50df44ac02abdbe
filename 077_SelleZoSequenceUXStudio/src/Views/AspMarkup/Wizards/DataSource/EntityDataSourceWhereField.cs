using System;

namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards.DataSource
{
    /// <summary>
    /// Field name and CLR type; the Where page uses the type to pick which comparison operators to
    /// offer.
    /// </summary>
    [Serializable]
    internal class EntityDataSourceWhereField
    {
        public string Name { get; set; }
        public Type Type { get; set; }

        public EntityDataSourceWhereField() { }
    }
}
