/*
 * Maps dbo.UrlRecord to a class holding only its database-generated integer key Id.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Seo
{
    [Table(Name = "dbo.UrlRecord")]
    public class UrlRecord
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
