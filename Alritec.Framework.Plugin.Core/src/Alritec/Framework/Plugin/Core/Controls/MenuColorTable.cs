using System.Drawing;

namespace Alritec.Framework.Plugin.Core.Controls
{
    /// <summary>Colours of the side navigation menu.</summary>
    internal class MenuColorTable
    {
        /// <summary>
        /// Each instance starts with these colours; the fields are writable, so one table can be
        /// recoloured.
        /// </summary>
        public Color MenuBackColor = Color.FromArgb(240, 245, 251);

        public Color MenuDarkBackColor = Color.FromArgb(213, 228, 242);

        public Color MenuBoderOuter = Color.FromArgb(141, 178, 227);

        public Color MenuFont = Color.FromArgb(21, 66, 139);

        public Color MenuMouseHover = Color.FromArgb(255, 231, 162);
    }
}
