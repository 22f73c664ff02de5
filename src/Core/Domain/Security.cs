/*
 * Maps dbo.AclRecord and dbo.PermissionRecord by their database-generated integer keys, along with
 * the table that links permission records to customer roles.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Security
{
    [Table(Name = "dbo.AclRecord")]
    public class AclRecord
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.PermissionRecord")]
    public class PermissionRecord
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.PermissionRecord_Role_Mapping")]
    public class PermissionRecord_Role_Mapping
    {
        /// <summary>
        /// The two ids together form the key, and the database generates neither, so both are given
        /// on insert.
        /// </summary>
        [Column(IsPrimaryKey = true)]
        public int PermissionRecord_Id { get; set; }
        [Column(IsPrimaryKey = true)]
        public int CustomerRole_Id { get; set; }
    }
}
