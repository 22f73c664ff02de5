/*
 * Defines a page of results a service can return. It holds the page's items, its index and size,
 * and a count and three long sums over the list. PagedList stores only what its constructor is
 * given and exposes it through the interface.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Acc4Service.Core
{
    /// <summary>
    /// One page of a list, with the list's count and three sums over it.
    /// </summary>
    public interface IPagedList<T>
    {
        List<T> Items { get; }
        int PageIndex { get; }
        int PageSize { get; }
        int TotalCount { get; }
        long TotalSum1 { get; }
        long TotalSum2 { get; }
        long TotalSum3 { get; }
    }

    [Serializable]
    [DataContract]
    public class PagedList<T> : IPagedList<T>
    {
        /// <summary>
        /// Nothing is checked or computed here. Items, index, size, count and sums are kept as
        /// passed, so the totals describe the whole list only if the caller computed them that way.
        /// </summary>
        public PagedList(List<T> items, int pageIndex, int pageSize, int totalCount, long totalSum1, long totalSum2, long totalSum3)
        {
            Items = items;
            PageIndex = pageIndex;
            PageSize = pageSize;
            TotalCount = totalCount;
            TotalSum1 = totalSum1;
            TotalSum2 = totalSum2;
            TotalSum3 = totalSum3;
        }

        /// <summary>
        /// The setters are private, yet DataContractSerializer still fills them on the receiving
        /// side without needing a parameterless constructor.
        /// </summary>
        [DataMember]
        public List<T> Items { get; private set; }
        [DataMember]
        public int PageIndex { get; private set; }
        [DataMember]
        public int PageSize { get; private set; }
        [DataMember]
        public int TotalCount { get; private set; }
        [DataMember]
        public long TotalSum1 { get; private set; }
        [DataMember]
        public long TotalSum2 { get; private set; }
        [DataMember]
        public long TotalSum3 { get; private set; }
    }
}
