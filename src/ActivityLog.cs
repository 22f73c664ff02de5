/*
 * Maps one row of the ActivityLog table to an object that LINQ to SQL can load, insert and update.
 * Each column attribute names a private field as its storage, so the data context reads and writes
 * those fields directly when it materialises rows, while application code goes through the
 * property setters. Every setter acts only when the value really differs: it raises
 * PropertyChanging before the write and PropertyChanged after it. This lets the data context
 * record original values and track the row as modified without keeping its own copy.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;
using System.ComponentModel;

namespace AccAllService
{
    [Table(Name="dbo.ActivityLog")]
	public class ActivityLog : INotifyPropertyChanging, INotifyPropertyChanged
	{

		/// <summary>
		/// Shared by every instance and every property. The change tracker only needs to learn that
		/// the entity is about to change, not which member, so the empty name saves allocating new
		/// arguments on each set.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);

		private int _Id;

		private int _ActivityLogTypeId;

		private int _CustomerId;

		private string _Comment;

		private System.DateTime _CreatedOnUtc;

		private string _IpAddress;

		private string _OldValue_Char;

		private string _NewValue_Char;

		private System.Nullable<long> _OldValue_Num;

		private System.Nullable<long> _NewValue_Num;

		private string _FK_Document;

		private System.Nullable<int> _DD_RowNo;

		private string _UrlAddressVisited;

		public ActivityLog()
		{
		}

		/// <summary>
		/// The database fills this identity column, so a value set before insert is not sent.
		/// AutoSync.OnInsert copies the generated key back into _Id after SubmitChanges inserts the
		/// row.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				// Assigning the value already held raises no events, so the row is not marked
				// modified. Every setter in this class uses the same guard.
				if ((this._Id != value))
				{
					this.SendPropertyChanging();
					this._Id = value;
					this.SendPropertyChanged("Id");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ActivityLogTypeId", DbType="Int NOT NULL")]
		public int ActivityLogTypeId
		{
			get
			{
				return this._ActivityLogTypeId;
			}
			set
			{
				if ((this._ActivityLogTypeId != value))
				{
					this.SendPropertyChanging();
					this._ActivityLogTypeId = value;
					this.SendPropertyChanged("ActivityLogTypeId");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomerId", DbType="Int NOT NULL")]
		public int CustomerId
		{
			get
			{
				return this._CustomerId;
			}
			set
			{
				if ((this._CustomerId != value))
				{
					this.SendPropertyChanging();
					this._CustomerId = value;
					this.SendPropertyChanged("CustomerId");
				}
			}
		}

		/// <summary>
		/// The column is NOT NULL and the mapping says CanBeNull=false, so submitting a row with a
		/// null Comment fails, while an empty string is accepted.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Comment", DbType="NVarChar(MAX) NOT NULL", CanBeNull=false)]
		public string Comment
		{
			get
			{
				return this._Comment;
			}
			set
			{
				if ((this._Comment != value))
				{
					this.SendPropertyChanging();
					this._Comment = value;
					this.SendPropertyChanged("Comment");
				}
			}
		}

		/// <summary>
		/// SQL datetime cannot hold DateTime.MinValue. An instance whose CreatedOnUtc was never
		/// assigned still holds that default and fails on insert, so set a real timestamp first.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreatedOnUtc", DbType="DateTime NOT NULL")]
		public System.DateTime CreatedOnUtc
		{
			get
			{
				return this._CreatedOnUtc;
			}
			set
			{
				if ((this._CreatedOnUtc != value))
				{
					this.SendPropertyChanging();
					this._CreatedOnUtc = value;
					this.SendPropertyChanged("CreatedOnUtc");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IpAddress", DbType="NVarChar(200)")]
		public string IpAddress
		{
			get
			{
				return this._IpAddress;
			}
			set
			{
				if ((this._IpAddress != value))
				{
					this.SendPropertyChanging();
					this._IpAddress = value;
					this.SendPropertyChanged("IpAddress");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OldValue_Char", DbType="NVarChar(MAX)")]
		public string OldValue_Char
		{
			get
			{
				return this._OldValue_Char;
			}
			set
			{
				if ((this._OldValue_Char != value))
				{
					this.SendPropertyChanging();
					this._OldValue_Char = value;
					this.SendPropertyChanged("OldValue_Char");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NewValue_Char", DbType="NVarChar(MAX)")]
		public string NewValue_Char
		{
			get
			{
				return this._NewValue_Char;
			}
			set
			{
				if ((this._NewValue_Char != value))
				{
					this.SendPropertyChanging();
					this._NewValue_Char = value;
					this.SendPropertyChanged("NewValue_Char");
				}
			}
		}

		/// <summary>
		/// Comparison of nullable values is lifted: null against null counts as equal and raises
		/// nothing, while null against 5 counts as a change.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_OldValue_Num", DbType="BigInt")]
		public System.Nullable<long> OldValue_Num
		{
			get
			{
				return this._OldValue_Num;
			}
			set
			{
				if ((this._OldValue_Num != value))
				{
					this.SendPropertyChanging();
					this._OldValue_Num = value;
					this.SendPropertyChanged("OldValue_Num");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_NewValue_Num", DbType="BigInt")]
		public System.Nullable<long> NewValue_Num
		{
			get
			{
				return this._NewValue_Num;
			}
			set
			{
				if ((this._NewValue_Num != value))
				{
					this.SendPropertyChanging();
					this._NewValue_Num = value;
					this.SendPropertyChanged("NewValue_Num");
				}
			}
		}

		/// <summary>
		/// The column holds at most five characters. The property does not check length, so a
		/// longer string fails only when the row is written.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FK_Document", DbType="NVarChar(5)")]
		public string FK_Document
		{
			get
			{
				return this._FK_Document;
			}
			set
			{
				if ((this._FK_Document != value))
				{
					this.SendPropertyChanging();
					this._FK_Document = value;
					this.SendPropertyChanged("FK_Document");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DD_RowNo", DbType="Int")]
		public System.Nullable<int> DD_RowNo
		{
			get
			{
				return this._DD_RowNo;
			}
			set
			{
				if ((this._DD_RowNo != value))
				{
					this.SendPropertyChanging();
					this._DD_RowNo = value;
					this.SendPropertyChanged("DD_RowNo");
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UrlAddressVisited", DbType="NVarChar(MAX)")]
		public string UrlAddressVisited
		{
			get
			{
				return this._UrlAddressVisited;
			}
			set
			{
				if ((this._UrlAddressVisited != value))
				{
					this.SendPropertyChanging();
					this._UrlAddressVisited = value;
					this.SendPropertyChanged("UrlAddressVisited");
				}
			}
		}

		public event PropertyChangingEventHandler PropertyChanging;

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Subscribers are called only if any exist. The method is virtual, so a subclass can
		/// override how change notification is sent.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}

		/// <summary>
		/// Unlike the changing event, this one carries the member name, so fresh arguments are
		/// allocated on each call.
		/// </summary>
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
