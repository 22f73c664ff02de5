/*
 * Gives LINQ to SQL access to the database through one typed property per mapped entity. Because
 * it is built from a connection string alone, the context takes its mappings from the Table and
 * Column attributes on the entity classes. A property therefore works only for a class that
 * carries them. Each property calls GetTable<T> for its type. Rows loaded or added through a table
 * are tracked by this context until SubmitChanges writes them.
 */
using System.Data.Linq;
using Acc4Service.Core.Domain.AccHolder;
using Acc4Service.Core.Domain.Common;
using Acc4Service.Core.Domain.Configuration;
using Acc4Service.Core.Domain.Customers;
using Acc4Service.Core.Domain.Directory;
using Acc4Service.Core.Domain.Localization;
using Acc4Service.Core.Domain.Logging;
using Acc4Service.Core.Domain.Media;
using Acc4Service.Core.Domain.Messages;
using Acc4Service.Core.Domain.Polls;
using Acc4Service.Core.Domain.Security;
using Acc4Service.Core.Domain.Seo;
using Acc4Service.Core.Domain.Stores;
using Acc4Service.Core.Domain.Topics;

namespace AccAllService
{
    /// <summary>
    /// The LINQ to SQL context over the database, with a table for each entity DbAcc writes.
    /// </summary>
    public class DataContext : System.Data.Linq.DataContext
    {
        /// <summary>
        /// Passes the connection string straight to the base context. Because this class's name
        /// matches System.Data.Linq.DataContext, the base type is named in full.
        /// </summary>
        public DataContext(string connection) : base(connection)
        {
        }

        public Table<AclRecord> AclRecords { get { return GetTable<AclRecord>(); } }
        public Table<ActivityLogType> ActivityLogTypes { get { return GetTable<ActivityLogType>(); } }
        public Table<ActivityLog> ActivityLogs { get { return GetTable<ActivityLog>(); } }
        public Table<AddressAttributeValue> AddressAttributeValues { get { return GetTable<AddressAttributeValue>(); } }
        public Table<AddressAttribute> AddressAttributes { get { return GetTable<AddressAttribute>(); } }
        public Table<Address> Addresses { get { return GetTable<Address>(); } }
        public Table<City> Cities { get { return GetTable<City>(); } }
        public Table<Country> Countries { get { return GetTable<Country>(); } }
        public Table<CustomerAttributeValue> CustomerAttributeValues { get { return GetTable<CustomerAttributeValue>(); } }
        public Table<CustomerAttribute> CustomerAttributes { get { return GetTable<CustomerAttribute>(); } }
        /// <summary>
        /// The key column of CustomerInfo is id, mapped through the lowercase property; the Id
        /// property is not a column.
        /// </summary>
        public Table<CustomerInfo> CustomerInfos { get { return GetTable<CustomerInfo>(); } }
        public Table<CustomerRole> CustomerRoles { get { return GetTable<CustomerRole>(); } }
        /// <summary>
        /// Rows here use a two-column key with no generated value, so the caller sets both ids.
        /// </summary>
        public Table<Customer_CustomerRole_Mapping> Customer_CustomerRole_Mappings { get { return GetTable<Customer_CustomerRole_Mapping>(); } }
        /// <summary>
        /// Customer maps Id, CustomerGuid, Email and Username. CustomerLastDbId is not a column, so
        /// it is null on rows loaded from here.
        /// </summary>
        public Table<Customer> Customers { get { return GetTable<Customer>(); } }
        /// <summary>
        /// The property is named Descriptions but holds Description rows of dbo.Description. The
        /// Descriptions class of dbo.Descriptions has no property in this context.
        /// </summary>
        public Table<Description> Descriptions { get { return GetTable<Description>(); } }
        public Table<EmailAccount> EmailAccounts { get { return GetTable<EmailAccount>(); } }
        public Table<ExternalAuthenticationRecord> ExternalAuthenticationRecords { get { return GetTable<ExternalAuthenticationRecord>(); } }
        public Table<GenericAttribute> GenericAttributes { get { return GetTable<GenericAttribute>(); } }
        public Table<Language> Languages { get { return GetTable<Language>(); } }
        public Table<LocaleStringResource> LocaleStringResources { get { return GetTable<LocaleStringResource>(); } }
        public Table<LocalizedProperty> LocalizedProperties { get { return GetTable<LocalizedProperty>(); } }
        public Table<Log> Logs { get { return GetTable<Log>(); } }
        public Table<MeasureDimension> MeasureDimensions { get { return GetTable<MeasureDimension>(); } }
        public Table<MeasureWeight> MeasureWeights { get { return GetTable<MeasureWeight>(); } }
        public Table<MessageTemplate> MessageTemplates { get { return GetTable<MessageTemplate>(); } }
        /// <summary>
        /// Keyed by the pair PermissionRecord_Id and CustomerRole_Id, neither of which the database
        /// generates.
        /// </summary>
        public Table<PermissionRecord_Role_Mapping> PermissionRecord_Role_Mappings { get { return GetTable<PermissionRecord_Role_Mapping>(); } }
        public Table<PermissionRecord> PermissionRecords { get { return GetTable<PermissionRecord>(); } }
        public Table<Picture> Pictures { get { return GetTable<Picture>(); } }
        public Table<PollAnswer> PollAnswers { get { return GetTable<PollAnswer>(); } }
        public Table<PollVotingRecord> PollVotingRecords { get { return GetTable<PollVotingRecord>(); } }
        public Table<Poll> Polls { get { return GetTable<Poll>(); } }
        public Table<QueuedEmail> QueuedEmails { get { return GetTable<QueuedEmail>(); } }
        /// <summary>
        /// ScheduleTask maps columns beyond its key, so its rows can be changed field by field and
        /// submitted.
        /// </summary>
        public Table<ScheduleTask> ScheduleTasks { get { return GetTable<ScheduleTask>(); } }
        public Table<SearchTerm> SearchTerms { get { return GetTable<SearchTerm>(); } }
        public Table<Setting> Settings { get { return GetTable<Setting>(); } }
        public Table<StateProvince> StateProvinces { get { return GetTable<StateProvince>(); } }
        public Table<StoreMapping> StoreMappings { get { return GetTable<StoreMapping>(); } }
        public Table<Store> Stores { get { return GetTable<Store>(); } }
        public Table<TopicTemplate> TopicTemplates { get { return GetTable<TopicTemplate>(); } }
        public Table<Topic> Topics { get { return GetTable<Topic>(); } }
        public Table<UrlRecord> UrlRecords { get { return GetTable<UrlRecord>(); } }
    }
}
