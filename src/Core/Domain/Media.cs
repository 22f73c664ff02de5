/*
 * Maps dbo.Picture to a class holding only its database-generated integer key Id.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Media
{
    [Table(Name = "dbo.Picture")]
    public class Picture
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
