using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alritec.Framework.Dao;
using Alritec.Framework.MainForm;
using Alritec.Framework.Plugin.Core.Menu;
using Alritec.Framework.Plugin.Core.Util;
using Xunit;

namespace Tests.MainForm
{
    /// <summary>The main window as the program starts it, on temporary settings, plug-ins and database.</summary>
    public class MainFormTests : PlugInFolderTest
    {
        /// <summary>
        /// Every test menu item names this class, so a run of the item shows up as a change in
        /// CountingCommand.Runs.
        /// </summary>
        private const string Cmd = CountingCommand.Class;
        /// <summary>
        /// This private static flag is read by reflection. The constructor sets it true so the
        /// trial tip stays off, and Dispose sets it back to false.
        /// </summary>
        private readonly FieldInfo cardReady = typeof(FormMain).Assembly.GetType("TaxDeviceConfig.RuntimeSettings").GetField("IsCardReady", BindingFlags.NonPublic | BindingFlags.Static);
        private MDIMainForm form;

        public MainFormTests()
        {
            // The settings are copied into the temporary folder, so what the window saves (bounds,
            // first page) goes to the copy and not to the file beside the tests.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml"), Path.Combine(Dir, "Settings.xml"));
            PropertyUtil.Load(Path.Combine(Dir, "Settings.xml"));
            // The database file lives in Dir, so it goes when base.Dispose deletes the folder.
            PropertyUtil.SetValue("DB_FILE", Path.Combine(Dir, "Alritec.db"));
            // The reminders FormMain shows from worker threads are modal, which under Mono disables
            // the main window: the evaluation tip is out of its time (Starttime..Endtime holds the
            // card clock) and the trial tip is for a device that is not ready.
            KeepEvaluationTipOutOfTime();
            cardReady.SetValue(null, true);
            // The five label Ids and their order are what
            // WindowOpensWithMenuToolbarStatusBarAndFirstPage expects. Only S19300 and S7724 carry
            // a function, both CountingCommand.
            LoadPlugIn("<Path Name=\"MenuConfig.xml\">"
                + "<MenuItem Id=\"SystemSetting\" Value=\"Label\" Text=\"S\"><MenuItem Id=\"S19300\" Text=\"A\" Class=\"" + Cmd + "\" /></MenuItem>"
                + "<MenuItem Id=\"InvManag\" Value=\"Label\" Text=\"I\"><MenuItem Id=\"S7724\" Text=\"B\" Class=\"" + Cmd + "\" /></MenuItem>"
                + "<MenuItem Id=\"TaxReport\" Value=\"Label\" Text=\"T\" /><MenuItem Id=\"SystemModify\" Value=\"Label\" Text=\"M\" />"
                + "<MenuItem Id=\"TextIFace\" Value=\"Label\" Text=\"F\" />"
                + "</Path>");
        }

        public override void Dispose()
        {
            // ClosingSavesTheWindowBoundsAndClosesTheCard closes the window itself, so a second
            // close is skipped.
            if (form != null && !form.IsDisposed)
            {
                Close();
            }
            cardReady.SetValue(null, false);
            // The database connection is released before base.Dispose deletes Dir, which holds the
            // database file.
            BaseDAOFactory.GetBaseDAOSQLite().ClearResource();
            // The next test starts again from the program's own settings file, not this test's
            // copy.
            PropertyUtil.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml"));
            // The evaluation tip's thread wakes 4 s after the window opened, maybe after this test.
            KeepEvaluationTipOutOfTime();
            base.Dispose();
        }

        private static void KeepEvaluationTipOutOfTime()
        {
            PropertyUtil.SetValue("Starttime", "0001-01-01");
            PropertyUtil.SetValue("Endtime", "2999-12-31");
        }

        private static T Field<T>(object target, string name)
        {
            // GetField does not return private fields declared on a base type, so each type up the
            // chain is asked in turn.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static);
                if (field != null)
                {
                    return (T)field.GetValue(target);
                }
            }
            // A field name that no type in the chain declares fails the test here, not as a null
            // later.
            throw new MissingFieldException(name);
        }

