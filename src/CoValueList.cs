/*
 * Maps a CoValueList row, which belongs to one CooList row and one CoInstead row through the keys
 * CoListId and CoInsteadId. Each key can be set either as a raw id or through its association
 * property. The association setters keep both sides in step: they move this object between the
 * parents' CoValueLists collections and copy the parent's id into the key field. Once an
 * association has been loaded or assigned, the raw id setter refuses changes, so from then on a
 * parent must be switched through the association.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.ComponentModel;

namespace AccAllService
{
    [Table(Name="dbo.CoValueList")]
    public class CoValueList : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private long _CoInsteadId;

        private long _CoListId;

        private int _ColValType;

        private string _CoValValueN;

        private string _CoValValueT;

        private System.DateTime _CoValExpire;

        private System.DateTime _CreateDate;

        private long _id;

        /// <summary>
        /// The default value has no loader and reports no loaded or assigned value until a data
        /// context fills it or a parent is assigned. The key setters check exactly that state.
        /// </summary>
        private EntityRef<CoInstead> _CoInstead;

        private EntityRef<CooList> _CooList;

        public CoValueList()
        {
            this._CoInstead = default(EntityRef<CoInstead>);
            this._CooList = default(EntityRef<CooList>);
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoInsteadId", DbType="BigInt NOT NULL")]
        public long CoInsteadId
        {
            get
            {
                return this._CoInsteadId;
            }
            set
            {
                if ((this._CoInsteadId != value))
                {
                    // Changing the raw key while a CoInstead object is loaded or assigned would
                    // leave the key and the object disagreeing, so LINQ to SQL's exception is
                    // thrown instead. Assign CoInstead to switch parents.
                    if (this._CoInstead.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._CoInsteadId = value;
                    this.SendPropertyChanged("CoInsteadId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoListId", DbType="BigInt NOT NULL")]
        public long CoListId
        {
            get
            {
                return this._CoListId;
            }
            set
            {
                if ((this._CoListId != value))
                {
                    // Same rule as CoInsteadId: once CooList is loaded or assigned, change the
                    // parent through CooList rather than this key.
                    if (this._CooList.HasLoadedOrAssignedValue)
                    {
                        throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
                    }
                    this.SendPropertyChanging();
                    this._CoListId = value;
                    this.SendPropertyChanged("CoListId");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ColValType", DbType="Int NOT NULL")]
        public int ColValType
        {
            get
            {
                return this._ColValType;
            }
            set
            {
                if ((this._ColValType != value))
                {
                    this.SendPropertyChanging();
                    this._ColValType = value;
                    this.SendPropertyChanged("ColValType");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoValValueN", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
        public string CoValValueN
        {
            get
            {
                return this._CoValValueN;
            }
            set
            {
                if ((this._CoValValueN != value))
                {
                    this.SendPropertyChanging();
                    this._CoValValueN = value;
                    this.SendPropertyChanged("CoValValueN");
                }
            }
        }

        /// <summary>
        /// NText values cannot be compared in a SQL WHERE clause, so this column is left out of the
        /// optimistic concurrency check on update and delete. A concurrent change to it is
        /// therefore not detected.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoValValueT", DbType="NText", UpdateCheck=UpdateCheck.Never)]
        public string CoValValueT
        {
            get
            {
                return this._CoValValueT;
            }
            set
            {
                if ((this._CoValValueT != value))
                {
                    this.SendPropertyChanging();
                    this._CoValValueT = value;
                    this.SendPropertyChanged("CoValValueT");
                }
            }
        }

        /// <summary>
        /// DateTime2 accepts DateTime.MinValue, so an unset expiry is stored rather than rejected.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoValExpire", DbType="DateTime2 NOT NULL")]
        public System.DateTime CoValExpire
        {
            get
            {
                return this._CoValExpire;
            }
            set
            {
                if ((this._CoValExpire != value))
                {
                    this.SendPropertyChanging();
                    this._CoValExpire = value;
                    this.SendPropertyChanged("CoValExpire");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateDate", DbType="DateTime2 NOT NULL")]
        public System.DateTime CreateDate
        {
            get
            {
                return this._CreateDate;
            }
            set
            {
                if ((this._CreateDate != value))
                {
                    this.SendPropertyChanging();
                    this._CreateDate = value;
                    this.SendPropertyChanged("CreateDate");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_id", AutoSync=AutoSync.OnInsert, DbType="BigInt NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public long id
        {
            get
            {
                return this._id;
            }
            set
            {
                if ((this._id != value))
                {
                    this.SendPropertyChanging();
                    this._id = value;
                    this.SendPropertyChanged("id");
                }
            }
        }

        /// <summary>
        /// Pairs CoInsteadId with CoInstead.id. With DeleteOnNull, setting CoInstead to null and
        /// submitting deletes this row. DeleteRule records the cascade of the database constraint.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="CoInstead_CoValueList", Storage="_CoInstead", ThisKey="CoInsteadId", OtherKey="id", IsForeignKey=true, DeleteRule="CASCADE", DeleteOnNull=true)]
        public CoInstead CoInstead
        {
            get
            {
                return this._CoInstead.Entity;
            }
            set
            {
                CoInstead previousValue = this._CoInstead.Entity;
                // The body runs when the parent differs, or when the reference has never been
                // loaded or assigned. So even assigning null to a fresh object marks the reference
                // as assigned.
                if (((previousValue != value) 
                            || (this._CoInstead.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        // The reference is cleared before Remove, so any callback from the old
                        // parent's collection that sets CoInstead back to null finds nothing left
                        // to detach.
                        this._CoInstead.Entity = null;
                        previousValue.CoValueLists.Remove(this);
                    }
                    // The new parent is stored before Add, so a callback that assigns the same
                    // parent again sees it already in place.
                    this._CoInstead.Entity = value;
                    if ((value != null))
                    {
                        value.CoValueLists.Add(this);
                        // Writes the field directly with the parent's current id, which skips the
                        // raw setter's exception check.
                        this._CoInsteadId = value.id;
                    }
                    else
                    {
                        // With no parent, the key falls back to 0, the default of long.
                        this._CoInsteadId = default(long);
                    }
                    this.SendPropertyChanged("CoInstead");
                }
            }
        }

        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="CooList_CoValueList", Storage="_CooList", ThisKey="CoListId", OtherKey="id", IsForeignKey=true, DeleteRule="CASCADE", DeleteOnNull=true)]
        public CooList CooList
        {
            get
            {
                return this._CooList.Entity;
            }
            set
            {
                CooList previousValue = this._CooList.Entity;
                // Tracing a move from list A to list B shows how recursion is avoided.
                // A.CoValueLists.Remove calls A's detach callback, which sets CooList to null, but
                // Entity is already null and assigned, so that nested call does nothing.
                // B.CoValueLists.Add calls attach, which sets CooList to B, and that is also a
                // no-op because Entity already equals B.
                if (((previousValue != value) 
                            || (this._CooList.HasLoadedOrAssignedValue == false)))
                {
                    this.SendPropertyChanging();
                    if ((previousValue != null))
                    {
                        this._CooList.Entity = null;
                        previousValue.CoValueLists.Remove(this);
                    }
                    this._CooList.Entity = value;
                    if ((value != null))
                    {
                        value.CoValueLists.Add(this);
                        // A CooList not yet inserted still has id 0 here unless it was set by
                        // hand.
                        this._CoListId = value.id;
                    }
                    else
                    {
                        this._CoListId = default(long);
                    }
                    this.SendPropertyChanged("CooList");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SendPropertyChanging()
        {
            if ((this.PropertyChanging != null))
            {
                this.PropertyChanging(this, emptyChangingEventArgs);
            }
        }

        protected virtual void SendPropertyChanged(String propertyName)
        {
            if ((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
