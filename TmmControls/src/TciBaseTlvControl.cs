/*
 * Base class for tree-list controls: it fills itself with one tree-list view and routes that
 * view's events. Left clicks and double clicks go to the clicked row. A right click builds a
 * context menu from the row's entries followed by the derived control's entries. Key presses and
 * selection changes go to abstract or virtual members that the derived control supplies. The class
 * also keeps the last column stretched to the view's width and holds row colour styles for derived
 * controls to use.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Style;
using LidorSystems.IntegralUI.Lists.TreeListView;

namespace TmmControls
{
    /// <summary>
    /// Tells the hosting window which of its buttons to enable.
    /// </summary>
    public delegate void EnableControlsHandler(bool insertItem, bool removeItem, bool moveUpItem,
                                               bool moveDownItem, bool sortItems);

    /// <summary>
    /// The user control under TsParams and LayerSelection: it holds the tree-list view and passes
    /// the user's clicks and keys on to the rows and to the derived control.
    /// </summary>
    public abstract class TciBaseTlvControl : UserControl
    {
        /// <summary>
        /// Static and writable, so one value is shared by every instance of every derived control.
        /// </summary>
        public static Color BackGroundColor = Color.FromArgb(240, 240, 240);

        protected TreeListViewControl treeListView1;

        /// <summary>
        /// Set by the hosting window; called when the selection changes.
        /// </summary>
        public EnableControlsHandler EnableControls;

        /// <summary>
        /// These stay null until InitColors runs; the constructor does not call it.
        /// </summary>
        protected ListItemColorStyle OddNormalStyle, OddHoverStyle, OddSelectedStyle, OddFocusedStyle;
        protected ListItemColorStyle EvenNormalStyle, EvenHoverStyle, EvenSelectedStyle, EvenFocusedStyle;

        private readonly ContextMenuStrip contextMenuStrip1 = new ContextMenuStrip();

        /// <summary>
        /// Events are wired before UserInit runs. UserInit is a virtual call from the base
        /// constructor, so an override runs before the derived constructor's body: it sees the
        /// derived field initializers but nothing that the body sets.
        /// </summary>
        protected TciBaseTlvControl()
        {
            treeListView1 = new TreeListViewControl();
            treeListView1.Dock = DockStyle.Fill;
            treeListView1.NodeMouseClick += OnNodeMouseClick;
            treeListView1.NodeMouseDoubleClick += OnNodeMouseDoubleClick;
            treeListView1.KeyDown += OnTreeListViewKeyDown;
            // With the base DetermineControlsToEnable, which does nothing, a selection change has
            // no further effect.
            treeListView1.SelectedNodeChanged += (sender, e) => DetermineControlsToEnable();
            treeListView1.Resize += (sender, e) => UpdateColumnWidth();
            Controls.Add(treeListView1);
            UserInit();
        }

        protected virtual void UserInit() { }

        /// <summary>
        /// Called on each right click, after the row has added its own entries. node is null when
        /// the click was not on a TciConfigNode row.
        /// </summary>
        protected abstract void CreateContextMenu(ContextMenuStrip contextMenuStrip, TciConfigNode node);

        /// <summary>
        /// True when the key was handled.
        /// </summary>
        protected abstract bool HandleKeyDown(TciConfigNode node, Keys key);

        protected virtual void DetermineControlsToEnable() { }

        protected void InitColors()
        {
            OddNormalStyle = NewStyle(Color.FromArgb(224, 232, 244));
            OddHoverStyle = NewStyle(Color.FromArgb(208, 220, 240));
            OddSelectedStyle = NewStyle(Color.FromArgb(176, 200, 236));
            OddFocusedStyle = NewStyle(Color.FromArgb(150, 184, 232));
            EvenNormalStyle = NewStyle(Color.White);
            EvenHoverStyle = NewStyle(Color.FromArgb(236, 242, 250));
            EvenSelectedStyle = NewStyle(Color.FromArgb(190, 210, 238));
            EvenFocusedStyle = NewStyle(Color.FromArgb(164, 194, 236));
        }

        private static ListItemColorStyle NewStyle(Color color)
        {
            ListItemColorStyle style = new ListItemColorStyle();
            style.BackColor = color;
            style.FillStyle = LidorSystems.IntegralUI.Style.FillStyle.Solid;
            return style;
        }

        /// <summary>
        /// The last column takes the width that the others leave.
        /// </summary>
        protected void UpdateColumnWidth()
        {
            // Example: a 500-pixel client width with other columns of 100 and 150 leaves 250 for
            // the last column; if the other columns are wider than the view, the last one gets 0.
            int count = treeListView1.Columns.Count;
            if (count == 0)
                return;
            int used = 0;
            for (int i = 0; i < count - 1; i++)
                used += treeListView1.Columns[i].Width;
            treeListView1.Columns[count - 1].Width = Math.Max(0, treeListView1.ClientSize.Width - used);
            treeListView1.Invalidate();
        }

        private void OnNodeMouseClick(object sender, TreeListViewNodeEventArgs e)
        {
            TciConfigNode node = e.Node as TciConfigNode;
            if (e.Mouse.Button == MouseButtons.Left)
            {
                if (node != null)
                    node.LeftMouseClicked(e.Column);
            }
            else if (e.Mouse.Button == MouseButtons.Right)
            {
                // The same menu strip is passed to the row and then to the control on every right
                // click. It is shown at the mouse position only if one of them left items in it.
                if (node != null)
                    node.CreateContextMenu(contextMenuStrip1, e.Column, node);
                CreateContextMenu(contextMenuStrip1, node);
                if (contextMenuStrip1.Items.Count > 0)
                    contextMenuStrip1.Show(treeListView1, e.Mouse.Location);
            }
        }

        private void OnNodeMouseDoubleClick(object sender, TreeListViewNodeEventArgs e)
        {
            TciConfigNode node = e.Node as TciConfigNode;
            if (node != null && e.Mouse.Button == MouseButtons.Left)
                node.DoubleClicked(e.Column);
        }

        private void OnTreeListViewKeyDown(object sender, KeyEventArgs e)
        {
            // The selected node, which may be null, gets the key; marking the key handled keeps
            // the view from processing it further.
            if (HandleKeyDown(treeListView1.SelectedNode as TciConfigNode, e.KeyCode))
                e.Handled = true;
        }
    }
}