        private void Open()
        {
            form = new MDIMainForm();
            bool shown = false;
            // The handler is attached before Show so the Shown event cannot be missed.
            form.Shown += delegate { shown = true; };
            form.Show();
            // FormMain starts its workers on Shown, and its close waits for them to stop.
            while (!shown)
            {
                Application.DoEvents();
            }
        }

        /// <summary>Closes the window as the user does; the process is kept (FormClosed exits it otherwise).</summary>
        private void Close()
        {
            // The flag is static and is set before Close because FormClosed reads it. Nothing here
            // sets it back.
            typeof(FormMain).GetField("isResetting", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, true);
            form.Close();
            // Lets the messages queued by the close run before the caller checks the window.
            Application.DoEvents();
        }

        /// <summary>Runs an action that opens a modal window, closes the first window that matches and gives its type and texts.</summary>
        private static string CloseDialogOf(Action action, Func<Form, bool> match)
        {
            string shown = null;
            // A Windows Forms timer ticks on the UI thread. While action() blocks in ShowDialog,
            // the dialog's own message loop keeps the ticks coming.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(match);
                // Only the first matching window is recorded and closed. If the action opens none,
                // the result is null.
                if (dialog != null && shown == null)
                {
                    // The result is the type name, then the Text of each top-level control, all
                    // joined by "|". Texts of nested controls are not included.
                    shown = dialog.GetType().Name + "|" + string.Join("|", dialog.Controls.Cast<Control>().Select(c => c.Text));
                    dialog.Close();
                }
            };
            timer.Start();
            action();
            timer.Stop();
            return shown;
        }

        [Fact]
        public void WindowOpensWithMenuToolbarStatusBarAndFirstPage()
        {
            Open();
            // The labels appear in the order the menu XML lists them.
            Assert.Equal(new[] { "SystemSetting", "InvManag", "TaxReport", "SystemModify", "TextIFace" }, form.MainMenuStrip.Items.OfType<MenuLabel>().Select(l => l.FunctionID));
            Assert.True(Field<ToolStrip>(form, "mainToolStrip").Visible);
            // The terminal label's text holds the tax code of the card the factory creates.
            Assert.Contains(TaxCardFactoryCode(), Field<ToolStripStatusLabel>(form, "terminalLabel").Text);
            Assert.IsType<SystemSettingNavForm>(Assert.Single(form.MdiChildren));
            // The button of the page being shown is disabled.
            Assert.False(Field<ToolStripButton>(form, "systemSettingButton").Enabled);
        }

        private static string TaxCardFactoryCode()
        {
            return Alritec.Framework.Plugin.Core.TaxCardFactory.CreateTaxCard().TaxCode;
        }

        [Fact]
        public void ToolbarSwitchesPagesAndRemembersTheLast()
        {
            Open();
            foreach (Tuple<string, Type> page in new[] { Tuple.Create("invManagButton", typeof(InvManagNavForm)),
                Tuple.Create("taxReportButton", typeof(TaxReportNavForm)), Tuple.Create("systemModifyButton", typeof(SysModifyNavForm)),
                Tuple.Create("textIFaceButton", typeof(TextIFaceNavForm)), Tuple.Create("systemSettingButton", typeof(SystemSettingNavForm)) })
            {
                Field<ToolStripButton>(form, page.Item1).PerformClick();
                Application.DoEvents();
                Form shown = Assert.Single(form.MdiChildren);
                Assert.IsType(page.Item2, shown);
                // Each page fills the MDI area: it is not moved down and right on each switch.
                Assert.Equal(new Rectangle(Point.Empty, shown.Parent.ClientSize), shown.Bounds);
                Assert.False(Field<ToolStripButton>(form, page.Item1).Enabled);
            }
            // The last page clicked is the one stored as the first page for the next start.
            Assert.Equal("SystemSetting", PropertyUtil.GetValue("FirstNavFormFunctionID"));
            // The ISign page's button shows only for a device with CPYBZ N or R; its page opens the same way.
            Assert.True((bool)typeof(MDIMainForm).GetMethod("isValidFormName", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { "ISign" }));
            Assert.IsType<MainMenuForm>(Assert.Single(form.MdiChildren));
        }

        [Fact]
        public void PageButtonOfAMenuFunctionRunsIt()
        {
            Open();
            Form page = form.MdiChildren.Single();
            // Under this test's menu XML, menuButton4 is expected enabled and menuButton3
            // disabled.
            Button permitted = Field<Button>(page, "menuButton4");
            Assert.True(permitted.Enabled);
            Assert.False(Field<Button>(page, "menuButton3").Enabled);
            // Runs is static and shared by all tests, so the check is against the count before the
            // click, not zero.
            int runs = CountingCommand.Runs;
            permitted.PerformClick();
            Assert.Equal(runs + 1, CountingCommand.Runs);
        }

        [Fact]
        public void MenuItemRunsItsFunction()
        {
            Open();
            MenuLabel label = form.MainMenuStrip.Items.OfType<MenuLabel>().First();
            int runs = CountingCommand.Runs;
            label.DropDownItems.OfType<MenuCommand>().Single().PerformClick();
            Assert.Equal(runs + 1, CountingCommand.Runs);
        }

        [Fact]
        public void ServiceButtonsWithNoServerOpenTheirFallbackWindows()
        {
            // Port 9 on the loopback address normally has no listener, so the requests fail and
            // each button opens its fallback window.
            PropertyUtil.SetValue("OnlineServiceUrl", "http://127.0.0.1:9/CSTOONLINE/index.asp");
            PropertyUtil.SetValue("RemoteServiceUrl", "http://127.0.0.1:9");
            Open();
            Assert.StartsWith("webGSErrorForm", CloseDialogOf(Field<ToolStripButton>(form, "onlineServiceButton").PerformClick, f => f is webGSErrorForm));
            // The remote service window has no type to match on; it is taken as any modal
            // top-level window other than the main one.
            Assert.NotNull(CloseDialogOf(Field<ToolStripButton>(form, "remoteServiceButton").PerformClick, f => f != form && !f.IsMdiChild && f.Modal));
            Assert.StartsWith("ServiceEvaluationMain", CloseDialogOf(Field<ToolStripButton>(form, "serviceEvaluationButton").PerformClick, f => f is ServiceEvaluationMain));
        }

        [Fact]
        public void OneTextWindowsDrawTheirText()
        {
            foreach (Form window in new Form[] { new ServiceEvaluationMain(), new QDLinesTips(), new TaxReportTips(), new AboutUSForm() })
            {
                using (window)
                {
                    window.Show();
                    Application.DoEvents();
                    Label label = window.Controls.OfType<Label>().Single();
                    using (Bitmap bmp = new Bitmap(label.Width, label.Height))
                    {
                        label.DrawToBitmap(bmp, new Rectangle(Point.Empty, label.Size));
                        // Ink is every pixel whose colour differs from the label's BackColor.
                        int ink = Enumerable.Range(0, bmp.Width * bmp.Height).Count(i => bmp.GetPixel(i % bmp.Width, i / bmp.Width).ToArgb() != label.BackColor.ToArgb());
                        // More than a focus rectangle: the text itself.
                        Assert.True(ink > 100, window.GetType().Name + ": " + ink);
                    }
                }
            }
        }

        [Fact]
        public void InvoiceListTipPlacedAsFormMainDoesShowsOnTheScreen()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            using (QDLinesTips tip = new QDLinesTips())
            {
                // FormMain.ShowQDLinesTips gives it the working area's size as its location.
                tip.Location = new Point(area.Width, area.Height);
                tip.Show();
                Application.DoEvents();
                // The tip is placed at the working area's far corner and must end up wholly inside
                // the working area.
                Assert.True(area.Contains(tip.Bounds), tip.Bounds.ToString());
            }
        }

        [Fact]
        public void ClosingSavesTheWindowBoundsAndClosesTheCard()
        {
            Open();
            Close();
            // The file is read again, so the test checks what was written and not only the value
            // held in memory.
            PropertyUtil.Load(Path.Combine(Dir, "Settings.xml"));
            Assert.NotEqual(string.Empty, PropertyUtil.GetValue("MainFormRectange"));
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void NoticeListShowsTheStatusBarNoticesAndOneNotice()
        {
            IBaseDAO dao = BaseDAOFactory.GetBaseDAOSQLite();
            // The notice runs from kssj to jssj, a span that takes in the current date.
            dao.updateSQL("INSERT INTO rz_fwy_gg_org (ggxx, kssj, jssj, dqrq) VALUES (@ggxx, @kssj, @jssj, '')",
                new Dictionary<string, object> { { "ggxx", "N1" }, { "kssj", "2000-01-01" }, { "jssj", "2999-12-31" } });
            DataTable notices = dao.querySQLDataTable("SELECT * FROM rz_fwy_gg_org");
            PubNotice list = new PubNotice();
            list.setData(notices);
            list.Show();
            DataGridView grid = Field<DataGridView>(list, "ugd_1");
            Assert.Equal("N1", grid.Rows[0].Cells["公告标题"].Value);

            // Column 1 of row 0 is the cell that the click event arguments below name.
            grid.CurrentCell = grid.Rows[0].Cells["公告标题"];
            MethodInfo click = typeof(PubNotice).GetMethod("ugd_1_CellClick", BindingFlags.NonPublic | BindingFlags.Instance);
            // The handler is private, so it is invoked by reflection with the grid as sender.
            string shown = CloseDialogOf(() => click.Invoke(list, new object[] { grid, new DataGridViewCellEventArgs(1, 0) }), f => f is NoticeDetail);
            list.Close();
            Assert.Contains("N1", shown);

            // A table with no rows (and none of the notice columns) gives an empty list.
            list = new PubNotice();
            list.setData(new DataTable());
            list.Show();
            Assert.Equal(0, Field<DataGridView>(list, "ugd_1").Rows.Count);
            list.Close();
        }

        [Fact]
        public void BulletinWithADashedTimeOpensItsDetail()
        {
            // bulletintime is stored with dashes while begintime and endtime are eight digits. The
            // detail must show the dashed time as stored.
            BaseDAOFactory.GetBaseDAOSQLite().updateSQL("INSERT INTO tb_Bulletin (bulletintitle, bulletincontent, bulletintime, begintime, endtime)"
                + " VALUES ('B1', 'C', '2019-03-05 14:20:00', '20000101', '29991231')", new Dictionary<string, object>());
            PubNotice list = new PubNotice();
            // With null, the list shows the rows of tb_Bulletin.
            list.setData(null);
            list.Show();
            DataGridView grid = Field<DataGridView>(list, "ugd_1");
            grid.CurrentCell = grid.Rows[0].Cells["公告标题"];
            MethodInfo click = typeof(PubNotice).GetMethod("ugd_1_CellClick", BindingFlags.NonPublic | BindingFlags.Instance);
            string shown = CloseDialogOf(() => click.Invoke(list, new object[] { grid, new DataGridViewCellEventArgs(1, 0) }), f => f is NoticeDetail);
            list.Close();
            Assert.Contains("2019-03-05 14:20:00", shown);
        }

        [Fact]
        public void SaveEncryptAppendsTheCipherTextOfTheDay()
        {
            // The trailing separator is trimmed so GetDirectoryName goes up one level: "/a/bin/"
            // becomes "/a/bin", then "/a".
            string folder = Path.Combine(Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)), "WXQFile");
            // There is one file per prefix and day: the prefix, then the yyyyMMdd date, then
            // ".txt".
            string file = Path.Combine(folder, "T" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
            try
            {
                FormMain.SaveEncrypt("T", "明文", "L");
                string text = File.ReadAllText(file, System.Text.Encoding.Default);
                Assert.StartsWith("L", text);
                Assert.EndsWith("行文本结束", text);
                Assert.DoesNotContain("明文", text);
            }
            finally
            {
                File.Delete(file);
                // The folder is removed only when this test's file was the last entry in it.
                if (!Directory.EnumerateFileSystemEntries(folder).Any())
                {
                    Directory.Delete(folder);
                }
            }
        }

        [Fact]
        public void RegistrationFileCheckWithNoFileListsNothing()
        {
            CheckRegFileOutDate check = new CheckRegFileOutDate();
            check.Init();
            Assert.Equal(0, check.iTotalRegFiles);
            check.Dispose();
        }
    }
}
