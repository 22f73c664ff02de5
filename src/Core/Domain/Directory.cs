/*
 * Maps dbo.City, dbo.Country, dbo.MeasureDimension, dbo.MeasureWeight and dbo.StateProvince, each
 * to a class holding only its integer key Id. The database generates that key on insert and LINQ
 * to SQL reads it back.
 */
using System;
using System.Data.Linq.Mapping;

namespace Acc4Service.Core.Domain.Directory
{
    [Table(Name = "dbo.City")]
    public class City
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.Country")]
    public class Country
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.MeasureDimension")]
    public class MeasureDimension
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.MeasureWeight")]
    public class MeasureWeight
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }

    [Table(Name = "dbo.StateProvince")]
    public class StateProvince
    {
        [Column(IsPrimaryKey = true, IsDbGenerated = true)]
        public int Id { get; set; }
    }
}
