/*
 * Hosts a standard Windows Forms button as an item that the designer offers on menu, context-menu
 * and status strips.
 */
using System.Windows.Forms.Design;

namespace OPD_snapin
{
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.MenuStrip | ToolStripItemDesignerAvailability.ContextMenuStrip | ToolStripItemDesignerAvailability.StatusStrip)]
    class ButtonStripItem : System.Windows.Forms.ToolStripControlHost
    {
        System.Windows.Forms.Button m_Button;

        public ButtonStripItem()
            : base(new System.Windows.Forms.Button())
        {
            // Control holds the button passed to the base constructor, so this keeps a typed
            // reference to it.
            m_Button = Control as System.Windows.Forms.Button;
        }
    }
}
