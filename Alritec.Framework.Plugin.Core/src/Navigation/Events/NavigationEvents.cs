using System;
using Alritec.Framework.Plugin.Core.Controls;
using FlagStorage;

namespace Navigation.Events
{
    /// <summary>A leaf of the navigation menu was clicked.</summary>
    internal delegate void NodeActivatedHandler(object sender, NodeSelectedEventArgs e);

    /// <summary>The navigation menu was shown or hidden.</summary>
    internal delegate void ToggleChangedHandler(object sender, ToggleEventArgs e);

    /// <summary>Carries the menu node that was activated.</summary>
    internal class NodeSelectedEventArgs : EventArgs
    {
        public NodeSelectedEventArgs(NavigateMenuNode node)
        {
            Node = node;
        }

        public NavigateMenuNode Node { get; private set; }
    }
}
