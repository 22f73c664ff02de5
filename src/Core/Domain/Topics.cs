/*
 * Maps dbo.Topic and dbo.TopicTemplate, each to a class holding only its database-generated
 * integer key Id.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Topics
{
    [Table(Name = "dbo.Topic")]
    public class Topic
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.TopicTemplate")]
    public class TopicTemplate
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
