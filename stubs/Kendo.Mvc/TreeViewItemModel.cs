// Stand-in for the Kendo.Mvc package, which no registry here serves: the one class the service
// uses, with the members it calls.
using System.Collections.Generic;

namespace Kendo.Mvc.UI
{
    /// <summary>
    /// A node of a tree view: its id, its text and the nodes under it.
    /// </summary>
    public class TreeViewItemModel
    {
        public TreeViewItemModel()
        {
            Items = new List<TreeViewItemModel>();
        }

        public string Id { get; set; }
        public string Text { get; set; }
        public bool HasChildren { get; set; }
        public List<TreeViewItemModel> Items { get; set; }
    }
}
