/*
 * Maps the shown columns of dbo.ScheduleTask to a LINQ to SQL entity, so its rows can be read and
 * changed as a whole. Only Id is generated by the database.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Tasks
{
    [Table(Name = "dbo.ScheduleTask")]
    public class ScheduleTask
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
        [Column]
        public string Name { get; set; }
        [Column]
        public int Seconds { get; set; }
        [Column]
        public string Type { get; set; }
        [Column]
        public bool Enabled { get; set; }
        [Column]
        public bool StopOnError { get; set; }
        [Column]
        public string LeasedByMachineName { get; set; }
        /// <summary>
        /// The time columns are nullable DateTime, so a NULL in the table loads as null rather than
        /// failing.
        /// </summary>
        [Column]
        public DateTime? LeasedUntilUtc { get; set; }
        [Column]
        public DateTime? LastStartUtc { get; set; }
        [Column]
        public DateTime? LastEndUtc { get; set; }
        [Column]
        public DateTime? LastSuccessUtc { get; set; }
    }
}
