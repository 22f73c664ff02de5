/*
 * Maps dbo.Setting to a class holding only its database-generated integer key.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Configuration
{
    [Table(Name = "dbo.Setting")]
    public class Setting
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
