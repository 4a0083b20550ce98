using Alritec.Framework.Plugin.Core.Menu;
using Alritec.Framework.Plugin.Core.Plugin;

namespace ManagedMenus
{
    /// <summary>
    /// The menu item of a managed function (Value="Manage"): shown in menus only, run when clicked.
    /// </summary>
    internal sealed class MenuDropDown : MenuCommand
    {
        internal MenuDropDown(Function function, object owner)
            : base(function, owner)
        {
        }
    }
}
