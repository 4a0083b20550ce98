using System.Windows.Forms;
using Alritec.FTaxBase;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Base of the framework's dialogs.</summary>
    public class BaseForm : Form
    {
        /// <summary>The tax card the program works with.</summary>
        protected TaxCard TaxCardInstance
        {
            get { return TaxCardFactory.CreateTaxCard(); }
        }
    }
}
