using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;

namespace AccAllService
{
    /// <summary>
    /// Maps dbo.CoInstead, the instance of a web session's values; each row owns the CoValueList
    /// rows whose CoInsteadId equals its id.
    /// </summary>
    [Table(Name="dbo.CoInstead")]
    public class CoInstead
    {
        private EntitySet<CoValueList> _CoValueLists;

        public CoInstead()
        {
            this._CoValueLists = new EntitySet<CoValueList>(entity => entity.CoInstead = this, entity => entity.CoInstead = null);
        }

        [Column(AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public long id { get; set; }

        [Association(Name="CoInstead_CoValueList", Storage="_CoValueLists", ThisKey="id", OtherKey="CoInsteadId")]
        public EntitySet<CoValueList> CoValueLists
        {
            get { return this._CoValueLists; }
            set { this._CoValueLists.Assign(value); }
        }
    }
}
