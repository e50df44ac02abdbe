namespace SelleZo.Sequence.HotOperations
{
    /// <summary>
    /// Figures for a resource group's current period. CaseBaseEffort is nullable so that "no value"
    /// stays distinct from zero.
    /// </summary>
    public sealed class ResourceGroupMetadata
    {
        /// <summary>
        /// Gets or sets the average effort of bases cases.
        /// </summary>
        public short? CaseBaseEffort { get; set; }

        /// <summary>
        /// Gets the monthly full time working hours.
        /// </summary>
        public int PeriodHours { get; set; }

        /// <summary>
        /// Gets or sets the monthly remaining working hours for the current period.
        /// </summary>
        public int RemainingPeriodHours { get; set; }

        /// <summary>
        /// Gets or sets monthly cost for the group.
        /// </summary>
        public decimal MonthlyCost { get; set; }

        /// <summary>
        /// Gets or sets monthly cost per person.
        /// </summary>
        public decimal CostPerPerson { get; set; }

        /// <summary>
        /// Gets or sets the sum of the effort of the Cases allocated to this resource group for current period
        /// </summary>
        public int SumOfCasesEffort { get; set; }

        /// <summary>
        /// Gets or sets the count of Cases allocated to this resource group for current period
        /// </summary>
        public int CountOfCases { get; set; }
    }
}
