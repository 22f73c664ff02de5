/*
 * The only argument of IAccLogin.AccSignUpHolder, so everything a new holder's sign-up needs must
 * arrive in this one message. Its members travel under their own names, and any that a client
 * leaves out arrive at their default.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models
{
    /// <summary>
    /// A new holder's sign-up: the holder, the first company and finance year, the first user and
    /// the device it signs up from.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SignUpHolderInLogin
    {
        [DataMember]
        public string HolderIdentity { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string GeneralString1 { get; set; }
        [DataMember]
        public int GeneralNumber1 { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        [DataMember]
        public string CellPhone { get; set; }
        [DataMember]
        public string CompanyName { get; set; }
        [DataMember]
        public string LogoImgUrl { get; set; }
        [DataMember]
        public string Username { get; set; }
        /// <summary>
        /// The finance year's start and end each come as three separate ints (year, month and day),
        /// and each arrives as 0 if omitted. The type doesn't fix which calendar they count in.
        /// </summary>
        [DataMember]
        public int DateOfStartFinanceYear { get; set; }
        [DataMember]
        public int DateOfStartFinanceMonth { get; set; }
        [DataMember]
        public int DateOfStartFinanceDay { get; set; }
        [DataMember]
        public int DateOfEndFinanceYear { get; set; }
        [DataMember]
        public int DateOfEndFinanceMonth { get; set; }
        [DataMember]
        public int DateOfEndFinanceDay { get; set; }
        [DataMember]
        public string BrowserName { get; set; }
        [DataMember]
        public string IpAddress { get; set; }
        [DataMember]
        public string UserDeviceMacAddress { get; set; }
        [DataMember]
        public string CurrenthttpSession { get; set; }
        [DataMember]
        public string DeviceName { get; set; }
        /// <summary>
        /// A TypeOfDeviceConnected value, while DeviceName holds the device's name as text.
        /// </summary>
        [DataMember]
        public TypeOfDeviceConnected ConnectedDeviceName { get; set; }
        [DataMember]
        public decimal CurrentUserLangitute { get; set; }
        [DataMember]
        public decimal CurrentUserLatitute { get; set; }
    }
}
