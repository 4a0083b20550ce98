using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Alritec.FTaxBase;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>
    /// Base of the framework's document windows. A DockForm shown inside a main window that is
    /// itself a DockForm tells it when it opens or closes (SetTSBStates), so the main window can
    /// update its toolbar.
    /// </summary>
    public class DockForm : Form
    {
        /// <summary>The style the main window chose for all windows.</summary>
        public static FormStyle _showStyle = FormStyle.FormController_JustMenu;

        /// <summary>The context menu the window shows (set by the tabbed main window).</summary>
        protected ContextMenuStrip _menu;

        private string tabText;

        /// <summary>Text of the window's tab; the window's own text when not set.</summary>
        [DefaultValue("")]
        public string TabText
        {
            get { return string.IsNullOrEmpty(tabText) ? Text : tabText; }
            set { tabText = value; }
        }

        /// <summary>The tax card the program works with.</summary>
        protected TaxCard TaxCardInstance
        {
            get { return TaxCardFactory.CreateTaxCard(); }
        }

        /// <summary>Called on the main window when one of its DockForms opens (null) or closes (the form).</summary>
        public virtual void SetTSBStates(object object_0)
        {
        }

        protected override void OnLoad(EventArgs e)
        {
            if (_showStyle == FormStyle.White && MdiParent != null)
            {
                BackColor = Color.White;
            }
            if (_menu != null)
            {
                ContextMenuStrip = _menu;
            }
            base.OnLoad(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            DockForm owner = MdiParent as DockForm;
            if (owner != null)
            {
                owner.SetTSBStates(null);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            DockForm owner = MdiParent as DockForm;
            if (owner != null)
            {
                owner.SetTSBStates(this);
            }
            base.OnFormClosed(e);
        }
    }
}
