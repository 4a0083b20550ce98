/*
 * Enables, shows and launches the functions of a main-menu navigation page according to what the
 * MDI parent's main menu holds. The constructor fills subMenusTitle with the keys this page knows.
 * On load, MenuFunctionCollector.Collect gets the parent's menu strip, those keys and menusTitle,
 * and permissoinCtl then enables buttons and shows drop-down items by membership in menusTitle.
 * Click handlers pass the same keys to ToolUtil.RunFuction, so a key added or changed must change
 * in the list, the check and the handler together.
 */
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Util;
using MenuCollection;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using StringTable = StringLookup.StringTable;

namespace Alritec.Framework.MainForm
{
	public partial class MainMenuForm : BaseNavForm
	{
		/// <summary>
		/// Handed to Collect in the load handler, then read by permissoinCtl; while it is empty,
		/// every gated button is disabled and every drop-down item is hidden.
		/// </summary>
		private List<string> menusTitle;

		private List<string> subMenusTitle;

		public MainMenuForm()
		{
			menusTitle = new List<string>();
			// The functions of this page's buttons and drop-down items, looked for in the main menu.
			subMenusTitle = new List<string> { StringTable.Get(0x1822), StringTable.Get(0x1860), StringTable.Get(0x18A2), StringTable.Get(0x19E4), StringTable.Get(0x1A12), StringTable.Get(0x1A40), StringTable.Get(0x18DC), StringTable.Get(0x191E), StringTable.Get(0x1960), StringTable.Get(0x19A2), StringTable.Get(0x1A6A), StringTable.Get(0x1A96), StringTable.Get(0x1AC0) };
			InitializeComponent();
		}

		private void MainMenuForm_Load(object sender, EventArgs e)
		{
			// MdiParent is dereferenced here, so the form must be shown as an MDI child. Collect
			// runs before permissoinCtl because permissoinCtl reads menusTitle.
			MenuFunctionCollector.Collect(base.MdiParent.MainMenuStrip, subMenusTitle, menusTitle);
			permissoinCtl();
		}

		/// <summary>
		/// Each plain button is enabled when its own key is in menusTitle. The two buttons that
		/// open drop-downs are enabled when any of their items' keys is present, and each item is
		/// visible only for its own key.
		/// </summary>
		private void permissoinCtl()
		{
			// When Check returns false, nothing is set and the controls keep their designer state:
			// enabled and visible.
			if (StringTable.Check(0x90))
			{
				btnbbgl.Enabled = menusTitle.Contains(StringTable.Get(0x1822));
				btnszwh.Enabled = menusTitle.Contains(StringTable.Get(0x1860));
				btnmssz.Enabled = menusTitle.Contains(StringTable.Get(0x18A2));
				btnqkcx.Enabled = menusTitle.Contains(StringTable.Get(0x19E4));
				btnljci.Enabled = menusTitle.Contains(StringTable.Get(0x1A12));
				btnxxyha.Enabled = menusTitle.Contains(StringTable.Get(0x1A40));
				// For example, if only key 0x191E was found, btnFPkj is enabled and its drop-down
				// shows only ToolStripMenuItem1.
				btnFPkj.Enabled = (menusTitle.Contains(StringTable.Get(0x18DC)) || menusTitle.Contains(StringTable.Get(0x191E)) || menusTitle.Contains(StringTable.Get(0x1960)) || menusTitle.Contains(StringTable.Get(0x19A2)));
				btnFPGuanLi.Enabled = (menusTitle.Contains(StringTable.Get(0x1A6A)) || menusTitle.Contains(StringTable.Get(0x1A96)) || menusTitle.Contains(StringTable.Get(0x1AC0)));
				ToolStripMenuItem6.Visible = menusTitle.Contains(StringTable.Get(0x18DC));
				ToolStripMenuItem1.Visible = menusTitle.Contains(StringTable.Get(0x191E));
				ToolStripMenuItem4.Visible = menusTitle.Contains(StringTable.Get(0x1960));
				ToolStripMenuItem7.Visible = menusTitle.Contains(StringTable.Get(0x19A2));
				fpgl_hztjd.Visible = menusTitle.Contains(StringTable.Get(0x1A6A));
				fpgl_xfqd.Visible = menusTitle.Contains(StringTable.Get(0x1A96));
				ToolStripMenuItem17.Visible = menusTitle.Contains(StringTable.Get(0x1AC0));
			}
		}

		private void RunPrivateFunction(string category)
		{
			ToolUtil.RunFuction(category);
		}

		private void btnbbgl_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1822));
		}

		private void btnszwh_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1860));
		}

		private void btnmssz_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x18A2));
		}

		private void btnqkcx_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x19E4));
		}

		private void btnljci_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1A12));
		}

		private void btnxxyha_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1A40));
		}

		private void btnFPkj_Click(object sender, EventArgs e)
		{
			// The cast holds because this handler is wired only to btnFPkj's Click.
			Button btn = (Button)sender;
			// The drop-down is anchored at the button's top-left corner and opens below and to the
			// left.
			fpkjcd.Show(btn, new Point(0, 0), ToolStripDropDownDirection.BelowLeft);
		}

		private void btnFPGuanLi_Click(object sender, EventArgs e)
		{
			Button btn = (Button)sender;
			fpgl.Show(btn, new Point(0, 0), ToolStripDropDownDirection.BelowLeft);
		}

		private void fpgl_hztjd_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1A6A));
		}

		private void fpgl_xfqd_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1A96));
		}

		private void ToolStripMenuItem6_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x18DC));
		}

		private void ToolStripMenuItem1_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x191E));
		}

		private void ToolStripMenuItem4_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1960));
		}

		private void ToolStripMenuItem7_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x19A2));
		}

		/// <summary>
		/// This button is never gated by permissoinCtl.
		/// </summary>
		private void btnCState_Click(object sender, EventArgs e)
		{
			try
			{
				new cpyStateInfo().ShowDialog();
			}
			catch (Exception ex2)
			{
				// Any exception from opening the dialog is shown in a message box after a prefix
				// string, rather than propagating out of the click.
				MessageBoxHelper.Show(StringTable.Get(0x1AE4) + ex2.Message);
			}
		}

		private void ToolStripMenuItem17_Click(object sender, EventArgs e)
		{
			RunPrivateFunction(StringTable.Get(0x1AC0));
		}
	}
}
