/*
 * Holds a team's case cost, effort and capacity figures for a period as a data contract; the
 * values are set and read elsewhere, and CaseBaseEffort can be absent because it is nullable.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations.Services
{
    [DataContract]
    public class TeamCasesMetadata
    {
        [DataMember]
        public decimal PeriodCost { get; set; }
        [DataMember]
        public short? CaseBaseEffort { get; set; }
        [DataMember]
        public int SumOfCasesEffort { get; set; }
        [DataMember]
        public int PeriodHours { get; set; }
        [DataMember]
        public int RemainingPeriodHours { get; set; }
        [DataMember]
        public int CountOfCases { get; set; }
        [DataMember]
        public decimal CaseCapacity { get; set; }
        [DataMember]
        public decimal CostPerPerson { get; set; }
    }
}
