/*
 * Describes a finance year in two forms: separate int day, month and year fields for the start and
 * end, and string FY_FromDate and FY_ToDate. The class does not keep the two forms consistent, so
 * whoever fills it has to set both.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.Finance
{
    [Serializable]
    [DataContract]
     public class FinanceInfo
    {
        [DataMember]
        public int DateOfStartFinanceDay { get; set; }
        [DataMember]
        public int DateOfStartFinanceMonth { get; set; }
        [DataMember]
        public int DateOfStartFinanceYear { get; set; }
        [DataMember]
        public int DateOfEndFinanceDay { get; set; }
        [DataMember]
        public int DateOfEndFinanceMonth { get; set; }
        /// <summary>
        /// The serialized member name comes from the property name, because DataMember sets no
        /// Name, so renaming this changes the contract.
        /// </summary>
        [DataMember]
        public int DateOEndFinanceYear { get; set; }
        /// <summary>
        /// A string here, while ItemsSetting.FinanceRowNo is a decimal, so matching them needs a
        /// conversion.
        /// </summary>
        [DataMember]
        public string FY_RowNo { get; set; }
        [DataMember]
        public string FY_FromDate { get; set; }
        [DataMember]
        public string FY_ToDate { get; set; }
        [DataMember]
        public string FY_Code { get; set; }
        [DataMember]
        public string FY_InaugurationDoc { get; set; }
        [DataMember]
        public string FY_ConclusionDoc { get; set; }
        /// <summary>
        /// Company and finance year codes are plain strings that other models reference through
        /// FK_Company and FK_FinanceYear.
        /// </summary>
        [DataMember]
        public string FK_Company { get; set; }
        [DataMember]
        public string FY_LastFYear { get; set; }
        public FinanceInfo() { }
    }
}
