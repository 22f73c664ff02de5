/*
 * Maps a row of the User table. The name is bracketed in the Table attribute because USER is a
 * reserved word in SQL Server. A row is identified by the pair U_Code and FK_Company, both marked
 * as primary key, while Id is a separate database-generated number outside the key. Setters raise
 * PropertyChanging and then PropertyChanged only on real changes, letting the data context track
 * modified rows without keeping copies.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.ComponentModel;

namespace AccAllService
{
    [Table(Name="dbo.[User]")]
    public class User : INotifyPropertyChanging, INotifyPropertyChanged
    {

        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

        private string _U_Code;

        private string _U_UserName;

        private string _U_Password;

        private string _FK_FinanceYear;

        private string _FK_Company;

        private string _BackGroundPic;

        private int _ID_User;

        private int _Id;

        private byte _IsLockedByUser;

        public User()
        {
        }

        /// <summary>
        /// NChar is fixed width, so SQL Server pads shorter codes with spaces: "AB" is stored and
        /// read back as "AB ", and comparing that with "AB" in C# reports a difference. Because
        /// this is part of the key, LINQ to SQL rejects a change to it on a tracked object when
        /// changes are submitted.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_U_Code", DbType="NChar(3) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
        public string U_Code
        {
            get
            {
                return this._U_Code;
            }
            set
            {
                if ((this._U_Code != value))
                {
                    this.SendPropertyChanging();
                    this._U_Code = value;
                    this.SendPropertyChanged("U_Code");
                }
            }
        }

        /// <summary>
        /// At most twenty characters fit in the column; the setter does not check the length.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_U_UserName", DbType="NVarChar(20) NOT NULL", CanBeNull=false)]
        public string U_UserName
        {
            get
            {
                return this._U_UserName;
            }
            set
            {
                if ((this._U_UserName != value))
                {
                    this.SendPropertyChanging();
                    this._U_UserName = value;
                    this.SendPropertyChanged("U_UserName");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_U_Password", DbType="NVarChar(20) NOT NULL", CanBeNull=false)]
        public string U_Password
        {
            get
            {
                return this._U_Password;
            }
            set
            {
                if ((this._U_Password != value))
                {
                    this.SendPropertyChanging();
                    this._U_Password = value;
                    this.SendPropertyChanged("U_Password");
                }
            }
        }

        /// <summary>
        /// This is the only nullable NChar key-like column here, and it is also padded to four
        /// characters.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FK_FinanceYear", DbType="NChar(4)")]
        public string FK_FinanceYear
        {
            get
            {
                return this._FK_FinanceYear;
            }
            set
            {
                if ((this._FK_FinanceYear != value))
                {
                    this.SendPropertyChanging();
                    this._FK_FinanceYear = value;
                    this.SendPropertyChanged("FK_FinanceYear");
                }
            }
        }

        /// <summary>
        /// The second half of the key. Two rows may share a U_Code as long as FK_Company differs,
        /// and LINQ to SQL matches loaded rows to cached objects by this pair.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FK_Company", DbType="NChar(3) NOT NULL", CanBeNull=false, IsPrimaryKey=true)]
        public string FK_Company
        {
            get
            {
                return this._FK_Company;
            }
            set
            {
                if ((this._FK_Company != value))
                {
                    this.SendPropertyChanging();
                    this._FK_Company = value;
                    this.SendPropertyChanged("FK_Company");
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_BackGroundPic", DbType="NChar(30)")]
        public string BackGroundPic
        {
            get
            {
                return this._BackGroundPic;
            }
            set
            {
                if ((this._BackGroundPic != value))
                {
                    this.SendPropertyChanging();
                    this._BackGroundPic = value;
                    this.SendPropertyChanged("BackGroundPic");
                }
            }
        }

        /// <summary>
        /// A NOT NULL int that this mapping neither generates nor links to Id, so the caller must
        /// set it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ID_User", DbType="Int NOT NULL")]
        public int ID_User
        {
            get
            {
                return this._ID_User;
            }
            set
            {
                if ((this._ID_User != value))
                {
                    this.SendPropertyChanging();
                    this._ID_User = value;
                    this.SendPropertyChanged("ID_User");
                }
            }
        }

        /// <summary>
        /// Generated by the database. With AutoSync.Always it is read back after every insert and
        /// update, so any value assigned here is overwritten. It is not a key, so the identity
        /// cache does not use it.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.Always, DbType="Int NOT NULL IDENTITY", IsDbGenerated=true)]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if ((this._Id != value))
                {
                    this.SendPropertyChanging();
                    this._Id = value;
                    this.SendPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// TinyInt maps to byte, so only values from 0 to 255 fit.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IsLockedByUser", DbType="TinyInt NOT NULL")]
        public byte IsLockedByUser
        {
            get
            {
                return this._IsLockedByUser;
            }
            set
            {
                if ((this._IsLockedByUser != value))
                {
                    this.SendPropertyChanging();
                    this._IsLockedByUser = value;
                    this.SendPropertyChanged("IsLockedByUser");
                }
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The same shared empty-name arguments serve every property, since the tracker needs only
        /// the entity.
        /// </summary>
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
