/*
 * Maps dbo.Address, dbo.AddressAttribute, dbo.AddressAttributeValue, dbo.GenericAttribute and
 * dbo.SearchTerm through LINQ to SQL attributes. Each class carries only its integer key Id, which
 * the database generates, so queries on these tables can read or filter by key but reach no other
 * column.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Common
{
    [Table(Name = "dbo.Address")]
    public class Address
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.AddressAttribute")]
    public class AddressAttribute
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.AddressAttributeValue")]
    public class AddressAttributeValue
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.GenericAttribute")]
    public class GenericAttribute
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.SearchTerm")]
    public class SearchTerm
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
