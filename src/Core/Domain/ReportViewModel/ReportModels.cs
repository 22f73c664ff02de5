/*
 * Defines the data contracts that carry report data to callers. There is a header and a row type
 * for the account flow report, a header extended with totals, and a header and a row type for the
 * printed document. Every property is a DataMember, so all of them travel in the reply. Amounts
 * are long integers, while titles, dates and document numbers travel as already formatted strings
 * that are not parsed here.
 */
using System;
using System.Runtime.Serialization;

namespace Acc4Service.Core.Domain.ReportViewModel
{
    /// <summary>
    /// The header of the account flow report for one Kol, Moeen and Tafzili.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Flow2ColumnsHeaderRepot
    {
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string FK_MoeenTitle { get; set; }
        [DataMember]
        public string FK_TafziliTitle { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
        [DataMember]
        public string LogoImgUrl { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string MT_Description { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
    }

    /// <summary>
    /// The header of the account flow report with its totals at the Kol, Moeen and Tafzili levels.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TotalKMTReport : Flow2ColumnsHeaderRepot
    {
        /// <summary>
        /// The serializer writes the inherited header members first and these totals after them, so
        /// this one type carries both header and totals.
        /// </summary>
        [DataMember]
        public long TotalKolDebit { get; set; }
        [DataMember]
        public long TotalKolCredit { get; set; }
        [DataMember]
        public long TotalKolMoeenDebit { get; set; }
        [DataMember]
        public long TotalKolMoeenCredit { get; set; }
        [DataMember]
        public long TotalKolMoeenTafDebit { get; set; }
        [DataMember]
        public long TotalKolMoeenTafCredit { get; set; }
    }

    /// <summary>
    /// One row of the account flow report.
    /// </summary>
    [Serializable]
    [DataContract]
    public class Flow2ColumnsDetailsRepot
    {
        [DataMember]
        public string D_No { get; set; }
        [DataMember]
        public string D_Date { get; set; }
        /// <summary>
        /// The row number is an int, while the document number D_No is kept as a string.
        /// </summary>
        [DataMember]
        public int DD_RowNo { get; set; }
        [DataMember]
        public string DD_Refrence { get; set; }
        [DataMember]
        public string DD_RefrenceDate { get; set; }
        [DataMember]
        public string DD_Description { get; set; }
        /// <summary>
        /// Debit and credit are separate long values with no fractional part, and neither is
        /// derived from the other here.
        /// </summary>
        [DataMember]
        public long DD_Debit { get; set; }
        [DataMember]
        public long DD_Credit { get; set; }
        [DataMember]
        public string FK_CenterTitle { get; set; }
    }

    /// <summary>
    /// The header of the printed document.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DocumentHeaderRepotModel
    {
        [DataMember]
        public string FK_FinanceYear { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
        [DataMember]
        public string LogoImgUrl { get; set; }
        [DataMember]
        public string FK_Document { get; set; }
        [DataMember]
        public string FK_DocumentDate { get; set; }
        [DataMember]
        public string D_Description { get; set; }
    }

    /// <summary>
    /// One row of the printed document.
    /// </summary>
    [Serializable]
    [DataContract]
    public class DocumentDetailsRepotModel
    {
        [DataMember]
        public string D_No { get; set; }
        [DataMember]
        public string FK_KolTitle { get; set; }
        [DataMember]
        public string FK_MoeenTitle { get; set; }
        [DataMember]
        public string FK_CenterTitle { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string DD_Description { get; set; }
        [DataMember]
        public string SignDebitCredit { get; set; }
        [DataMember]
        public string MasterKolTitle { get; set; }
        /// <summary>
        /// The combined amount, the separate debit and credit, and the sign text are three
        /// independent members. No code in this class derives one from the others.
        /// </summary>
        [DataMember]
        public long DD_Debit_Credit { get; set; }
        [DataMember]
        public long DD_Debit { get; set; }
        [DataMember]
        public long DD_Credit { get; set; }
        /// <summary>
        /// MasterOrderMoeen is an int value carried with each row.
        /// </summary>
        [DataMember]
        public int MasterOrderMoeen { get; set; }
    }
}
