using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Style;

namespace TmmControls
{
    /// <summary>
    /// The base of every row of the tree-list controls: its colours, its answers to the mouse and
    /// its part of the context menu.
    /// </summary>
    public class TciConfigNode : TreeListViewNode
    {
        protected bool m_NodeEnabled = true;
        protected bool m_PreventCheckBoxRecursion;

        /// <summary>
        /// The node and column the context menu was last opened on.
        /// </summary>
        public TciConfigNode ContextMenuNode { get; set; }
        public int ContextMenuColumn { get; set; }

        public virtual bool NodeEnabled
        {
            get { return m_NodeEnabled; }
            set { m_NodeEnabled = value; }
        }

        /// <summary>
        /// Greater than 0 when this node sorts after the other one.
        /// </summary>
        public virtual int CompareTo(TciConfigNode otherNode)
        {
            return 0;
        }

        public virtual void SetColorStyles(ListItemColorStyle normalStyle, ListItemColorStyle hoverStyle,
                                           ListItemColorStyle selectedStyle, ListItemColorStyle focusedStyle)
        {
            NormalStyle = normalStyle;
            HoverStyle = hoverStyle;
            SelectedStyle = selectedStyle;
            FocusedStyle = focusedStyle;
        }

        public virtual void CopyColorStyles(TreeListViewNode node)
        {
            SetColorStyles(node.NormalStyle, node.HoverStyle, node.SelectedStyle, node.FocusedStyle);
        }

        public virtual void LeftMouseClicked(int column) { }

        /// <summary>
        /// Flips the check box in the column; false when nothing changed.
        /// </summary>
        public virtual bool Toggle(int column)
        {
            return false;
        }

        public virtual void DoubleClicked(int column) { }

        public virtual void CreateContextMenu(ContextMenuStrip contextMenuStrip, int column, TciConfigNode node) { }
    }
}
