/*
 * Draws a scrollable, collapsible navigation tree in a narrow side panel and turns mouse clicks
 * into expand, collapse, scroll and selection actions. SetRootNode supplies the tree. OnPaint lays
 * out every visible row through the recursive DrawChildrenMenu and stores each row's rectangle in
 * navigateMenuNodeRects. OnMouseDown then hit-tests against those rectangles and against the
 * button rectangles from the last paint. Mouse handlers share the last pointer position in mousePT
 * and the scroll offset in menuIndex, then call Invalidate so the next paint reflects the change.
 * Subscribers hear about leaf selection and panel show/hide through the NodeActivated and
 * ToggleChanged events.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ImageResources;
using Navigation.Events;
using FlagStorage;

namespace NavigateMenu
{
    /// <summary>
    /// Owner-drawn control: it has no child controls, and every row, button and caption is painted
    /// in OnPaint from the fields below.
    /// </summary>
    internal class NavigateMenuControl : Control
    {
        /// <summary>
        /// 时间：2014-11-06-20:25
        /// 记录菜单是否展开
        /// </summary>
        bool isNavigateMenuVisible = false;

        /// <summary>
        /// 组件容器
        /// </summary>
        System.ComponentModel.Container components;

        /// <summary>
        /// 时间：2014-11-06-20:34
        /// 选中菜单项事件
        /// </summary>
        private event NodeActivatedHandler NodeActivated;

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 菜单显示状态改变事件
        /// </summary>
        private event ToggleChangedHandler ToggleChanged;

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 当前的菜单
        /// </summary>
        private Alritec.Framework.Plugin.Core.Controls.NavigateMenuNode currentMenuNode = null;

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 获取菜单模型
        /// </summary>
        public Alritec.Framework.Plugin.Core.Controls.NavigateMenuNode GetRootNode()
        {
            // Returns the same node instance handed to SetRootNode, or null if SetRootNode has not
            // been called.
            return currentMenuNode;
        }

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 设置菜单模型
        /// </summary>
        public void SetRootNode(Alritec.Framework.Plugin.Core.Controls.NavigateMenuNode menuNode)
        {
            // Passing the same instance again does nothing, so the scroll position is kept. Only a
            // different tree resets it and repaints.
            if (!object.ReferenceEquals(currentMenuNode, menuNode))
            {
                currentMenuNode = menuNode;
                // menuIndex is the y coordinate of the first row. Rows are drawn only once
                // currentMenuNode is non-null, and only this method sets that field, so the
                // field's initial 0 is never used for drawing.
                menuIndex = 44;
                Invalidate();
            }
        }


        #region    方法
        #region    构造函数
        /// <summary>
        /// 时间：2014-11-10-09:47
        /// </summary>
        public NavigateMenuControl()
        {
            // Styles are set before anything else so the first paint already goes through the
            // double-buffered user-paint path.
            SetControlStyles();

            this.isNavigateMenuVisible = false;

            // Row sizes and fonts; the title bar and the margin under it make the 44 pixels at
            // which SetRootNode starts the first row.
            this.menuTitleHeight = 36;
            this.menuMargin = 8;
            this.menuHeight = 28;
            this.menuLeftMargin = 28;
            this.menuLeft3DMargin = 16;
            this.fontL = new Font(this.Font.FontFamily, 9F);
            this.fontM = new Font(this.Font.FontFamily, 10.5F, FontStyle.Bold);
        }
        #endregion

        /// <summary>
        /// 设置控件绘制样式
        /// </summary>
        private void SetControlStyles()
        {
            // AllPaintingInWmPaint together with UserPaint makes OnPaint do all drawing, including
            // the background, and OptimizedDoubleBuffer composes it off-screen to avoid flicker
            // when Invalidate is called on every mouse move.
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);

            // SetStyle alone does not apply the flags to the existing window; UpdateStyles pushes
            // them to it.
            UpdateStyles();
        }
        #endregion

        #region    绘图

        #region    字段、属性

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 标题栏高度
        /// </summary>
        int menuTitleHeight = 0;

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 菜单高度
        /// </summary>
        int menuHeight = 0;

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 菜单间隔
        /// </summary>
        int menuMargin = 0;

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 左侧栏宽度
        /// </summary>
        int menuLeftMargin = 0;

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 横轴间隔
        /// </summary>
        int menuLeft3DMargin = 0;

        /// <summary>
        /// 时间：2014-11-07-10:40
        /// </summary>
        int menuIndex = 0;

        /// <summary>
        /// 时间：2014-11-07-10:40
        /// 菜单项的矩形
        /// </summary>
        List<Alritec.Framework.Plugin.Core.Controls.NavigateMenuNodeRect> navigateMenuNodeRects = new List<Alritec.Framework.Plugin.Core.Controls.NavigateMenuNodeRect>();

        /// <summary>
        /// 时间：2014-11-06-21:47
        /// 菜单颜色管理
        /// </summary>
        Alritec.Framework.Plugin.Core.Controls.MenuColorTable MenuColorTable = new Alritec.Framework.Plugin.Core.Controls.MenuColorTable();

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 菜单字体
        /// </summary>
        Font fontL;

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 菜单字体
        /// </summary>
        Font fontM;

        #endregion

        #region    鼠标与按钮
        /// <summary>
        /// 鼠标位置
        /// </summary>
        Point mousePT = new Point(
            -1,
            -1
        );

        /// <summary>
        /// 子菜单绘制区域
        /// </summary>
        Rectangle menuItemsRect;

        /// <summary>
        /// 显示和隐藏按钮
        /// </summary>
        Rectangle showButtonRect;

        /// <summary>
        /// 上下方向按钮
        /// </summary>
        Rectangle menuButtonRectUp;

        /// <summary>
        /// 上下方向按钮
        /// </summary>
        Rectangle menuButtonRectDown;

        /// <summary>
        /// 上方按钮是否可用
        /// </summary>
        bool isButtonUpEnable = false;

        /// <summary>
        /// 下方按钮是否可用
        /// </summary>
        bool isButtonDownEnable = false;

        /// <summary>
        /// A single ToolTip instance is reused for every row, so showing one row's text replaces
        /// the previous one.
        /// </summary>
        ToolTip tip = new ToolTip();

        /// <summary>
        /// Rectangle of the row whose tooltip was last shown. OnMouseMove compares it with the
        /// pointer so the tooltip is not re-shown while the pointer stays on one row. An empty
        /// rectangle means no row is current.
        /// </summary>
        Rectangle toolTipRect;

        #endregion

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 释放
        /// </summary>
        protected override void Dispose(
            bool disposing
        )
        {
            // Managed resources are released only on an explicit Dispose, not from a finalizer
            // pass.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(
                disposing
            );
        }

        /// <summary>
        /// 时间：2014-11-06-18:22
        /// 这是自动生成的，不要随意改动
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 选中菜单项事件
        /// </summary>
        internal void AddNodeActivated(NodeActivatedHandler handler)
        {
            this.NodeActivated += handler;
        }

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 选中菜单项事件
        /// </summary>
        internal void RemoveNodeActivated(NodeActivatedHandler handler)
        {
            this.NodeActivated -= handler;
        }

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 菜单显示状态改变事件
        /// </summary>
        internal void AddToggleChanged(ToggleChangedHandler handler)
        {
            this.ToggleChanged += handler;
        }

        /// <summary>
        /// 时间：2014-11-06-20:54
        /// 菜单显示状态改变事件
        /// </summary>
        internal void RemoveToggleChanged(ToggleChangedHandler handler)
        {
            this.ToggleChanged -= handler;
        }

        /// <summary>
        /// 触发选中菜单项事件
        /// </summary>
        private void RaiseNodeActivated(object sender, NodeSelectedEventArgs args)
        {
            // The null check avoids invoking an event with no subscribers. The control itself, not
            // the sender argument, is passed to handlers.
            if (this.NodeActivated != null)
            {
                this.NodeActivated(this, args);
            }
        }

        /// <summary>
        /// 触发菜单显示状态改变事件
        /// </summary>
        private void RaiseToggleChanged(object sender, ToggleEventArgs args)
        {
            if (this.ToggleChanged != null)
            {
                // Unlike RaiseNodeActivated, this forwards the caller's sender unchanged.
                this.ToggleChanged(sender, args);
            }
        }

        /// <summary>
        /// 时间：2014-11-06-19:39
        /// 刷新GUI
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // The second assignment overrides the first. HighQuality is the value in effect for
            // the rest of the paint.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBilinear;

            #region    绘制交换按钮

            // Button rectangles are rebuilt at the start of every paint, before DrawChildrenMenu
            // uses them to suppress row hover and before OnMouseDown hit-tests them. Each is a
            // square of row height at the right edge: the up button sits directly under the title
            // bar and the down button at the bottom.
            menuButtonRectUp = new Rectangle(
                this.Width - menuHeight,
                this.menuTitleHeight,
                menuHeight,
                menuHeight
            );

            // With the current constants, a 200-pixel-high control puts the down button at y = 200
            // - 28 = 172.
            menuButtonRectDown = new Rectangle(
                this.Width - menuHeight,
                this.Height - menuHeight,
                menuHeight,
                menuHeight
            );

            #endregion

            #region    背景和框

            // The fill starts at -1 and is one pixel wider and taller so it covers the control's
            // edges fully before the darker strips and borders are drawn on top.
            e.Graphics.FillRectangle(
                new SolidBrush(this.MenuColorTable.MenuBackColor),
                new Rectangle(
                    -1,
                    -1,
                    this.Width + 1,
                    this.Height + 1
                    )
                );

            e.Graphics.FillRectangle(
                new SolidBrush(this.MenuColorTable.MenuDarkBackColor),
                new Rectangle(
                    0,
                    0,
                    this.menuLeftMargin,
                    this.Height
                    )
                );

            // 上端的背景
            e.Graphics.FillRectangle(
                new SolidBrush(this.MenuColorTable.MenuDarkBackColor),
                new Rectangle(
                    0,
                    0,
                    this.Width,
                    this.menuTitleHeight
                    )
                );

            // Outer border and divider lines are drawn after the fills so they are not painted
            // over.
            e.Graphics.DrawRectangle(
                new Pen(
                    new SolidBrush(this.MenuColorTable.MenuBoderOuter)
                    ),
                new Rectangle(
                    0,
                    0,
                    this.Width - 1,
                    this.Height
                    )
                );

            e.Graphics.DrawLine(
                new Pen(
                    new SolidBrush(this.MenuColorTable.MenuBoderOuter)
                    ),
                new Point(
                    this.menuLeftMargin,
                    0
                    ),
                new Point(
                    this.menuLeftMargin,
                    this.Height
                    )
                );

            e.Graphics.DrawLine(
                new Pen(
                    new SolidBrush(this.MenuColorTable.MenuBoderOuter)
                    ),
                new Point(
                    0,
                    this.menuLeftMargin
                    ),
                new Point(
                    this.Width,
                    this.menuLeftMargin
                    )
                );

            #endregion

            #region    菜单

            // The vertical caption in the left strip appears only while the panel is toggled
            // visible. The strip stays dark either way.
            if (this.isNavigateMenuVisible)
            {
                StringFormat f = new StringFormat();
                f.Alignment = StringAlignment.Center;
                // DirectionVertical rotates the text to run down the narrow strip, and Center
                // centres it along that strip's height.
                f.FormatFlags = StringFormatFlags.DirectionVertical;

                // 菜单文字
                e.Graphics.DrawString(
                    "业务管理",
                    fontM,
                    new SolidBrush(MenuColorTable.MenuFont),
                    new RectangleF(
                        0,
                        this.menuTitleHeight,
                        this.menuLeftMargin,
                        this.Height - this.menuTitleHeight
                        ),
                    f
                    );
            }
            #endregion

            #region    子菜单


            // Drawn after the background and before the rows, so the toggle button always occupies
            // the top-left cell regardless of the tree.
            this.DrawShowWindowButton(
                e
            );

            // The title is skipped when the control is no wider than the left strip plus indent,
            // because it would start at or past the right edge.
            if (this.Width > this.menuLeftMargin + this.menuLeft3DMargin)
            {
                #region    绘制一级菜单

                SizeF oneMenuSize;

                int oneMenuNameX;

                int oneMenuNameY;

                // The fallback title is used when there is no tree or its root text is null or
                // empty.
                string title = "菜单";

                // 增加菜单多次判断，会为null
                if (
                    currentMenuNode != null
                    && currentMenuNode.Text != null
                    && !String.Empty.Equals(currentMenuNode.Text)
                    )
                {
                    title = currentMenuNode.Text;
                }

                oneMenuSize = e.Graphics.MeasureString(
                    title,
                    fontM
                    );

                oneMenuNameX = this.menuLeftMargin + menuLeft3DMargin;

                // Centres the title vertically in the title bar, then nudges it 2 pixels down. For
                // example, a text height of 17.4 gives (36 - 17) / 2 + 2 = 11, using integer
                // division.
                oneMenuNameY = ((this.menuTitleHeight - (int)oneMenuSize.Height) / 2) + 2;

                e.Graphics.DrawString(
                    title,
                    fontM,
                    new SolidBrush(this.MenuColorTable.MenuFont),
                    oneMenuNameX,
                    oneMenuNameY
                );
                #endregion
            }

            #region    绘制子菜单

            // Reset to an empty rectangle on every paint. If no rows are drawn this time,
            // OnMouseDown's Contains check fails and clicks in the row area are ignored.
            this.menuItemsRect = new Rectangle(0, 0, 0, 0);

            if (
                null != currentMenuNode
                && this.Width > this.menuLeftMargin + this.menuLeft3DMargin
                && this.Height > this.menuTitleHeight + this.menuMargin
                && this.currentMenuNode.IsExpand
                )
            {
                // Counts how many whole rows fit below the title bar and margin; the remainder is
                // dropped, so e.g. a height of 200, a title of 30, a margin of 5 and rows of 24
                // give (200 - 30 - 5) / 24 = 6 rows.
                int rectCount = (this.Height - this.menuTitleHeight - this.menuMargin) / this.menuHeight;

                //  添加子菜单
                if (rectCount > 0)
                {
                    #region 添加子菜单

                    #region    设置绘制区域

                    // The clickable row area spans from the left strip to the right edge and holds
                    // only whole rows, so its height is rectCount * menuHeight rather than the
                    // remaining height.
                    this.menuItemsRect = new Rectangle(
                        this.menuLeftMargin,
                        this.menuTitleHeight + this.menuMargin,
                        this.Width - this.menuLeftMargin,
                        rectCount * this.menuHeight
                    );

                    // Clipping to the row area stops rows scrolled above it from painting over the
                    // title bar, and rows scrolled below it from painting past the last whole row.
                    e.Graphics.Clip = new Region(
                        this.menuItemsRect
                    );

                    #endregion

                    // Top-level rows are indented by the left strip plus one indent step. Each
                    // deeper level adds another menuLeft3DMargin in DrawChildrenMenu.
                    int nx = this.menuLeftMargin + this.menuLeft3DMargin;

                    // ny starts at the scroll offset, and DrawChildrenMenu advances it by
                    // menuHeight per drawn row. After the call it holds the y just below the last
                    // row.
                    int ny = this.menuIndex;

                    // The list is rebuilt from scratch so it holds exactly the rows laid out in
                    // this paint, in drawing order, including rows that fall outside the clip.
                    this.navigateMenuNodeRects.Clear();

                    // Every expanded subtree is laid out in full, even the rows that are clipped
                    // away. This is what lets ny measure the total content height for the
                    // down-button test.
                    this.DrawChildrenMenu(
                        e,
                        this.currentMenuNode,
                        this.navigateMenuNodeRects
                        ,nx
                        ,ref ny
                    );

                    // 清空绘制区域
                    e.Graphics.ResetClip();

                    // The up button is active only after scrolling down. The first row then starts
                    // above 44 (title plus margin). For example, one down click moves menuIndex
                    // from 44 to 16, and 16 < 44 enables up.
                    if (this.menuIndex < this.menuTitleHeight + this.menuMargin)
                    {
                        this.isButtonUpEnable = true;
                    }
                    else
                    {
                        this.isButtonUpEnable = false;
                    }

                    // The down button is active while content extends below the control. For
                    // example, ten rows starting at 44 end at ny = 44 + 10 * 28 = 324, which
                    // exceeds a height of 300.
                    if (ny > this.Height)
                    {
                        this.isButtonDownEnable = true;
                    }
                    else
                    {
                        this.isButtonDownEnable = false;
                    }

                    #region    绘制按钮

                    // The clip was reset above so the arrow images, the up one lying partly in the
                    // title-bar band, are drawn in full. Each image is centred in its square
                    // button, and the hover image is chosen when mousePT is inside the button.
                    if (this.isButtonUpEnable)
                    {
                        Image img;
                        if (menuButtonRectUp.Contains(mousePT))
                        {
                            img = ImageResourceStore.UpArrowHoverImage();
                        }
                        else
                        {
                            img = ImageResourceStore.ImageResource28();
                        }

                        // The x term centres the image horizontally within the right-edge square:
                        // for a 16-pixel image and 28-pixel rows, the image starts 6 pixels in
                        // from the square's left edge.
                        e.Graphics.DrawImage(
                            img,
                            this.Width - this.menuHeight + (this.menuHeight - img.Width) / 2,
                            this.menuTitleHeight + (this.menuHeight - img.Height) / 2
                            );
                    }


                    if (this.isButtonDownEnable)
                    {
                        Image img;
                        if (menuButtonRectDown.Contains(mousePT))
                        {
                            img = ImageResourceStore.ImageResource18();
                        }
                        else
                        {
                            img = ImageResourceStore.ImageResource19();
                        }

                        e.Graphics.DrawImage(
                            img,
                            this.Width - this.menuHeight + (this.menuHeight - img.Width) / 2,
                            this.Height - this.menuHeight + (this.menuHeight - img.Height) / 2
                            );
                    }
                    #endregion
                    #endregion
                }
            }
            #endregion
            #endregion
        }

        /// <summary>
        /// 时间：2014-11-09-16:01
        /// 绘制显示和隐藏的按钮
        /// </summary>
        private void DrawShowWindowButton(
            PaintEventArgs e
        )
        {

            Image img;

            int imgX;

            int imgY;

            if (isNavigateMenuVisible)
            {
                img = ImageResourceStore.ImageResource23();
            }
            else
            {
                img = ImageResourceStore.ImageResource20();
            }

            // Centres the toggle image horizontally in the left strip. The 2 subtracted from the
            // title height keeps the vertical centring inside the bordered area.
            imgX = (this.menuLeftMargin - img.Width) / 2;

            imgY = (this.menuTitleHeight - 2 - img.Height) / 2;

            // The hit area covers the whole top-left cell, not just the image. OnMouseDown tests
            // clicks against this rectangle, so it must be set here during paint before any click
            // can toggle.
            this.showButtonRect = new Rectangle(
                    0,
                    0,
                    this.menuLeftMargin,
                    this.menuTitleHeight
                );

            // The hover background is drawn inset by one pixel on each side so the outer border
            // drawn earlier stays visible.
            if (this.showButtonRect.Contains(mousePT))
            {
                e.Graphics.DrawImage(
                    ImageResourceStore.ImageResource24(),
                    new Rectangle(1, 1, this.menuLeftMargin - 2, this.menuTitleHeight - 2)
                    );
            }
            else
            {
                e.Graphics.FillRectangle(
                    new SolidBrush(this.MenuColorTable.MenuDarkBackColor),
                    new Rectangle(1, 1, this.menuLeftMargin - 2, this.menuTitleHeight - 2)
                    );
            }

            e.Graphics.DrawImage(
                img,
                new Rectangle(imgX, imgY, img.Width, img.Height)
                );

        }

        /// <summary>
        /// 时间：2014-11-07-10:26
        /// 绘制子菜单
        /// </summary>
        private void DrawChildrenMenu(
            PaintEventArgs e,
            Alritec.Framework.Plugin.Core.Controls.NavigateMenuNode menuNode,
            List<Alritec.Framework.Plugin.Core.Controls.NavigateMenuNodeRect> rectMenuItem,
            int x,
            ref int y
        )
        {
            // Depth-first layout: each child row is drawn, then, if that child is expanded, its
            // own children are drawn directly beneath it before the next sibling. For example,
            // with A expanded holding A1 and A2, plus B, the rows land at y 44, 72, 100 and 128,
            // and A1 and A2 are indented by one extra step.
            for (int i = 0; i < menuNode.Node.Count; i++)
            {
                // The row rectangle leaves a pixel at the left and a few at the right for the
                // borders, and is one pixel shorter than menuHeight so adjacent rows show a
                // one-pixel gap.
                Rectangle rectMenu = new Rectangle(
                    this.menuLeftMargin + 1,
                    y,
                    this.Width - this.menuLeftMargin - 3,
                    this.menuHeight - 1
                );



                // Every laid-out row is recorded, even one scrolled outside the clip. OnMouseDown
                // only consults this list after checking menuItemsRect, so rows out of view cannot
                // be clicked.
                rectMenuItem.Add(
                    new Alritec.Framework.Plugin.Core.Controls.NavigateMenuNodeRect(
                        menuNode.Node[i],
                        rectMenu
                    )
                );

                Color c = MenuColorTable.MenuBackColor;

                // A row is highlighted under the pointer unless the pointer is on an enabled
                // scroll button overlapping that row. In that case a click scrolls rather than
                // selecting, so the row keeps its normal colour.
                if (rectMenu.Contains(mousePT))
                {
                    c = MenuColorTable.MenuMouseHover;

                    if (this.isButtonUpEnable && this.menuButtonRectUp.Contains(mousePT))
                    {
                        c = MenuColorTable.MenuBackColor;
                    }

                    if (this.isButtonDownEnable && this.menuButtonRectDown.Contains(mousePT))
                    {
                        c = MenuColorTable.MenuBackColor;
                    }
                }

                e.Graphics.FillRectangle(
                    new SolidBrush(c),
                    rectMenu
                );

                #region    菜单项标题

                // The available width is measured from this row's indent to the right edge, so
                // deeper rows are truncated sooner.
                String name = GetIgnoreText(
                    e,
                    menuNode.Node[i].SimpleText,
                    this.Width - x
                    );

                SizeF size = e.Graphics.MeasureString(
                    name,
                    fontL
                );

                e.Graphics.DrawString(
                    name,
                    fontL,
                    new SolidBrush(MenuColorTable.MenuFont),
                    new PointF(
                        x,
                        y + (this.menuHeight - size.Height) / 2 + 2
                    )
                );

                // The expand arrow is drawn only for nodes that have children, placed directly
                // after the label. Its image shows whether the node is currently expanded.
                if (menuNode.Node[i].Node != null && menuNode.Node[i].Node.Count > 0)
                {

                    int dx = x + (int)size.Width;

                    Image img;
                    if (menuNode.Node[i].IsExpand)
                    {
                        img = ImageResourceStore.ImageResource22();
                    }
                    else
                    {
                        img = ImageResourceStore.ImageResource21();
                    }

                    e.Graphics.DrawImage(
                        img,
                        new Point(
                            dx + (this.menuHeight - img.Width) / 2,
                            y + (this.menuHeight - img.Width) / 2
                        )
                    );
                }
                #endregion

                // y is shared by reference across all recursion levels, so nested rows push down
                // every row that follows them.
                y = y + menuHeight;

                // 如果菜单展开
                if (menuNode.Node[i].IsExpand)
                {
                    this.DrawChildrenMenu(
                        e,
                        menuNode.Node[i],
                        rectMenuItem,
                        x + this.menuLeft3DMargin,
                        ref y
                    );
                }
            }
        }

        /// <summary>
        /// Fits a label into rectWidth less one row height, the space reserved for the expand
        /// arrow. Text that fits is returned unchanged. Otherwise the text is cut one character at
        /// a time from the end and given an ellipsis until it fits. If not even the bare ellipsis
        /// fits, the result is an empty string.
        /// </summary>
        private string GetIgnoreText(PaintEventArgs e, string text, int rectWidth)
        {
            string result;
            /*如果菜单宽度大于绘制矩形*/
            if (e.Graphics.MeasureString(text, fontL).Width > rectWidth - menuHeight)
            {
                result = string.Empty;

                // Starting at Length - 1 means the first candidate already drops one character.
                // The loop ends at i = 0, where the candidate is only the ellipsis.
                for (int i = text.Length - 1; i >= 0; i--)
                {
                    string s = text.Substring(0, i) + "...";

                    if (e.Graphics.MeasureString(s, fontL).Width
                        <= rectWidth - menuHeight)
                    {
                        result = s;
                        break;
                    }
                }
            }
            else
            {
                result = text;
            }
            return result;
        }
        #endregion

        #region 事件

        #region    Override

        /// <summary>
        /// 时间：2014-11-06-19:20
        /// 处理鼠标按下事件
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // All hit tests below use mousePT, the position recorded by the last OnMouseMove,
            // rather than the click coordinates in e.
            base.OnMouseDown(e);

            // 选择菜单项
            if (MouseButtons.Left == e.Button)
            {
                #region    设置菜单显示与隐藏

                // Toggling the panel is a separate if rather than part of the chain below. It
                // flips the stored state, tells subscribers the new value, then repaints so the
                // caption and toggle image change.
                if (
                    this.showButtonRect.Contains(mousePT))
                {
                    this.isNavigateMenuVisible = !this.isNavigateMenuVisible;


                    // 时间：2014-11-06-20:54
                    // 触发菜单显示状态改变事件
                    RaiseToggleChanged(this,
                       new ToggleEventArgs(this.isNavigateMenuVisible));


                    Invalidate();
                }
                #endregion

                #region    设置上下按钮的选择

                // The scroll buttons are checked before the row area because the buttons overlap
                // the rightmost part of the rows. A click on an enabled button scrolls and never
                // reaches the row-selection branch.
                if (this.menuButtonRectUp.Contains(mousePT)
                    && this.isButtonUpEnable
                )
                {
                    this.menuIndex = menuIndex + this.menuHeight;
                    Invalidate();
                }
                else if (this.menuButtonRectDown.Contains(mousePT)
                    && this.isButtonDownEnable)
                {
                    // Scrolling down subtracts one row height, moving the content up. The up
                    // branch above adds it back. The enable flags from the last paint bound how
                    // far either direction can go.
                    this.menuIndex = menuIndex - this.menuHeight;

                    Invalidate();
                }
                #endregion

                #region   子菜单的选择变更

                else if (this.menuItemsRect.Contains(mousePT))
                {
                    #region    选择的菜单项的确定

                    // Only the first recorded row containing the pointer is acted on. The break
                    // after the repaint request stops the search.
                    foreach (Alritec.Framework.Plugin.Core.Controls.NavigateMenuNodeRect p in this.navigateMenuNodeRects)
                    {
                        // 菜单包含选中区域
                        if (p.Rect.Contains(mousePT))
                        {
                            // 选择的菜单
                            p.Node.IsExpand = !p.Node.IsExpand;

                            // Collapsing a node also collapses every descendant, so re-expanding
                            // it later shows only its direct children.
                            if (!p.Node.IsExpand)
                            {
                                // 菜单后退
                                this.CheckExpandState(p.Node);
                            }

                            // Only a node without children counts as a selection. Parent nodes
                            // just expand or collapse and raise no event.
                            if (null == p.Node.Node || p.Node.Node.Count <= 0)
                            {
                                // 时间：2014-11-06-20:54
                                // 触发选中菜单事件
                                RaiseNodeActivated(this,
                                    new NodeSelectedEventArgs(p.Node));
                            }

                            // 重新绘制
                            Invalidate();

                            // 菜单是否选中
                            break;
                        }
                    }
                    #endregion

                }
                #endregion
                
            }
        }

        /// <summary>
        /// 时间：2014-11-06-19:25
        /// 处理鼠标移除事件
        /// </summary>
        protected override void OnMouseLeave(EventArgs eventArgs)
        {
            base.OnMouseLeave(eventArgs);
            // The point (-1, -1) lies outside every row and button rectangle, so after the pointer
            // leaves, the next paint draws no hover highlight.
            this.mousePT = new Point(
                -1,
                -1
            );

            Invalidate();
        }

        #region 时间：2014-11-10-08:56 显示菜单

        /// <summary>
        /// Display duration, in milliseconds, passed to ToolTip.Show.
        /// </summary>
        private const int RESPONDDELAYTIME = 3000;

        /// <summary>
        /// 时间：2014-11-09-16:03
        /// 显示菜单
        /// </summary>
        private void SetDisplayMessage(int x, int y)
        {
            Point p = new Point(x, y);

            // Every row containing the point shows the tooltip, and toolTipRect remembers that
            // row's rectangle. OnMouseMove passes x shifted 20 pixels right, so the point tested
            // is to the right of the pointer, not the pointer itself.
            foreach (var rect in this.navigateMenuNodeRects)
            {
                Rectangle rectMenu = rect.Rect;
                if (rectMenu.Contains(p))
                {
                    this.toolTipRect = rect.Rect;
                    tip.Show(rect.Node.SimpleText, this, x, y, RESPONDDELAYTIME);
                }
            }
        }
        #endregion

        /// <summary>
        /// 时间：2014-11-09-16:02
        /// 处理鼠标移动
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Stored before anything else because OnPaint and OnMouseDown read hover and click
            // positions only from this field.
            this.mousePT = new Point(e.X, e.Y);
            Rectangle toolTipRectSpare = new Rectangle(0, 0, 0, 0);

            // A pointer at or beyond the top or left edge clears the remembered tooltip row, so
            // the next move shows a tooltip again.
            if (e.X <= 0 || e.Y <= 0)
            {
                this.toolTipRect = toolTipRectSpare;
            }

            // When a tooltip row is remembered, a new tooltip is requested only once the pointer
            // leaves that row. When none is remembered, every move tries to show one.
            if (!toolTipRectSpare.Equals(this.toolTipRect))
            {
                if (!this.toolTipRect.Contains(new Point(e.X, e.Y)))
                {
                    SetDisplayMessage(e.X + 20, e.Y);
                }
            }
            else
            {
                SetDisplayMessage(e.X + 20, e.Y);
            }
            Invalidate();
        }

        /// <summary>
        /// 处理大小改变，宽度不小于左侧栏
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Keeps the control at least as wide as the left strip, 28 pixels with the current
            // constants, so the toggle button is never cut off. Setting Width raises this handler
            // again, which then passes the check.
            if (this.Width < this.menuLeftMargin)
            {
                this.Width = this.menuLeftMargin;
            }

            Invalidate();
        }
        #endregion
        #endregion

        #region 公用方法

        /// <summary>
        /// Recursively sets IsExpand to false on every descendant of the given node, but leaves the
        /// node itself unchanged. A null node, or one with no children, returns immediately.
        /// </summary>
        private void CheckExpandState(Alritec.Framework.Plugin.Core.Controls.NavigateMenuNode backNode)
        {
            if (
                null == backNode
                || null == backNode.Node
                || backNode.Node.Count <= 0)
            {
                return;
            }

            foreach (Alritec.Framework.Plugin.Core.Controls.NavigateMenuNode node in backNode.Node)
            {
                // Each child is collapsed before recursing into its own children, so the whole
                // subtree ends up collapsed.
                node.IsExpand = false;

                if (null != node.Node && node.Node.Count > 0)
                {
                    CheckExpandState(node);
                }
            }
        }
        #endregion
    }
}
