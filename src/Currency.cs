/*
 * Maps the Currency table as plain properties with no change notifications. Because the class does
 * not implement INotifyPropertyChanging, LINQ to SQL keeps a copy of each tracked instance and
 * finds changes by comparing values when changes are submitted. No member is marked as primary
 * key, so LINQ to SQL treats the table as read-only: rows can be queried, but inserting, updating
 * or deleting them through a data context throws.
 */
using System;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using System.Data;

namespace AccAllService
{
    [Table(Name="dbo.Currency")]
    public class Currency
    {

        private int _Id;

        private string _Name;

        private string _CurrencyCode;

        private decimal _Rate;

        private string _DisplayLocale;

        private string _CustomFormatting;

        private bool _LimitedToStores;

        private bool _Published;

        private int _DisplayOrder;

        private System.DateTime _CreatedOnUtc;

        private System.DateTime _UpdatedOnUtc;

        private int _RoundingTypeId;

        /// <summary>
        /// Leaves every field at its default. Strings are null, even though Name and CurrencyCode
        /// map to NOT NULL columns; numbers are 0, flags false and dates DateTime.MinValue.
        /// </summary>
        public Currency()
        {
        }

        /// <summary>
        /// A plain column: it has neither IsPrimaryKey nor IsDbGenerated, so its value comes only
        /// from the row as read.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Id", DbType="Int NOT NULL")]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // As in every setter in this class, the comparison only skips a redundant write;
                // nothing is notified either way.
                if ((this._Id != value))
                {
                    this._Id = value;
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="NVarChar(50) NOT NULL", CanBeNull=false)]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if ((this._Name != value))
                {
                    this._Name = value;
                }
            }
        }

        /// <summary>
        /// At most five characters fit in the column, and nothing here checks the length.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CurrencyCode", DbType="NVarChar(5) NOT NULL", CanBeNull=false)]
        public string CurrencyCode
        {
            get
            {
                return this._CurrencyCode;
            }
            set
            {
                if ((this._CurrencyCode != value))
                {
                    this._CurrencyCode = value;
                }
            }
        }

        /// <summary>
        /// The column keeps four decimal places and fourteen digits before the point, a narrower
        /// range than C# decimal can hold.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Rate", DbType="Decimal(18,4) NOT NULL")]
        public decimal Rate
        {
            get
            {
                return this._Rate;
            }
            set
            {
                if ((this._Rate != value))
                {
                    this._Rate = value;
                }
            }
        }

        /// <summary>
        /// DisplayLocale and CustomFormatting are the only nullable string columns in this mapping,
        /// so either may come back null.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayLocale", DbType="NVarChar(50)")]
        public string DisplayLocale
        {
            get
            {
                return this._DisplayLocale;
            }
            set
            {
                if ((this._DisplayLocale != value))
                {
                    this._DisplayLocale = value;
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CustomFormatting", DbType="NVarChar(50)")]
        public string CustomFormatting
        {
            get
            {
                return this._CustomFormatting;
            }
            set
            {
                if ((this._CustomFormatting != value))
                {
                    this._CustomFormatting = value;
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LimitedToStores", DbType="Bit NOT NULL")]
        public bool LimitedToStores
        {
            get
            {
                return this._LimitedToStores;
            }
            set
            {
                if ((this._LimitedToStores != value))
                {
                    this._LimitedToStores = value;
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Published", DbType="Bit NOT NULL")]
        public bool Published
        {
            get
            {
                return this._Published;
            }
            set
            {
                if ((this._Published != value))
                {
                    this._Published = value;
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DisplayOrder", DbType="Int NOT NULL")]
        public int DisplayOrder
        {
            get
            {
                return this._DisplayOrder;
            }
            set
            {
                if ((this._DisplayOrder != value))
                {
                    this._DisplayOrder = value;
                }
            }
        }

        /// <summary>
        /// SQL datetime cannot hold DateTime.MinValue, which is the value left in any instance
        /// whose date was never set.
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
                    this._CreatedOnUtc = value;
                }
            }
        }

        /// <summary>
        /// Nothing in this class updates this value when other properties change.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_UpdatedOnUtc", DbType="DateTime NOT NULL")]
        public System.DateTime UpdatedOnUtc
        {
            get
            {
                return this._UpdatedOnUtc;
            }
            set
            {
                if ((this._UpdatedOnUtc != value))
                {
                    this._UpdatedOnUtc = value;
                }
            }
        }

        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RoundingTypeId", DbType="Int NOT NULL")]
        public int RoundingTypeId
        {
            get
            {
                return this._RoundingTypeId;
            }
            set
            {
                if ((this._RoundingTypeId != value))
                {
                    this._RoundingTypeId = value;
                }
            }
        }
    }
}
