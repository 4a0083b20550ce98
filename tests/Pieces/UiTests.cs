using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Alritec.Framework.Plugin.Core.Controls;
using BarcodePrint;
using ConfirmDialogs;
using NavigateMenu;
using NoticeDialogs;
using Xunit;

namespace Tests.Pieces
{
    public class UiTests
    {
        /// <summary>Clicks the menu as the mouse does: a move to the point, then a press.</summary>
        private class ClickableMenu : NavigateMenuControl
        {
            public void Click(int x, int y)
            {
                using (Bitmap bmp = new Bitmap(Width, Height))
                {
                    // The bitmap is thrown away. The drawing is done only for its effect on the
                    // control before the mouse events.
                    DrawToBitmap(bmp, new Rectangle(0, 0, Width, Height));
                }
                OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
                OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            }
        }

        private static NavigateMenuNode Node(string text, params NavigateMenuNode[] children)
        {
            NavigateMenuNode node = new NavigateMenuNode { Text = text };
            foreach (NavigateMenuNode child in children)
            {
                node.Node.Add(child);
            }
            return node;
        }

        [Fact]
        public void SideMenuExpandsABranchAndActivatesALeaf()
        {
            NavigateMenuNode query = Node("发票查询");
            NavigateMenuNode invoices = Node("发票管理", Node("发票填开"), query);
            NavigateMenuNode root = Node("业务", invoices, Node("系统设置"));
            // The root is expanded so its children are rows that can be clicked.
            root.IsExpand = true;
            List<NavigateMenuNode> activated = new List<NavigateMenuNode>();
            List<bool> toggles = new List<bool>();
            using (Form host = new Form { ClientSize = new Size(220, 420) })
            {
                ClickableMenu menu = new ClickableMenu { Size = new Size(200, 400) };
                host.Controls.Add(menu);
                host.Show();
                menu.SetRootNode(root);
                menu.AddNodeActivated((s, e) => activated.Add(e.Node));
                menu.AddToggleChanged((s, e) => toggles.Add(e.GetValue()));

                // Rows are 28 pixels high from y 44: the branch, then (once open) its two leaves.
                menu.Click(100, 50);
                Assert.True(invoices.IsExpand);
                Assert.Empty(activated);

                // 44 + 56 + 5 = 105 lies in the third row, 100 to 128. Once the branch is open,
                // that row is its second leaf.
                menu.Click(100, 44 + 2 * 28 + 5);
                Assert.Equal(new[] { query }, activated);

                // A second click on the branch collapses it, without activating anything.
                menu.Click(100, 50);
                Assert.False(invoices.IsExpand);

                // The point above the first row raises the toggle event once, with true.
                menu.Click(5, 5);
                Assert.Equal(new[] { true }, toggles);
            }
        }

        /// <summary>Shows a dialog, presses one of its buttons and gives its answer.</summary>
        private static DialogResult ShowAndClick(Form dialog, string button)
        {
            using (dialog)
            {
                // The click runs from Shown, so the button sets DialogResult while ShowDialog is
                // running and ShowDialog then returns it.
                dialog.Shown += (s, e) => ((Button)dialog.Controls[button]).PerformClick();
                return dialog.ShowDialog();
            }
        }

        [Fact]
        public void DialogsAnswerWithTheButtonPressed()
        {
            // The dialog's bok button answers Ignore, not OK.
            Assert.Equal(DialogResult.Ignore, ShowAndClick(new MessageDialog("导入完成"), "bok"));
            Assert.Equal(DialogResult.Cancel, ShowAndClick(new MessageDialog("导入完成"), "bcancel"));
            Assert.Equal(DialogResult.Yes, ShowAndClick(new ConfirmDialog("删除该发票？"), "AlritecBTN2"));
            Assert.Equal(DialogResult.No, ShowAndClick(new ConfirmDialog("删除该发票？"), "AlritecBTNRef"));
        }

        [Fact]
        public void Code128FieldDrawsItsBoundText()
        {
            // DataBind names the key in the print values whose text is encoded.
            Code128BarcodeField field = new Code128BarcodeField { DataBind = "fpdm", Location = new PointF(10, 10), Width = 180, Height = 50 };
            using (Bitmap page = new Bitmap(200, 100))
            {
                using (Graphics g = Graphics.FromImage(page))
                {
                    g.Clear(Color.White);
                    field.Print(g, PointF.Empty, new Dictionary<string, object> { { "fpdm", "3100154320" } });
                }
                Assert.Equal("3100154320", field.PrintContent);
                // The bars start at the field's left edge, x 10. Left of the field, x 5 is still
                // the cleared white.
                Assert.True(page.GetPixel(10, 30).GetBrightness() < 0.5f);
                Assert.Equal(Color.White.ToArgb(), page.GetPixel(5, 30).ToArgb());
                int bars = 0;
                for (int x = 10; x < 190; x++)
                {
                    // A bar is counted where a pixel is dark and the one to its left is light. x 9
                    // is white, so the first bar counts too.
                    if (page.GetPixel(x, 30).GetBrightness() < 0.5f && page.GetPixel(x - 1, 30).GetBrightness() >= 0.5f)
                    {
                        bars++;
                    }
                }
                Assert.True(bars > 10);
            }

            // The element name and DataBind attribute are what the field is saved under.
            XmlElement element = field.ToXmlNode(new XmlDocument());
            Assert.Equal("Code128", element.Name);
            Assert.Equal("fpdm", element.GetAttribute("DataBind"));
        }
    }
}
