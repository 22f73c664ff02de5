/*
 * Maps a CooList row, the parent side of the one-to-many link to CoValueList. The CoValueLists set
 * is built with attach and detach callbacks, so adding a row to the collection points that row's
 * CooList at this object, and removing it sets that reference to null. CoValueList's CooList
 * setter updates this collection in turn, and each side checks for the existing state so the two
 * do not call each other endlessly. Scalar setters raise change events only on real changes, which
 * lets the data context track modifications.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.ComponentModel;

namespace AccAllService
{
    [Table(Name="dbo.CooList")]
    public class CooList : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private long _id;

        private string _CoFullName;

        private string _CoValue;

        private string _SiteName;

        private string _VarFullName;

        private EntitySet<CoValueList> _CoValueLists;

        public CooList()
        {
            this._CoValueLists = new EntitySet<CoValueList>(new Action<CoValueList>(this.attach_CoValueLists), new Action<CoValueList>(this.detach_CoValueLists));
        }

        /// <summary>
        /// The identity key is read back after insert. CoValueList rows copy this value into
        /// CoListId when attached, so rows attached before the insert receive 0 at that point.
        /// </summary>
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

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoFullName", DbType="NVarChar(200) NOT NULL", CanBeNull=false)]
        public string CoFullName
        {
            get
            {
                return this._CoFullName;
            }
            set
            {
                if ((this._CoFullName != value))
                {
                    this.SendPropertyChanging();
                    this._CoFullName = value;
                    this.SendPropertyChanged("CoFullName");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CoValue", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
        public string CoValue
        {
            get
            {
                return this._CoValue;
            }
            set
            {
                if ((this._CoValue != value))
                {
                    this.SendPropertyChanging();
                    this._CoValue = value;
                    this.SendPropertyChanged("CoValue");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SiteName", DbType="NVarChar(50)")]
        public string SiteName
        {
            get
            {
                return this._SiteName;
            }
            set
            {
                if ((this._SiteName != value))
                {
                    this.SendPropertyChanging();
                    this._SiteName = value;
                    this.SendPropertyChanged("SiteName");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_VarFullName", DbType="NVarChar(100)")]
        public string VarFullName
        {
            get
            {
                return this._VarFullName;
            }
            set
            {
                if ((this._VarFullName != value))
                {
                    this.SendPropertyChanging();
                    this._VarFullName = value;
                    this.SendPropertyChanged("VarFullName");
                }
            }
        }

        /// <summary>
        /// Joins this id to CoValueList.CoListId. This side carries no foreign key of its own, so
        /// only the child rows hold the link in the database.
        /// </summary>
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="CooList_CoValueList", Storage="_CoValueLists", ThisKey="id", OtherKey="CoListId")]
        public EntitySet<CoValueList> CoValueLists
        {
            get
            {
                return this._CoValueLists;
            }
            set
            {
                // Assign replaces the current contents with the given rows. Each removed row goes
                // through detach_CoValueLists and each added row through attach_CoValueLists.
                this._CoValueLists.Assign(value);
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

        /// <summary>
        /// Raises PropertyChanging on this parent so the tracker notes it, then points the row
        /// here. The row's setter then copies id into its CoListId.
        /// </summary>
        private void attach_CoValueLists(CoValueList entity)
        {
            this.SendPropertyChanging();
            entity.CooList = this;
        }

        /// <summary>
        /// A row's CooList association has DeleteOnNull. A row removed here and left without a
        /// parent is therefore deleted when changes are submitted, not just unlinked.
        /// </summary>
        private void detach_CoValueLists(CoValueList entity)
        {
            this.SendPropertyChanging();
            entity.CooList = null;
        }
    }
}
