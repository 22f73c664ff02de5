/*
 * A flat, serializable row for one document line. It carries the same line fields as
 * DocumentDetailsModel but has no DocumentModel navigation, so it serializes as a plain tree
 * without reference tracking. It also adds the parent document's date, description and finalized
 * flag, plus description strings for the center, Kol, Moeen, Tafzili and group codes. Whatever
 * builds this view has to copy or join those values in, because the class computes nothing itself.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models.AccDocument
{
    [Serializable]
    [DataContract]
    public class DocumentDetailsViewModel
    {

        /// <summary>
        /// FK_Document and DocumentModelId are both kept, but nothing in this class ties one to the
        /// other.
        /// </summary>
        [DataMember]
        public String FK_Document { get; set; }
        [DataMember]
        public int DD_RowNo { get; set; }

        [DataMember]
        public string FK_KolTitle { get; set; }//کد کل

        [DataMember]
        public string FK_MoeenTitle { get; set; }//کد معین

        [DataMember]
        public string FK_TafziliTitle { get; set; }//کد تفضیلی

        [DataMember]
        public string FK_CenterTitle { get; set; }//کد مرجع

        [DataMember]
        public string DD_Description { get; set; }

        [DataMember]
        public long DD_Debit { get; set; }//بدهکار

        [DataMember]
        public long DD_Credit { get; set; }//بستانکار 

        [DataMember]
        public string DD_Refrence { get; set; }

        [DataMember]
        public string DD_RefrenceDate { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }//کد سال مالی

        [DataMember]
        public string FK_Company { get; set; }//کد شرکت     

        [DataMember]
        public long DocumentModelId { get; set; }
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public String UserCreatorCode { get; set; }
        [DataMember]
        public String LastUserUpdated { get; set; }
        [DataMember]
        public System.DateTime CreatedOnUtc { get; set; }
        [DataMember]
        public System.DateTime UpdatedOnUtc { get; set; }
        /// <summary>
        /// This is a string, while DocumentModel.D_Finalized is a bool, so code that fills this
        /// view has to convert the value.
        /// </summary>
        [DataMember]
        public string D_Finalized { get; set; }        
        [DataMember]
        public string D_Date { get; set; }
        [DataMember]
        public string D_Description { get; set; }
        /// <summary>
        /// The five description strings sit beside the code fields above and are not checked
        /// against them here.
        /// </summary>
        [DataMember]
        public string CT_Description { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string MT_Description { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
        [DataMember]
        public string G_Description { get; set; }
    }
}
