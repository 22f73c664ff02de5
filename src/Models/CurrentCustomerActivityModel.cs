/*
 * Defines the request data contracts. Every [DataMember] travels under its own name, so renaming a
 * property breaks clients built against the old name. A member that a client leaves out arrives at
 * its type's default. ChangeItemHistory entries travel inside the saveChangeItemsHistory list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using AccAllService.Models.AccDocument;

namespace AccAllService.Models
{
    /// <summary>
    /// What the web client sends with every call: who is asking (holder, company, session), from
    /// where, and the values of the job at hand. Each operation reads its own members.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CurrentCustomerActivityModel
    {
        [DataMember]
        public string CurrentGroupIdentity { get; set; }
        [DataMember]
        public string CurrentCompanyId { get; set; }
        [DataMember]
        public string CurrentSessionStr { get; set; }
        [DataMember]
        public string CurrenthttpSession { get; set; }
        [DataMember]
        public string CurrentFinanceYear { get; set; }
        [DataMember]
        public string CurrentDocumentNo { get; set; }
        [DataMember]
        public string CurrentRowNo { get; set; }
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string BrowserName { get; set; }
        [DataMember]
        public string IpAddress { get; set; }
        [DataMember]
        public string UserDeviceMacAddress { get; set; }
        [DataMember]
        public string DeviceName { get; set; }
        /// <summary>
        /// A TypeOfDeviceConnected value, not text; the device's name itself travels in DeviceName.
        /// </summary>
        [DataMember]
        public TypeOfDeviceConnected ConnectedDeviceName { get; set; }
        [DataMember]
        public decimal CurrentUserLangitute { get; set; }
        [DataMember]
        public decimal CurrentUserLatitute { get; set; }
        [DataMember]
        public string CurrentUrl { get; set; }
        [DataMember]
        public ActionParametreDoing actParameter { get; set; }
        /// <summary>
        /// Both arrive as 0 when a client doesn't set them, so 0 can mean either an unset value or
        /// one the client sent.
        /// </summary>
        [DataMember]
        public int pageSize { get; set; }
        [DataMember]
        public int pageIndex { get; set; }
        [DataMember]
        public int rowCountOfDocument { get; set; }
        [DataMember]
        public CodingParameters CodingConditionParameterItem { get; set; }
        [DataMember]
        public DateConditionParameters DateConditionParameterItem { get; set; }
        [DataMember]
        public DocumentDetailsModel CurrentDocDetailsParameter { get; set; }
        /// <summary>
        /// Null rather than empty when a client sends no list, because the class gives it no
        /// default and DataContractSerializer doesn't run constructors when it reads a message.
        /// </summary>
        [DataMember]
        public List<ChangeItemHistory> saveChangeItemsHistory { get; set; }
        /// <summary>
        /// The changed date and the changed time are both plain strings, so their format is
        /// whatever the sender writes.
        /// </summary>
        [DataMember]
        public string CurrentHejryDateChangedValue { get; set; }
        [DataMember]
        public string CurrentTimeOfChangeedValue { get; set; }
    }

    /// <summary>
    /// One change of a field: the text it held and the text that replaces it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ChangeItemHistory
    {
        /// <summary>
        /// The old and new values are held as text, whatever the field's type.
        /// </summary>
        [DataMember]
        public string SourceValueOfField { get; set; }
        [DataMember]
        public string NewValueOfField { get; set; }
    }
}
