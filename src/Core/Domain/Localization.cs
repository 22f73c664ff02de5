/*
 * Maps dbo.Language, dbo.LocaleStringResource and dbo.LocalizedProperty, each to a class holding
 * only its database-generated integer key Id, so no other column of these tables is read or
 * written.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Localization
{
    [Table(Name = "dbo.Language")]
    public class Language
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.LocaleStringResource")]
    public class LocaleStringResource
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.LocalizedProperty")]
    public class LocalizedProperty
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
