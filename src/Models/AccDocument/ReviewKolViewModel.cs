/*
 * One aggregated row per Kol code for a review report. It holds two pairs of debit and credit
 * sums, a row count and a document count. The class computes none of these.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    [Serializable]
    [DataContract]
    public class ReviewKolViewModel
    {
      

        [DataMember]
        public string KT_Code { get; set; }

        [DataMember]
        public string KT_Description { get; set; }
        /// <summary>
        /// Sums are long, matching the long debit and credit on document lines, while the counts
        /// below are int.
        /// </summary>
        [DataMember]
        public long SumDocDebit { get; set; }
        [DataMember]
        public long SumDocCredit { get; set; }

        [DataMember]
        public long TotalDebit { get; set; }

        [DataMember]
        public long TotalCredit { get; set; }
        [DataMember]
        public int CountOfRows { get; set; }

        [DataMember]
        public int CountOfDocNo { get; set; }
    }
}
