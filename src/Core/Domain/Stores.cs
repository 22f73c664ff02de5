/*
 * Maps dbo.Store and dbo.StoreMapping, each to a class holding only its database-generated integer
 * key Id.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Stores
{
    [Table(Name = "dbo.Store")]
    public class Store
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.StoreMapping")]
    public class StoreMapping
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
