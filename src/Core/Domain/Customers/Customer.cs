using System;
using System.Data.Linq.Mapping;
using System.Runtime.Serialization;

namespace Acc4Service.Core.Domain.Customers
{
    /// <summary>
    /// A customer: the account a user of a holder logs in with.
    /// </summary>
    [Serializable]
    [DataContract]
    [Table(Name = "dbo.Customer")]
    public class Customer
    {
        [DataMember]
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
        [DataMember]
        [Column]
        public Guid CustomerGuid { get; set; }
        [DataMember]
        [Column]
        public string Email { get; set; }
        [DataMember]
        [Column]
        public string Username { get; set; }
        [DataMember]
        public string CustomerLastDbId { get; set; }
    }

    /// <summary>
    /// The customer's profile. The table's key column is named id.
    /// </summary>
    [Serializable]
    [DataContract]
    [Table(Name = "dbo.CustomerInfo")]
    public class CustomerInfo
    {
        [Column(Name = "id", IsPrimaryKey = true, IsDbGenerated = true)]
        public int id { get; set; }
        [DataMember]
        public int Id { get { return id; } set { id = value; } }
        [DataMember]
        [Column]
        public string FirstName { get; set; }
        [DataMember]
        [Column]
        public string LastName { get; set; }
        [DataMember]
        [Column]
        public string CityName { get; set; }
        [DataMember]
        [Column]
        public bool Gender { get; set; }
        [DataMember]
        [Column]
        public int DateOfBirthDay { get; set; }
        [DataMember]
        [Column]
        public int DateOfBirthMonth { get; set; }
        [DataMember]
        [Column]
        public int DateOfBirthYear { get; set; }
        [DataMember]
        [Column]
        public bool Active { get; set; }
    }

    /// <summary>
    /// The customer's password, hashed with its salt in the format PasswordFormatId names.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CustomerPassword
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int CustomerId { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public int PasswordFormatId { get; set; }
        [DataMember]
        public string PasswordSalt { get; set; }
    }

    /// <summary>
    /// The customer a login found, with its profile.
    /// </summary>
    [Serializable]
    [DataContract]
    public class CustomerModel
    {
        [DataMember]
        public int WrongPasswordInLogin { get; set; }
        [DataMember]
        public Customer Customer { get; set; }
        [DataMember]
        public CustomerInfo CustomerInfo { get; set; }
        [DataMember]
        public Guid CustomerGuid { get; set; }
    }

    /// <summary>
    /// The system names of the customer roles.
    /// </summary>
    public static class SystemCustomerRoleNames
    {
        public static string Registered { get { return "Registered"; } }
    }
}
