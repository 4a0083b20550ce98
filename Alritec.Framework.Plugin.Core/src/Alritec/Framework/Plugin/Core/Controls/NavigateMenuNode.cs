using System.Collections.ObjectModel;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>
    /// One entry of the navigation tree: Name is its function id, Text its caption, SimpleText
    /// its short caption, ImageKey its icon, Node its children.
    /// </summary>
    public class NavigateMenuNode
    {
        private string simpleText;

        public string Name { get; set; }

        public string Text { get; set; }

        /// <summary>Short caption; the caption when not set.</summary>
        public string SimpleText
        {
            get { return string.IsNullOrEmpty(simpleText) ? Text : simpleText; }
            set { simpleText = value; }
        }

        public string ImageKey { get; set; }

        public bool IsExpand { get; set; }

        /// <summary>What the entry runs (the command TreeLoader puts in it).</summary>
        public object Tag { get; set; }

        public NavigateMenuNodeCollection Node { get; set; }

        public NavigateMenuNode()
        {
            Node = new NavigateMenuNodeCollection();
        }
    }

    /// <summary>The children of a navigation entry.</summary>
    public class NavigateMenuNodeCollection : Collection<NavigateMenuNode>
    {
    }
}
