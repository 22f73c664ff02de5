/*
 * Three serializable parameter and node types. CodingParameters carries Kol, Moeen and Tafzili
 * codes and descriptions as strings. DateConditionParameters holds a date range in two string
 * forms plus time bounds. treeViewModel is a recursive node whose items list holds child nodes of
 * the same type. None of them parse or validate their values.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Runtime.Serialization;

namespace AccAllService.Models
{
    [Serializable]
    [DataContract]

    public class CodingParameters
    {
        public CodingParameters()
        {
        }
        [DataMember]
        public string KT_Code { get; set; }
        [DataMember]
        public string MT_Code { get; set; }
        [DataMember]
        public string TT_Code { get; set; }
        [DataMember]
        public string KT_Description { get; set; }
        [DataMember]
        public string MT_Description { get; set; }
        [DataMember]
        public string TT_Description { get; set; }
        [DataMember]
        public string FK_Group { get; set; }
        /// <summary>
        /// A string here, though the Kol models hold KT_Type as an int, so callers have to parse
        /// it.
        /// </summary>
        [DataMember]
        public string KT_Type { get; set; }
    }

    [Serializable]
    [DataContract]

    public class DateConditionParameters
    {
        public DateConditionParameters()
        {
        }   
        /// <summary>
        /// The Persian and UTC forms of each bound are independent strings, and nothing keeps them
        /// consistent.
        /// </summary>
        [DataMember]
        public string FromPersianDate { get; set; }
        [DataMember]
        public string FromUTCDate { get; set; }
        [DataMember]
        public string ToPersianDate { get; set; }
        [DataMember]
        public string ToUTCDate { get; set; }
        [DataMember]
        public string FromTimeStart { get; set; }
        [DataMember]
        public string ToEndTime { get; set; }
 
    }

    [Serializable]
    [DataContract]

    public class treeViewModel
    {
        /// <summary>
        /// Gives new nodes an empty child list. A deserialized node skips this, so items may be
        /// null when the input omits it.
        /// </summary>
        public treeViewModel()
        {
            items = new List<treeViewModel>();
        }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Text { get; set; }
        /// <summary>
        /// A bool here, unlike the int hasChildren on the coding view models.
        /// </summary>
        [DataMember]
        public bool hasChildren { get; set; }
        [DataMember]
        public string htmlAttribute { get; set; }
        [DataMember]
        public List<treeViewModel> items { get; set; }
    }

}
