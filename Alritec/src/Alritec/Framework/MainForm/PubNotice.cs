/*
 * Lists notices in a read-only grid and opens a detail dialog for the one clicked. setData takes a
 * notice table or, when given none, queries tb_Bulletin for notices whose begin and end times
 * enclose today. It maps status-bar rows onto the same columns and copies every row into the field
 * dt. The grid is bound to dt only in the Load handler, so setData has to run before the form is
 * first shown.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Alritec.Framework.Plugin.Core.Controls;
using Alritec.Framework.Dao;

namespace Alritec.Framework.MainForm
{
    /// <summary>
    /// 公告
    /// </summary>
    public partial class PubNotice : DockForm
    {
        /// <summary>
        /// 声明公告内容显示控件数据源
        /// </summary>
        private DataTable dt = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PubNotice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 数据绑定
        /// </summary>
        /// <param name="dataTable_1"></param>
        public void setData(DataTable dataTable_1)
        {
            #region " 查询公告 "
            DataTable dataTable = dataTable_1;
            // A null or empty table falls back to the database, comparing today's yyyyMMdd text
            // against begintime and endtime in text order.
            if (dataTable_1 == null || dataTable_1.Rows.Count < 1)
            {    //公告信息为空，查询数据库中当天有效的公告
                string sql = "" +
                "SELECT YYYYMMDD AS 更新序号, bulletintitle AS 公告标题, bulletincontent AS 公告内容," +
                " bulletintime AS 公告时间, begintime AS 开始时间, endtime AS 结束时间, terseContent AS 简短内容 FROM tb_Bulletin WHERE '"
                + DateTime.Now.ToString("yyyyMMdd") + "'>=begintime AND '" + DateTime.Now.ToString("yyyyMMdd") + "'<=endtime";
                // The query result replaces the input; if it is null, the later null checks skip
                // filling and dt stays empty.
                IBaseDAO dao = BaseDAOFactory.GetBaseDAOSQLite();
                dataTable = dao.querySQLDataTable(sql);
            }
            #endregion
            // Rows of rz_fwy_gg_org (the status-bar notices) hold the notice text in ggxx and its
            // start date in kssj (yyyy-MM-dd); they are read under the names and the time form
            // (yyyyMMddHHmmss) the list uses.
            if (dataTable != null && dataTable.Columns.Contains("ggxx") && !dataTable.Columns.Contains("公告标题"))
            {
                // These expression columns are computed from ggxx, so title, content and short
                // content all show the same text; the guard keeps a second call with the same
                // table from adding them twice, which Columns.Add would reject.
                dataTable.Columns.Add("公告标题", typeof(string), "ggxx");
                dataTable.Columns.Add("公告内容", typeof(string), "ggxx");
                dataTable.Columns.Add("简短内容", typeof(string), "ggxx");
                // SUBSTRING is 1-based: characters 1–4, 6–7 and 9–10 of a yyyy-MM-dd value give
                // year, month and day, and six zeros pad the result to 14 characters.
                dataTable.Columns.Add("公告时间", typeof(string), "SUBSTRING(kssj, 1, 4) + SUBSTRING(kssj, 6, 2) + SUBSTRING(kssj, 9, 2) + '000000'");
            }
            #region " 声明列索引 "
            // dt is rebuilt on every call, so earlier notices are dropped; column order sets the
            // grid's visible order: number, title, time.
            dt = new DataTable();
            if (!this.dt.Columns.Contains("序号"))
            {
                dt.Columns.Add(new DataColumn("序号", typeof(string)));
            }

            if (!this.dt.Columns.Contains("公告标题"))
            {
                dt.Columns.Add(new DataColumn("公告标题", typeof(string)));
            }

            if (!this.dt.Columns.Contains("时间"))
            {
                dt.Columns.Add(new DataColumn("时间", typeof(string)));
            }

            if (!this.dt.Columns.Contains("公告内容"))
            {
                dt.Columns.Add(new DataColumn("公告内容", typeof(string)));
            }


            if (!this.dt.Columns.Contains("公告时间"))
            {
                dt.Columns.Add(new DataColumn("公告时间", typeof(string)));
            }


            if (!this.dt.Columns.Contains("简短内容"))
            {
                dt.Columns.Add(new DataColumn("简短内容", typeof(string)));
            }
            this.dt.Rows.Clear();
            #endregion

            #region " 数据绑定 "
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                for (int i = 0; i < dataTable.Rows.Count; i++)
                {
                    DataRow row = this.dt.NewRow();
                    row["序号"] = (i + 1) + ".";
                    row["公告标题"] = dataTable.Rows[i]["公告标题"];
                    string str = dataTable.Rows[i]["公告时间"].ToString();
                    // A 14-character yyyyMMddHHmmss value shows as its first 10 characters,
                    // yyyyMMddHH; shorter values pass through whole, and the full value stays in
                    // 公告时间 for the dialog.
                    if (str.Length > 10)
                    {
                        row["时间"] = str.Substring(0, 10);
                    }
                    else
                    {
                        row["时间"] = str;
                    }
                    row["公告时间"] = dataTable.Rows[i]["公告时间"];
                    row["公告内容"] = dataTable.Rows[i]["公告内容"];
                    row["简短内容"] = dataTable.Rows[i]["简短内容"];
                    this.dt.Rows.Add(row);
                    this.dt.AcceptChanges();
                }
            }
            #endregion
        }

        /// <summary>
        /// 设置数据源为datatable
        /// </summary>
        private void DoBingding()
        {
            //公告信息不为空,显示公告信息
            if (dt != null && this.dt.Rows.Count >= 1)
            {
                // Binding generates one grid column per dt column, so the names used below must
                // match those created in setData.
                this.ugd_1.DataSource = this.dt;
                #region " 隐藏列 "
                this.ugd_1.Columns["简短内容"].Visible = false;
                this.ugd_1.Columns["公告时间"].Visible = false;
                this.ugd_1.Columns["公告内容"].Visible = false;
                #endregion

                #region " 调整列头宽度 "
                // The three visible widths add to 640, within the grid's 653 pixels.
                this.ugd_1.Columns["序号"].Width = 40;
                this.ugd_1.Columns["序号"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                this.ugd_1.Columns["时间"].Width = 80;
                this.ugd_1.Columns["时间"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                this.ugd_1.Columns["公告标题"].Width = 520;
                this.ugd_1.Columns["公告标题"].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                this.ugd_1.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                #endregion
            }
        }

        /// <summary>
        /// 根据用户的鼠标坐标系(x,y)定位指针所在的行,返回行Index(int型)
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        private int GetRowAt(int y)
        {
            int rowIndex;
            // A negative first displayed index means no row is on screen.
            if (this.ugd_1.FirstDisplayedScrollingRowIndex < 0)
            {
                rowIndex = -1;
            }
            else if (this.ugd_1.ColumnHeadersVisible && (y <= this.ugd_1.ColumnHeadersHeight))
            {
                rowIndex = -1;
            }
            else
            {
                // The scan starts at the first row on screen and checks at most
                // DisplayedRowCount(true) visible rows; hidden rows advance num without counting
                // in i. With rows 3 and 5 shown and row 4 hidden, row 5 is checked as the second
                // visible row.
                int num = this.ugd_1.FirstDisplayedScrollingRowIndex;
                int num2 = this.ugd_1.DisplayedRowCount(true);
                int i = 1;
                while (i <= num2)
                {
                    if (this.ugd_1.Rows[num].Visible)
                    {
                        Rectangle rowDisplayRectangle = this.ugd_1.GetRowDisplayRectangle(num, true);
                        // Top is inclusive and Bottom exclusive, so a y on a shared edge belongs
                        // to the lower row.
                        if ((rowDisplayRectangle.Top <= y) && (y < rowDisplayRectangle.Bottom))
                        {
                            return num;
                        }
                        i++;
                    }
                    num++;
                }
                rowIndex = -1;
            }
            return rowIndex;
        }

        /// <summary>
        /// 窗体加载时绑定公告数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PubNotice_Load(object sender, EventArgs e)
        {
            // The grid is bound only here, so data passed to setData after the first Load is not
            // shown.
            DoBingding();
        }

        /// <summary>
        /// 指定公告项显示公告详情
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ugd_1_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex >= 0)
            {
                // The hidden columns still carry their values, so the full time and content reach
                // the dialog.
                string title = ugd_1.CurrentRow.Cells["公告标题"].Value.ToString();
                string detailsContent = ugd_1.CurrentRow.Cells["公告内容"].Value.ToString();
                string time = ugd_1.CurrentRow.Cells["公告时间"].Value.ToString();
                // The colored text marks a notice as opened; the mark lives on the grid row only.
                ugd_1.Rows[e.RowIndex].DefaultCellStyle.ForeColor = Color.LightSalmon;
                NoticeDetail noticeDetails = new NoticeDetail();
                noticeDetails.setData(title, detailsContent, time);
                // ShowDialog blocks until the detail window closes.
                noticeDetails.ShowDialog();
            }
        }
        
        /// <summary>
        /// 鼠标移动时选中指针所在的行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ugd_1_MouseMove(object sender, MouseEventArgs e)
        {
            if (dt != null && this.dt.Rows.Count >= 1)
            {
                int moveToIndex = GetRowAt(e.Y);
                if (moveToIndex < 0)
                {
                    // Off any row, the current row's background is reset while its selection is
                    // left as it was.
                    ugd_1.CurrentRow.DefaultCellStyle.BackColor = System.Drawing.SystemColors.Control;
                }
                else
                {
                    // With full-row selection and no multi-select, selecting this row moves the
                    // highlight along with the pointer.
                    ugd_1.Rows[moveToIndex].Selected = true;
                }
            }
        }

        private void ugd_1_MouseLeave(object sender, EventArgs e)
        {
            
        }

        //类的清理
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only when called through Dispose, not from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
