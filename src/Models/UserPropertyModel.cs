/*
 * Holds one user row as a WCF data contract. When ToListLinq's DataTableToList or DataTableToClass
 * fills it from a table, each column sets the property of the same name through
 * Convert.ChangeType. A NULL or absent column leaves the property at its default: null, 0 or
 * false.
 */
using System;
using System.Runtime.Serialization;

namespace AccAllService.Models
{
    /// <summary>
    /// A user of the holder, as UserProperties stores it: the user row and the customer's
    /// profile. The names are the columns dbo.GetCustomerUserList returns.
    /// </summary>
    [Serializable]
    [DataContract]
    public class UserPropertyModel
    {
        [DataMember]
        public string U_Code { get; set; }
        [DataMember]
        public string U_UserName { get; set; }
        [DataMember]
        public string FK_Company { get; set; }
        [DataMember]
        public string FK_FinanceYear { get; set; }
        /// <summary>
        /// If the column has a wider integer type, Convert.ChangeType throws an OverflowException
        /// for a value past the int range rather than cutting it.
        /// </summary>
        [DataMember]
        public int CustomerId { get; set; }
        [DataMember]
        public int CustomerInfoId { get; set; }
        [DataMember]
        public string Email { get; set; }
        [DataMember]
        public string FirstName { get; set; }
        [DataMember]
        public string LastName { get; set; }
        /// <summary>
        /// A bit column converts directly. From a string column, ToListLinq uses bool.Parse, which
        /// accepts only true or false in any letter case, so a text such as 1 throws a
        /// FormatException.
        /// </summary>
        [DataMember]
        public bool Gender { get; set; }
        [DataMember]
        public int DateOfBirthYear { get; set; }
        [DataMember]
        public int DateOfBirthMonth { get; set; }
        [DataMember]
        public int DateOfBirthDay { get; set; }
        [DataMember]
        public int UserTahsilat { get; set; }
        [DataMember]
        public string StateProvinceName { get; set; }
        [DataMember]
        public string CityName { get; set; }
        [DataMember]
        public string StreetAddress { get; set; }
        [DataMember]
        public string StreetAddress2 { get; set; }
        [DataMember]
        public string ZipPostalCode { get; set; }
        [DataMember]
        public string UserNationalCode { get; set; }
        [DataMember]
        public string Phone { get; set; }
        [DataMember]
        public string CellPhone { get; set; }
        [DataMember]
        public string Fax { get; set; }
        [DataMember]
        public string ContactEmail { get; set; }
        [DataMember]
        public string ContactPhones { get; set; }
    }
}
