/*
 * A toolbar split button named and labeled from a Function, whose drop-down list is refilled from
 * the given items each time it opens. Only ToolStripItem entries are added, and anything else in
 * the list is skipped. OnFunctionStatusChanged sets Enabled from the sender's CanRun result.
 */
using Alritec.Framework.Plugin.Core.Plugin;
using Alritec.Framework.Plugin.Core.Toolbar;
using EventData;
using System;
using System.Collections;
using System.Windows.Forms;

namespace SplitButtons
{
	internal sealed class DynamicSplitButton : ToolStripSplitButton
	{
		private ArrayList items;

		private Function function;

		private object owner;

		internal DynamicSplitButton(Function function, object owner, ArrayList items)
		{
			this.function = function;
			this.owner = owner;
			// A null list becomes empty, so opening the drop-down just clears it.
			this.items = items ?? new ArrayList();
			this.Name = function.Id;
			this.Text = function.Text;
		}

		private void OnFunctionStatusChanged(Function sender, StatusEventArgs args)
		{
			this.Enabled = sender.CanRun();
		}

		private void RebuildDropDownItems()
		{
			// Clearing first keeps repeated openings from adding the same entries twice.
			this.DropDownItems.Clear();
			IEnumerator enumerator = this.items.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					object current = enumerator.Current;
					bool flag = !(current is ToolStripItem);
					if (!flag)
					{
						this.DropDownItems.Add((ToolStripItem)current);
					}
				}
			}
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				bool flag2 = disposable != null;
				if (flag2)
				{
					disposable.Dispose();
				}
			}
		}

		protected override void OnDropDownShow(EventArgs e)
		{
			bool flag = this.function != null;
			if (flag)
			{
				this.RebuildDropDownItems();
			}
			base.OnDropDownShow(e);
		}
	}
}
