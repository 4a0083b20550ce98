/*
 * A toolbar separator item that inherits right-to-left layout and keeps the owning object passed
 * by the factory.
 */
using System.Windows.Forms;

namespace Separators
{
	internal sealed class ToolBarSeparator : ToolStripSeparator
	{
		private object owner;

		internal ToolBarSeparator(object owner)
		{
			this.RightToLeft = RightToLeft.Inherit;
			this.owner = owner;
		}
	}
}
