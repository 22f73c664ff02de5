/*
 * Maps dbo.ActivityLog, dbo.ActivityLogType and dbo.Log, each to a class holding only its
 * database-generated integer key Id; no other column is mapped.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Logging
{
    [Table(Name = "dbo.ActivityLog")]
    public class ActivityLog
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.ActivityLogType")]
    public class ActivityLogType
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.Log")]
    public class Log
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
