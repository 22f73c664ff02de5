/*
 * Maps dbo.Description and dbo.Descriptions to two classes that carry only their
 * database-generated integer key, ID_Desc.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.AccHolder
{
    [Table(Name = "dbo.Description")]
    public class Description
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID_Desc { get; set; }
    }

    [Table(Name = "dbo.Descriptions")]
    public class Descriptions
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int ID_Desc { get; set; }
    }
}
