/*
 * Walks a menu strip's items recursively and gathers the FunctionID of each leaf MenuCommand into
 * lists the caller supplies. Collect keeps only IDs present in functionIds and descends through
 * CollectSubMenuFunctionIds. GetShowNoticeMenuName records every leaf ID and, separately, the
 * enabled ones, through CollectAll. Items with drop-down children are only descended into and
 * never tested themselves, and items that are not ToolStripMenuItem are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core.Menu;

namespace MenuCollection
{
    internal class MenuFunctionCollector
    {
        /// <summary>
        /// 收集工具栏中在功能列表内的菜单功能ID
        /// </summary>
        /// <param name="toolStrip"></param>
        /// <param name="functionIds"></param>
        /// <param name="foundIds"></param>
        internal static void Collect(ToolStrip toolStrip, List<string> functionIds, List<string> foundIds)
        {
            // The output list is cleared only here, so the recursion keeps appending to it. An ID
            // held by several menu items is added once per item.
            foundIds.Clear();

            foreach (ToolStripItem item in toolStrip.Items)
            {
                if (!(item is ToolStripMenuItem))
                {
                    continue;
                }
                if (((ToolStripMenuItem)item).DropDownItems.Count > 0)
                {
                    CollectSubMenuFunctionIds((ToolStripMenuItem)item, functionIds, foundIds);
                    continue;
                }
                // A leaf that is a ToolStripMenuItem but not a MenuCommand adds nothing.
                MenuCommand f = item as MenuCommand;
                if (f != null && functionIds.Contains(f.FunctionID))
                {
                    foundIds.Add(f.FunctionID);
                
                }
            }
        }

        /// <summary>
        /// 收集菜单中全部功能ID（menuIds），以及其中可用的功能ID（shownIds）
        /// </summary>
        internal static void GetShowNoticeMenuName(ToolStrip toolStrip, List<string> menuIds, List<string> shownIds)
        {
            // Both lists are reset before the walk, so repeated calls do not accumulate entries.
            menuIds.Clear();
            shownIds.Clear();
            CollectAll(toolStrip.Items, menuIds, shownIds);
        }

        private static void CollectAll(ToolStripItemCollection items, List<string> menuIds, List<string> shownIds)
        {
            foreach (ToolStripItem item in items)
            {
                ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                if (menuItem == null)
                {
                    continue;
                }
                // Unlike Collect, no filter list applies here, so every leaf command goes into
                // menuIds.
                if (menuItem.DropDownItems.Count > 0)
                {
                    CollectAll(menuItem.DropDownItems, menuIds, shownIds);
                    continue;
                }
                MenuCommand f = item as MenuCommand;
                if (f != null)
                {
                    menuIds.Add(f.FunctionID);
                    // shownIds is always a subset of menuIds and keeps the same order.
                    if (f.Enabled)
                    {
                        shownIds.Add(f.FunctionID);
                    }
                }
            }
        }

        /// <summary>
        /// 递归所有的子菜单
        /// </summary>
        /// <param name="menuItem"></param>
        /// <param name="functionIds"></param>
        /// <param name="foundIds"></param>
        private static void CollectSubMenuFunctionIds(ToolStripMenuItem menuItem, List<string> functionIds, List<string> foundIds)
        {
            // Uses the same leaf test as Collect one level down. foundIds is not cleared here, so
            // results from every level end up in one list.
            foreach (ToolStripItem item in menuItem.DropDownItems)
            {
                if (!(item is ToolStripMenuItem))
                {
                    continue;
                }
                if (((ToolStripMenuItem)item).DropDownItems.Count > 0)
                {
                    CollectSubMenuFunctionIds((ToolStripMenuItem)item, functionIds, foundIds);
                    continue;
                }
                MenuCommand f = item as MenuCommand;
               

                if (f != null && functionIds.Contains(f.FunctionID))
                {
                    foundIds.Add(f.FunctionID);
                
                }

            }
        }
    }
}
