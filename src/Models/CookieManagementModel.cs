using System;
using System.Runtime.Serialization;

namespace AccAllService.Models
{
    /// <summary>
    /// A named value kept for one web session, with the time it expires.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CookieManagementModel
    {
        [DataMember]
        public string CurrenthttpSession { get; set; }
        [DataMember]
        public string SessionItemName { get; set; }
        [DataMember]
        public string SessionItemValue { get; set; }
        [DataMember]
        public DateTime SessionItemExpire { get; set; }
    }

    /// <summary>
    /// A value read back from the session's store.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CookieItemModel
    {
        [DataMember]
        public string SessionItemName { get; set; }
        [DataMember]
        public string SessionItemValue { get; set; }
        [DataMember]
        public DateTime SessionItemExpire { get; set; }
    }
}
