/*
 * Builds the column definitions for a grid as a list of string dictionaries, hands that list to
 * the grid, then adjusts display formatting and visibility of individual columns looked up by
 * name. Every key, value and column name comes from the localized string table through Res, so the
 * numbers here are resource ids, not literal text. CreateColumn makes the common entries, and
 * AddColumn or AddColumnFlagFirst append further entries in a fixed order. Styling and hiding run
 * only after the list is assigned to the grid, and each one is skipped when its column is not
 * found.
 */
using Alritec.Framework.Plugin.Core.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Alritec.Fwkp.Fpkj.Form.FPZF
{
    public partial class FaPiaoZuoFei_YiKai : DockForm
    {
        /// <summary>
        /// Thin lookup into the localized string table; every string used in this file, including
        /// dictionary keys, passes through here.
        /// </summary>
        private static String Res(int id)
        {
            return LocalizationHelper.LocalizedStrings.GetString(id);
        }

        /// <summary>
        /// Builds the five entries every column definition shares: three from resource ids, one
        /// passed in as a raw type string, and one fixed key/value pair. Dictionary.Add throws on a
        /// duplicate key, so the key resources must resolve to distinct strings.
        /// </summary>
        private static Dictionary<String, String> CreateColumn(int textId, int nameId, String columnType, int optionId)
        {
            Dictionary<String, String> dic = new Dictionary<String, String>();
            dic.Add(Res(19204), Res(textId));
            dic.Add(Res(19238), Res(nameId));
            dic.Add(Res(19258), columnType);
            // Same value for every column, unlike the neighbouring entries, which vary by
            // argument.
            dic.Add(Res(19282), Res(19294));
            dic.Add(Res(19306), Res(optionId));
            return dic;
        }

        /// <summary>
        /// Appends the Res(19344) entry to the shared five, then optionally the
        /// Res(26152)/Res(26170) entry, and adds the result to the list. The flag entry therefore
        /// comes last.
        /// </summary>
        private static void AddColumn(List<Dictionary<String, String>> columnHead, int textId, int nameId, String columnType, int optionId, bool flagged)
        {
            Dictionary<String, String> dic = CreateColumn(textId, nameId, columnType, optionId);
            dic.Add(Res(19344), Res(19366));
            if (flagged)
            {
                dic.Add(Res(26152), Res(26170));
            }
            columnHead.Add(dic);
        }

        /// <summary>
        /// Same entries as AddColumn with flagged set to true, but the flag entry is inserted
        /// before the Res(19344) entry. That keeps a different insertion order for the columns that
        /// use it.
        /// </summary>
        private static void AddColumnFlagFirst(List<Dictionary<String, String>> columnHead, int textId, int nameId, String columnType, int optionId)
        {
            Dictionary<String, String> dic = CreateColumn(textId, nameId, columnType, optionId);
            dic.Add(Res(26152), Res(26170));
            dic.Add(Res(19344), Res(19366));
            columnHead.Add(dic);
        }

        /// <summary>
        /// Column order in the list follows call order. Most columns go through the helpers, while
        /// a few are built inline where the flag entry depends on runtime state.
        /// </summary>
        private void InitColumnHead()
        {
            List<Dictionary<String, String>> columnHead = new List<Dictionary<String, String>>();
            // Six column-type strings are resolved once and reused, so each type string is
            // identical across all the columns that share it.
            String typeA = Res(26056);
            String typeB = Res(26064);
            String typeC = Res(26072);
            String typeD = Res(26080);
            String typeE = Res(26088);
            String typeF = Res(34984);
            Dictionary<String, String> dic;

            AddColumn(columnHead, 3248, 330, typeC, 19320, false);
            AddColumn(columnHead, 18774, 154, typeC, 19366, false);
            AddColumn(columnHead, 3272, 142, typeC, 19366, false);
            AddColumn(columnHead, 26108, 10920, typeC, 19366, false);
            AddColumn(columnHead, 24012, 446, typeE, 19320, false);
            AddColumn(columnHead, 3308, 434, typeE, 19366, false);
            AddColumn(columnHead, 26120, 11318, typeE, 19320, false);
            AddColumn(columnHead, 26136, 11334, typeE, 19320, false);
            AddColumn(columnHead, 3284, 364, typeF, 19320, false);
            // Here the flag depends on TaxCardInstance.QYLX.ISTDQY instead of being fixed.
            AddColumn(columnHead, 24594, 14548, typeC, 19366, TaxCardInstance.QYLX.ISTDQY);

            // Built inline because, unlike AddColumn, the conditional flag entry must be inserted
            // before the Res(19344) entry, as in AddColumnFlagFirst.
            dic = CreateColumn(26184, 14680, typeE, 19320);
            if (TaxCardInstance.QYLX.ISTDQY)
            {
                dic.Add(Res(26152), Res(26170));
            }
            dic.Add(Res(19344), Res(19366));
            columnHead.Add(dic);

            AddColumn(columnHead, 3344, 3198, typeD, 19366, true);
            // Type string comes directly from a resource id rather than from one of the six cached
            // type variables.
            AddColumn(columnHead, 3336, 3190, Res(19404), 19320, true);
            AddColumn(columnHead, 26196, 11246, typeC, 19366, false);
            AddColumn(columnHead, 26208, 400, typeC, 26220, false);
            AddColumn(columnHead, 26246, 412, typeA, 19366, false);
            AddColumn(columnHead, 26264, 422, typeC, 26220, false);
            AddColumn(columnHead, 26276, 11382, typeE, 19320, false);
            AddColumn(columnHead, 26292, 14192, typeC, 19320, false);
            AddColumn(columnHead, 26304, 552, typeA, 19320, true);
            AddColumn(columnHead, 26324, 618, typeB, 19320, false);
            AddColumn(columnHead, 26334, 598, typeB, 19320, false);
            AddColumn(columnHead, 26344, 608, typeB, 19320, false);
            AddColumn(columnHead, 26354, 14496, typeC, 19320, false);
            AddColumn(columnHead, 26366, 11292, typeC, 19320, false);
            AddColumn(columnHead, 26378, 14896, typeC, 19320, false);
            AddColumn(columnHead, 26390, 11258, typeC, 19320, false);
            AddColumn(columnHead, 26402, 26414, typeC, 19320, true);
            AddColumn(columnHead, 26426, 514, typeC, 19320, true);
            AddColumn(columnHead, 3296, 502, typeC, 19320, true);
            AddColumn(columnHead, 26438, 11350, typeE, 19320, true);
            AddColumn(columnHead, 26454, 11366, typeE, 19320, true);
            AddColumn(columnHead, 26470, 11280, typeC, 19320, true);
            AddColumn(columnHead, 26482, 11270, typeB, 19320, true);
            AddColumn(columnHead, 26492, 11414, typeE, 19320, true);
            AddColumn(columnHead, 26508, 11574, typeE, 19320, true);
            AddColumn(columnHead, 26524, 26536, typeC, 19320, true);
            AddColumn(columnHead, 26548, 11304, typeD, 19320, true);

            // Always gets a flag key, and its value is chosen at runtime. If
            // TaxCardInstance.SQInfo.DHYBZ equals Res(26952), the value is Res(26170), as for
            // other flagged columns. Otherwise it is Res(26312).
            dic = CreateColumn(26924, 14318, typeC, 19320);
            dic.Add(Res(19344), Res(19366));
            if (TaxCardInstance.SQInfo.DHYBZ.Equals(Res(26952)))
            {
                dic.Add(Res(26152), Res(26170));
            }
            else
            {
                dic.Add(Res(26152), Res(26312));
            }
            columnHead.Add(dic);

            AddColumn(columnHead, 26562, 26574, typeC, 19320, true);
            AddColumn(columnHead, 26586, 14624, typeC, 19320, true);
            AddColumn(columnHead, 26598, 14650, typeC, 19320, true);
            AddColumn(columnHead, 26610, 14612, typeC, 19320, true);
            AddColumn(columnHead, 26622, 14600, typeC, 19320, true);
            AddColumn(columnHead, 26634, 14816, typeB, 19320, true);
            AddColumn(columnHead, 26644, 14662, typeD, 19320, true);
            AddColumn(columnHead, 26662, 11430, typeB, 19320, true);
            AddColumn(columnHead, 26672, 11398, typeE, 19320, true);
            AddColumn(columnHead, 26690, 14526, typeE, 19320, true);
            AddColumn(columnHead, 26702, 26716, typeE, 19320, true);
            AddColumn(columnHead, 26730, 14358, typeE, 19320, true);
            AddColumn(columnHead, 26738, 14342, typeE, 19320, true);
            AddColumn(columnHead, 26754, 14436, typeE, 19320, true);
            AddColumn(columnHead, 26770, 14366, typeE, 19320, true);
            AddColumn(columnHead, 26782, 14378, typeE, 19320, true);
            AddColumn(columnHead, 26792, 14388, typeE, 19320, true);
            AddColumn(columnHead, 26802, 14398, typeE, 19320, true);
            AddColumn(columnHead, 26812, 14486, typeE, 19320, true);
            AddColumn(columnHead, 26822, 14472, typeE, 19320, true);
            AddColumn(columnHead, 26836, 14460, typeE, 19320, true);
            AddColumn(columnHead, 26848, 14330, typeE, 19320, true);
            AddColumn(columnHead, 26860, 14424, typeE, 19320, true);
            AddColumn(columnHead, 26872, 14306, typeE, 19320, true);
            AddColumn(columnHead, 26884, 14408, typeE, 19320, true);
            AddColumn(columnHead, 26900, 13738, typeE, 19320, true);
            AddColumn(columnHead, 26916, 14560, typeC, 19320, true);
            AddColumn(columnHead, 26974, 14572, typeF, 19320, false);
            // These five use the flag-first entry order.
            AddColumnFlagFirst(columnHead, 26958, 314, typeC, 19320);
            AddColumnFlagFirst(columnHead, 41680, 14584, typeC, 19320);
            AddColumnFlagFirst(columnHead, 41696, 14636, typeC, 19320);
            AddColumnFlagFirst(columnHead, 27000, 14692, typeC, 19320);
            AddColumnFlagFirst(columnHead, 26986, 14706, typeC, 19320);
            AddColumn(columnHead, 27014, 14720, typeF, 19320, true);
            AddColumn(columnHead, 34994, 14508, typeF, 19320, true);
            AddColumn(columnHead, 27030, 13766, typeF, 19320, true);
            AddColumn(columnHead, 27042, 14764, typeF, 19320, true);
            AddColumn(columnHead, 27054, 14780, typeF, 19320, true);

            // Columns are looked up by name only after this assignment, so this step must run
            // before any styling below.
            dataGridView.ColumeHead = columnHead;

            // The indexer lookup can come back empty, hence the null check, so a missing column
            // skips the styling without failing.
            DataGridViewColumn column = dataGridView.Columns[Res(364)];
            if (column != null)
            {
                DataGridViewCellStyle columnStyle = column.DefaultCellStyle;
                columnStyle.ForeColor = Color.Maroon;
                columnStyle.Format = Res(2344);
            }

            // These columns get the maroon foreground only, with no format change.
            foreach (int nameId in new int[] { 14496, 11292, 26414, 11258, 14896 })
            {
                column = dataGridView.Columns[Res(nameId)];
                if (column != null)
                {
                    DataGridViewCellStyle columnStyle = column.DefaultCellStyle;
                    columnStyle.ForeColor = Color.Maroon;
                }
            }

            column = dataGridView.Columns[Res(142)];
            if (column != null)
            {
                DataGridViewCellStyle columnStyle = column.DefaultCellStyle;
                // Custom numeric format of eight zeros pads numbers to eight digits. For example,
                // 123 is displayed as 00000123, while values with more digits are shown in full.
                columnStyle.Format = new String('0', 8);
            }

            // All three columns share one resource-defined format string.
            foreach (int nameId in new int[] { 400, 412, 422 })
            {
                column = dataGridView.Columns[Res(nameId)];
                if (column != null)
                {
                    DataGridViewCellStyle columnStyle = column.DefaultCellStyle;
                    columnStyle.Format = Res(19492);
                }
            }

            // Each call pairs a column name id with the header text id to set before hiding it.
            HideColumn(13766, 27030);
            HideColumn(14764, 27042);
            HideColumn(14780, 27928);
        }

        /// <summary>
        /// Sets the header text and hides the column only when a column with that localized name
        /// exists. Otherwise it does nothing.
        /// </summary>
        private void HideColumn(int nameId, int headerTextId)
        {
            // Contains guards the indexer below, which is called twice with the same resolved
            // name.
            if (dataGridView.Columns.Contains(Res(nameId)))
            {
                dataGridView.Columns[Res(nameId)].HeaderText = Res(headerTextId);
                dataGridView.Columns[Res(nameId)].Visible = false;
            }
        }
    }
}
