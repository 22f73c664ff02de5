/*
 * Maps dbo.EmailAccount, dbo.MessageTemplate and dbo.QueuedEmail, each to a class holding only its
 * database-generated integer key Id; no other column is mapped.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Messages
{
    [Table(Name = "dbo.EmailAccount")]
    public class EmailAccount
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.MessageTemplate")]
    public class MessageTemplate
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.QueuedEmail")]
    public class QueuedEmail
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
