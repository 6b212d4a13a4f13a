// Stand-in for the commercial DevComponents DotNetBar library, which no package registry serves:
// only the members that FormSerialPort uses, on top of the plain Windows Forms ComboBox.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    /// <summary>
    /// Visual style of a control; the stand-in keeps the value and draws every style alike.
    /// </summary>
    public enum eDotNetBarStyle
    {
    }
}

namespace DevComponents.DotNetBar.Controls
{
    public class ComboBoxEx : ComboBox
    {
        public DevComponents.DotNetBar.eDotNetBarStyle Style { get; set; }

        /// <summary>
        /// An owner-drawn list that nobody draws shows blank items, so the control draws its own.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.VerticalCenter);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }
}
