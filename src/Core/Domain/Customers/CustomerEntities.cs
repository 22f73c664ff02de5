/*
 * Maps the customer role, customer attribute, attribute value and external authentication tables,
 * each by a database-generated integer key, along with the table that links customers to roles.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Customers
{
    [Table(Name = "dbo.CustomerRole")]
    public class CustomerRole
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.CustomerAttribute")]
    public class CustomerAttribute
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.CustomerAttributeValue")]
    public class CustomerAttributeValue
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.ExternalAuthenticationRecord")]
    public class ExternalAuthenticationRecord
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.Customer_CustomerRole_Mapping")]
    public class Customer_CustomerRole_Mapping
    {
        /// <summary>
        /// Customer_Id and CustomerRole_Id together form the key. The database generates neither
        /// value, so both are set before an insert, and LINQ to SQL treats two rows with the same
        /// pair as one identity.
        /// </summary>
        [Column(IsPrimaryKey = true)]
        public int Customer_Id { get; set; }
        [Column(IsPrimaryKey = true)]
        public int CustomerRole_Id { get; set; }
    }
}
