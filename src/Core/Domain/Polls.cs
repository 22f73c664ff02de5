/*
 * Maps dbo.Poll, dbo.PollAnswer and dbo.PollVotingRecord, each to a class holding only its
 * database-generated integer key Id; no other column is mapped.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Polls
{
    [Table(Name = "dbo.Poll")]
    public class Poll
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.PollAnswer")]
    public class PollAnswer
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.PollVotingRecord")]
    public class PollVotingRecord
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
