/*
 * Shows a list of layer-selection rows in an IntegralUI TreeListView. Each row is a
 * TciLayerSelNode that holds one LayerSelInfo and shows it as three text columns (PID,
 * service/component, rate) and three checkbox columns (A, B and C).
 * LayerSelection.SetLayerSelection resizes the node list to match the incoming list, copies each
 * entry into its node, which then redraws its sub-items, and colours the row by its service flags;
 * GetLayerSelection reads copies back out. Clicking a checkbox column flips the node's stored flag
 * and raises LayerSelNodeChanged, which the control forwards as LayerSelectionChanged, the same
 * event it raises after loads, confirmed clears and insertions. Row moves and sorting swap
 * neighbouring nodes by removing and reinserting them, and write back each node's Checked value
 * afterwards.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Style;
using LidorSystems.IntegralUI.Style;

namespace TmmControls
{
    /// <summary>
    /// Plain data for one row. Pid, SvcCompName and Rate feed the three text columns and A, B, C
    /// the three checkboxes. A negative Pid makes the row show no PID and hides its checkboxes,
    /// while IsSvc and IsSvcComp only pick the row colour in LayerSelection.SetLayerSelection.
    /// </summary>
    public class LayerSelInfo
    {
        public int Pid;
        public string SvcCompName;
        public int Rate;
        public bool IsSvcComp;
        public bool IsSvc;
        public bool A;
        public bool B;
        public bool C;
        /// <summary>
        /// The defaults are PID 0, rate 0, an empty name and every flag false, so a new row shows
        /// PID 0 with three visible, unchecked boxes.
        /// </summary>
        public LayerSelInfo()
        {
            Rate = 0;
            Pid = 0;
            SvcCompName = "";
            C = false;
            B = false;
            A = false;
            IsSvc = false;
            IsSvcComp = false;
        }
    }

    /// <summary>
    /// One tree-list row bound to a private LayerSelInfo. The typed properties below give named
    /// access to sub-item slots 0 to 5, which line up with the control's column indices and with
    /// the column numbers Toggle switches on.
    /// </summary>
    public class TciLayerSelNode : TciConfigNode
    {
        /// <summary>
        /// The cast only holds after the constructor has replaced the placeholder sub-item at this
        /// index with a TciSubItemItemInfo.
        /// </summary>
        private TciSubItemItemInfo SubItemPid
        {
            get
            {
                return (TciSubItemItemInfo)SubItems[0];
            }
            set
            {
                SubItems[0] = value;
            }
        }

        private TciSubItemItemInfo SubItemSvcComp
        {
            get
            {
                return (TciSubItemItemInfo)SubItems[1];
            }
            set
            {
                SubItems[1] = value;
            }
        }

        private TciSubItemItemInfo SubItemRate
        {
            get
            {
                return (TciSubItemItemInfo)SubItems[2];
            }
            set
            {
                SubItems[2] = value;
            }
        }

        /// <summary>
        /// Slots 3 to 5 hold the checkboxes, matching the column numbers 3, 4 and 5 tested in
        /// Toggle.
        /// </summary>
        private TciSubItemCheckBox SubItemLayerA
        {
            get
            {
                return (TciSubItemCheckBox)SubItems[3];
            }
            set
            {
                SubItems[3] = value;
            }
        }

        private TciSubItemCheckBox SubItemLayerB
        {
            get
            {
                return (TciSubItemCheckBox)SubItems[4];
            }
            set
            {
                SubItems[4] = value;
            }
        }

        private TciSubItemCheckBox SubItemLayerC
        {
            get
            {
                return (TciSubItemCheckBox)SubItems[5];
            }
            set
            {
                SubItems[5] = value;
            }
        }

        /// <summary>
        /// Returns 0 when the other node is also a TciLayerSelNode and -1 for any other node type,
        /// so two layer rows always compare as equal.
        /// </summary>
        public override int CompareTo(TciConfigNode otherNode)
        {
            int diff = -1;

            if ((otherNode as TciLayerSelNode) != null)
            {
                diff = 0;
            }
            return diff;
        }

        /// <summary>
        /// Raised by Toggle after a checkbox flips. LayerSelection.AddLayerSel subscribes to it, so
        /// a click here reaches the control's LayerSelectionChanged.
        /// </summary>
        public event EventHandler LayerSelNodeChanged;
        protected void OnLayerSelNodeChanged(EventArgs e)
        {
            if (LayerSelNodeChanged != null)
            {
                LayerSelNodeChanged(this, e);
            }
        }

        /// <summary>
        /// The row's authoritative values. The sub-items only display them: UpdateSubItems
        /// refreshes the sub-items from this object, and Toggle writes checkbox changes back into
        /// it.
        /// </summary>
        private LayerSelInfo SelInfo;
        public TciLayerSelNode()
        {
            try
            {
                SelInfo = new LayerSelInfo();
                StyleFromParent = false;
                // Seven placeholder sub-items are added first because the typed setters below
                // assign by index into existing slots 0 to 5; slot 6 stays a plain
                // TreeListViewSubItem.
                for (uint i = 0; i < 7; ++i)
                {
                    SubItems.Add(new TreeListViewSubItem());
                }

                SubItemPid = new TciSubItemItemInfo(this, "0", 60);
                SubItemSvcComp = new TciSubItemItemInfo(this, "0", 250);
                SubItemRate = new TciSubItemItemInfo(this, "0", 80);
                SubItemLayerA = new TciSubItemCheckBox(this, false, 40, "Layer A");
                SubItemLayerB = new TciSubItemCheckBox(this, false, 40, "Layer B");
                SubItemLayerC = new TciSubItemCheckBox(this, false, 40, "Layer C");

                // Pushes the default SelInfo into the new sub-items, so the row starts with PID 0,
                // rate 0 and unchecked, visible boxes.
                UpdateSubItems();
            }
            catch
            {
                // The partly built sub-items are released before the exception is rethrown, so a
                // failed construction does not leave them undisposed.
                Dispose();
                throw;
            }
        }

        private void DisposeFields()
        {
            // Takes items from the front until the list is empty, detaching each sub-item before
            // disposing it; a null entry is only removed.
            if (SubItems.Count > 0)
            {
                do
                {
                    TreeListViewSubItem item = SubItems[0];
                    SubItems.RemoveAt(0);

                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
                while (SubItems.Count > 0);
            }

            // Child nodes are detached and disposed one at a time in the same way.
            if (Nodes.Count > 0)
            {
                do
                {
                    TreeListViewNode item = Nodes[0];
                    Nodes.RemoveAt(0);

                    if (item != null)
                    {
                        item.Dispose();
                    }
                }
                while (Nodes.Count > 0);
            }
        }

        /// <summary>
        /// Returns a fresh copy, so a caller can change it without touching the row. IsSvc and
        /// IsSvcComp are not copied and stay false in the result.
        /// </summary>
        public LayerSelInfo GetLayerSelection()
        {
            LayerSelInfo layerSel = new LayerSelInfo();
            layerSel.Pid = SelInfo.Pid;
            layerSel.SvcCompName = SelInfo.SvcCompName;
            layerSel.Rate = SelInfo.Rate;
            layerSel.A = SelInfo.A;
            layerSel.B = SelInfo.B;
            layerSel.C = SelInfo.C;
            return layerSel;
        }

        /// <summary>
        /// Copies the values rather than keeping the caller's object, then redraws the sub-items.
        /// IsSvc and IsSvcComp are not stored on the node.
        /// </summary>
        public void SetLayerSelection(LayerSelInfo layerSel)
        {
            SelInfo.Pid = layerSel.Pid;
            SelInfo.SvcCompName = layerSel.SvcCompName;
            SelInfo.Rate = layerSel.Rate;
            SelInfo.A = layerSel.A;
            SelInfo.B = layerSel.B;
            SelInfo.C = layerSel.C;
            UpdateSubItems();
        }

        public void UpdateSubItems()
        {
            int pid = SelInfo.Pid;
            // A negative PID marks a row without a PID: the PID cell is blanked and the checkboxes
            // are hidden, and their check states are left as they were.
            if (pid < 0)
            {
                SubItemPid.ItemInfo = "";
                SubItemLayerA.Visible = false;
                SubItemLayerB.Visible = false;
                SubItemLayerC.Visible = false;
            }
            else
            {
                SubItemPid.ItemInfo = (pid).ToString();
                SubItemLayerA.Visible = true;
                SubItemLayerB.Visible = true;
                SubItemLayerC.Visible = true;
                SubItemLayerA.CheckState = SelInfo.A;
                SubItemLayerB.CheckState = SelInfo.B;
                SubItemLayerC.CheckState = SelInfo.C;
            }

            SubItemSvcComp.ItemInfo = SelInfo.SvcCompName;
            int rate = SelInfo.Rate;
            // Groups digits with the current culture's separator. For example, 1234567 shows as
            // 1,234,567 with comma grouping, and 0 still shows as 0 because of the trailing 0
            // placeholder.
            SubItemRate.ItemInfo = (rate).ToString("###,###,##0");
        }

        /// <summary>
        /// A left click on any column goes through Toggle, which ignores every column except the
        /// three checkbox columns.
        /// </summary>
        public override void LeftMouseClicked(int column)
        {
            Toggle(column);
        }

        /// <summary>
        /// Flips the checkbox for column 3, 4 or 5, copies the new state into SelInfo and raises
        /// LayerSelNodeChanged. Any other column returns false and raises nothing. For example, a
        /// click on column 4 with B unchecked leaves SubItemLayerB checked and SelInfo.B true.
        /// </summary>
        public override bool Toggle(int column)
        {
            if (column == 3)
            {
                SubItemLayerA.CheckState = !SubItemLayerA.CheckState;
                SelInfo.A = SubItemLayerA.CheckState;
            }
            else
            if (column == 4)
            {
                SubItemLayerB.CheckState = !SubItemLayerB.CheckState;
                SelInfo.B = SubItemLayerB.CheckState;
            }
            else
            if (column == 5)
            {
                SubItemLayerC.CheckState = !SubItemLayerC.CheckState;
                SelInfo.C = SubItemLayerC.CheckState;
            }
            else
            {
                return false;
            }
            OnLayerSelNodeChanged(System.EventArgs.Empty);
            return true;
        }

        public override void CreateContextMenu(ContextMenuStrip contextMenuStrip,
                                               int column, TciConfigNode node)
        {
            // Records which node and column the menu was opened for, then lets the parent config
            // node build the menu, passing this row as the node. If Parent is not a TciConfigNode,
            // nothing is added.
            ContextMenuNode = node;
            ContextMenuColumn = column;

            TciConfigNode parent = Parent as TciConfigNode;
            if (parent != null)
                parent.CreateContextMenu(contextMenuStrip, column, this);
        }

        /// <summary>
        /// Only the disposing path does any work. The finally block makes the base node be disposed
        /// even if releasing sub-items or children throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeFields();
                }
                finally
                {
                    // This calls TciConfigNode's Dispose, not the sealed override below, so it
                    // does not recurse.
                    base.Dispose();
                }
            }
        }

        /// <summary>
        /// Sealed, so subclasses extend cleanup through Dispose(bool) rather than by replacing this
        /// entry point.
        /// </summary>
        public override sealed void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Tree-list control that shows one TciLayerSelNode per layer selection. It reports loads,
    /// confirmed clears, insertions and checkbox toggles through LayerSelectionChanged.
    /// </summary>
    public class LayerSelection : TciBaseTlvControl
    {
        private static int MaxNumLayerSelection = 256;
        /// <summary>
        /// Raised after SetLayerSelection, after a confirmed clear, after InsertItem adds a row,
        /// and when any row's checkbox is toggled. Moving or sorting rows does not raise it.
        /// </summary>
        public event System.EventHandler LayerSelectionChanged;
        protected void OnLayerSelectionChanged(EventArgs e)
        {
            if (LayerSelectionChanged != null)
            {
                LayerSelectionChanged(this, e);
            }
        }

        TciConfigNode _ContextMenuLayerSelNode;

        TciConfigNode ContextMenuLayerSelNode
        {
            get
            {
                return _ContextMenuLayerSelNode;
            }
            set
            {
                _ContextMenuLayerSelNode = value;
            }
        }

        protected override void UserInit()
        {
            base.UserInit();

            // Create columns
            for (uint i = 0; i < 7; ++i)
            {
                // Each of the seven columns starts with centred header and content alignment; the
                // PID, service/component and rate columns have their content realigned below.
                TreeListViewColumn col = new TreeListViewColumn();
                col.StyleFromParent = false;
                col.FooterText = "";
                {
                    ListColumnFormatStyle formatStyle = new ListColumnFormatStyle();
                    formatStyle.HeaderTextAlign = System.Drawing.ContentAlignment.MiddleCenter;
                    formatStyle.ContentAlign = HorizontalAlignment.Center;
                    col.FormatStyle = formatStyle;
                }
                {
                    // One colour style object serves as the normal, selected and hover style, so a
                    // column keeps the same background whatever the pointer or the selection does.
                    ListColumnColorStyle colorStyle = new ListColumnColorStyle();
                    colorStyle.BackColor = BackGroundColor;
                    col.NormalStyle = colorStyle;
                    col.SelectedStyle = colorStyle;
                    col.HoverStyle = colorStyle;
                }

                treeListView1.Columns.Add(col);
            }


            // Columns 0 to 5 match the node's sub-item slots: 0 to 2 are text boxes and 3 to 5 are
            // the A, B and C checkboxes. The widths 60, 250, 80 and 40 match those given to the
            // sub-items in TciLayerSelNode.
            TreeListViewColumn PIDColumn = treeListView1.Columns[0];
            PIDColumn.ContentType = ColumnContentType.TextBox;
            PIDColumn.ContentControlVisibility = ContentControlVisibility.HoverOrFocus;
            PIDColumn.FormatStyle.ContentAlign = HorizontalAlignment.Right;
            PIDColumn.HeaderText = "PID";
            PIDColumn.Width = 60;
            PIDColumn.FixedWidth = true;

            TreeListViewColumn SvcCompColumn = treeListView1.Columns[1];
            SvcCompColumn.ContentType = ColumnContentType.TextBox;
            SvcCompColumn.ContentControlVisibility = ContentControlVisibility.HoverOrFocus;
            SvcCompColumn.FormatStyle.ContentAlign = HorizontalAlignment.Left;
            SvcCompColumn.HeaderText = "Service/Component";
            SvcCompColumn.Width = 250;
            SvcCompColumn.FixedWidth = true;

            TreeListViewColumn RateColumn = treeListView1.Columns[2];
            RateColumn.ContentType = ColumnContentType.TextBox;
            RateColumn.ContentControlVisibility = ContentControlVisibility.HoverOrFocus;
            RateColumn.FormatStyle.ContentAlign = HorizontalAlignment.Right;
            RateColumn.HeaderText = "Rate";
            RateColumn.Width = 80;
            RateColumn.FixedWidth = true;

            TreeListViewColumn ALayerColumn = treeListView1.Columns[3];
            ALayerColumn.ContentType = ColumnContentType.CheckBox;
            // The checkbox columns draw their control at all times, whereas the text columns above
            // show their text box only on hover or focus.
            ALayerColumn.ContentControlVisibility = ContentControlVisibility.Always;
            ALayerColumn.HeaderText = "A";
            ALayerColumn.Width = 40;
            ALayerColumn.FixedWidth = true;

            TreeListViewColumn BLayerColumn = treeListView1.Columns[4];
            BLayerColumn.ContentType = ColumnContentType.CheckBox;
            BLayerColumn.ContentControlVisibility = ContentControlVisibility.Always;
            BLayerColumn.HeaderText = "B";
            BLayerColumn.Width = 40;
            BLayerColumn.FixedWidth = true;

            TreeListViewColumn CLayerColumn = treeListView1.Columns[5];
            CLayerColumn.ContentType = ColumnContentType.CheckBox;
            CLayerColumn.ContentControlVisibility = ContentControlVisibility.Always;
            CLayerColumn.HeaderText = "C";
            CLayerColumn.Width = 40;
            CLayerColumn.FixedWidth = true;

            InitColors();

            // Setup the global ListItemColorStyle
            {
                // Sets the list-wide item colour to a solid BackGroundColor fill; rows loaded
                // through SetLayerSelection replace it with their own styles.
                ListItemColorStyle itemStyle = new ListItemColorStyle();
                itemStyle.BackColor = BackGroundColor;
                itemStyle.FillStyle = FillStyle.Solid;
                treeListView1.ColorStyle = itemStyle;
            }

            UpdateColumnWidth();

            // default to no controls being disable
            EnableControls = null;
        }

        /// <summary>
        /// Walks the rows in display order and returns a copy of each row's values. The cast
        /// expects every node to be a TciLayerSelNode, which is what AddLayerSel creates.
        /// </summary>
        public List<LayerSelInfo> GetLayerSelection()
        {
            List<LayerSelInfo> selInfo = new List<LayerSelInfo>(treeListView1.Nodes.Count);
            for (int i = 0; i < treeListView1.Nodes.Count; i++)
            {
                TciLayerSelNode aNode = (TciLayerSelNode)treeListView1.Nodes[i];
                selInfo.Add(aNode.GetLayerSelection());
            }
            return selInfo;
        }

        public void SetLayerSelection(List<LayerSelInfo> selInfo)
        {
            //Colors for found items 
            ListItemColorStyle FoundBackColor = new ListItemColorStyle();
            // Rows flagged IsSvcComp get this solid light green. A single style object is shared
            // by all such rows and all four of their states.
            FoundBackColor.BackColor = Color.FromArgb(152, 204, 152);
            FoundBackColor.FillStyle = FillStyle.Solid;

            // Configure nodes
            treeListView1.SuspendUpdate();

            // Surplus rows are removed from the front. For example, with five rows and three
            // entries, the first two nodes are disposed and the last three are reused for entries
            // 0 to 2.
            if (treeListView1.Nodes.Count > selInfo.Count)
            {
                do
                {
                    TreeListViewNode DisposableItem = treeListView1.Nodes[0];
                    treeListView1.Nodes.RemoveAt(0);

                    if (DisposableItem != null)
                    {
                        DisposableItem.Dispose();
                    }
                }
                while (treeListView1.Nodes.Count > selInfo.Count);
            }

            // Missing rows are appended with suspend false, because updates are already suspended
            // here. For example, one row and three entries adds two blank rows.
            if (treeListView1.Nodes.Count < selInfo.Count)
            {
                do
                {
                    AddLayerSel(-1, false);
                }
                while (treeListView1.Nodes.Count < selInfo.Count);
            }
            for (int i = 0; i < selInfo.Count; i++)
            {
                TciLayerSelNode aNode = (TciLayerSelNode)treeListView1.Nodes[i];
                // Reused rows keep their existing LayerSelNodeChanged subscription; only rows
                // newly created by AddLayerSel get a handler attached.
                aNode.SetLayerSelection(selInfo[i]);

                // IsSvc is tested first, so an entry with both IsSvc and IsSvcComp set gets the
                // odd styles, not the green fill.
                if (selInfo[i].IsSvc)
                {
                    aNode.SetColorStyles(OddNormalStyle, OddHoverStyle,
                                        OddSelectedStyle, OddFocusedStyle);
                }
                else if (selInfo[i].IsSvcComp)
                {
                    aNode.SetColorStyles(FoundBackColor, FoundBackColor,
                                        FoundBackColor, FoundBackColor);
                }
                else
                {
                    aNode.SetColorStyles(EvenNormalStyle, EvenHoverStyle,
                                        EvenSelectedStyle, EvenFocusedStyle);
                }
            }
            // Raised once for the whole load, before the list resumes drawing.
            OnLayerSelectionChanged(System.EventArgs.Empty);
            UpdateColors(-1);
            treeListView1.ResumeUpdate();

        }

        public void UpdateColors(int idx)
        {
        }

        /// <summary>
        /// Appends when idx is negative and otherwise inserts at idx. With suspend true, the change
        /// is wrapped in SuspendUpdate/ResumeUpdate for callers that have not already suspended
        /// drawing.
        /// </summary>
        public TciLayerSelNode AddLayerSel(int idx, bool suspend)
        {
            if (suspend)
            {
                treeListView1.SuspendUpdate();
            }
            TciLayerSelNode node = new TciLayerSelNode();
            if (idx < 0)
            {
                treeListView1.Nodes.Add(node);
            }
            else
            {
                treeListView1.Nodes.Insert(idx, node);
            }
            UpdateColors(idx);

            // Add event handler.
            node.LayerSelNodeChanged += new EventHandler(OnLayerSelNodeChanged);

            if (suspend)
            {
                treeListView1.ResumeUpdate();
            }

            return node;
        }

        /// <summary>
        /// Single-row overload that suspends and resumes drawing itself.
        /// </summary>
        public TciLayerSelNode AddLayerSel(int idx)
        {
            return AddLayerSel(idx, true);
        }

        protected override void CreateContextMenu(ContextMenuStrip contextMenuStrip, 
                                                  TciConfigNode node)
        {   
            // no context menu at this level
        }

        /// <summary>
        /// Reports no key as handled at this level.
        /// </summary>
        protected override bool HandleKeyDown(TciConfigNode node, Keys key)
        {
            return false;
        }

        /// <summary>
        /// Forwards a row's checkbox change as the control-level LayerSelectionChanged, passing the
        /// same event args on.
        /// </summary>
        private void OnLayerSelNodeChanged(object sender, EventArgs e)
        {
            OnLayerSelectionChanged(e);
        }

        private void OnClearPathsClick(object sender, EventArgs e)
        {
            // Button2 makes No the default button, so pressing Enter keeps the list.
            DialogResult Result = MessageBox.Show("Are you sure you want to remove all items?", "Confirm Remove",
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2);
            if (Result == DialogResult.Yes)
            {
                treeListView1.SuspendUpdate();
                // Removes and disposes every row from the front, then raises a single change
                // event.
                if (treeListView1.Nodes.Count > 0)
                {
                    do
                    {
                        TreeListViewNode DisposableItem = treeListView1.Nodes[0];
                        treeListView1.Nodes.RemoveAt(0);

                        if (DisposableItem != null)
                        {
                            DisposableItem.Dispose();
                        }
                    }
                    while (treeListView1.Nodes.Count > 0);
                }
                OnLayerSelectionChanged(System.EventArgs.Empty);
                treeListView1.ResumeUpdate();
            }
        }

        public void AddItem()
        {
            // The selected node is passed on, but InsertItem appends the new row at the end
            // whatever is selected.
            InsertItem(treeListView1.SelectedNode as TciConfigNode);
        }

        /// <summary>
        /// Swaps the node with the one above it. A node not in the list (-1) or the top row (0)
        /// fails the check below and nothing happens.
        /// </summary>
        private void MoveUpItem(TciConfigNode node)
        {
            int curIndex = treeListView1.Nodes.IndexOf(node);

            if (curIndex >= 1)
            {
                treeListView1.SuspendUpdate();
                {
                    TciConfigNode tempNode1 = (TciConfigNode)treeListView1.Nodes[curIndex];
                    TciConfigNode tempNode2 = (TciConfigNode)treeListView1.Nodes[curIndex - 1];
                    bool bTempNode1State = tempNode1.Checked;
                    bool bTempNode2State = tempNode2.Checked;

                    // Colours are assigned by the index each node lands on. For example, with
                    // curIndex 2 the moving node lands on index 1 and gets the odd styles, while
                    // the node above drops to index 2 and gets the even styles.
                    if ((curIndex % 2) == 0)
                    {
                        tempNode2.SetColorStyles(EvenNormalStyle, EvenHoverStyle,
                                             EvenSelectedStyle, EvenFocusedStyle);
                        tempNode1.SetColorStyles(OddNormalStyle, OddHoverStyle,
                                             OddSelectedStyle, OddFocusedStyle);
                    }
                    else
                    {
                        tempNode1.SetColorStyles(EvenNormalStyle, EvenHoverStyle,
                                             EvenSelectedStyle, EvenFocusedStyle);
                        tempNode2.SetColorStyles(OddNormalStyle, OddHoverStyle,
                                             OddSelectedStyle, OddFocusedStyle);
                    }

                    // The higher index is removed first so that curIndex - 1 still points at the
                    // upper node; reinserting in ascending order puts the pair back in reversed
                    // order.
                    treeListView1.Nodes.RemoveAt(curIndex);
                    treeListView1.Nodes.RemoveAt(curIndex - 1);

                    treeListView1.Nodes.Insert(curIndex - 1, tempNode1);
                    treeListView1.Nodes.Insert(curIndex, tempNode2);

                    tempNode1.Checked = bTempNode1State;
                    tempNode2.Checked = bTempNode2State;

                    treeListView1.Focus();
                    treeListView1.ResumeUpdate();

                    // The selection is set after ResumeUpdate, so the moved node stays selected at
                    // its new index and is scrolled into view.
                    treeListView1.SelectedNode = node;

                    if (treeListView1.SelectedNode != null)
                        treeListView1.SelectedNode.EnsureVisible();
                }
            }
        }

        public void MoveUpItem()
        {
            MoveUpItem(treeListView1.SelectedNode as TciConfigNode);
        }

        private void MoveDownItem(TciConfigNode node)
        {
            int curIndex = treeListView1.Nodes.IndexOf(node);

            // A node not in the list (-1) and the last node do nothing.
            if (curIndex >= 0 && curIndex < treeListView1.Nodes.Count - 1)
            {
                treeListView1.SuspendUpdate();
                {
                    TciConfigNode tempNode1 = (TciConfigNode)treeListView1.Nodes[curIndex + 1];
                    TciConfigNode tempNode2 = (TciConfigNode)treeListView1.Nodes[curIndex];
                    bool bTempNode1State = tempNode1.Checked;
                    bool bTempNode2State = tempNode2.Checked;

                    // For example, with curIndex 0 the lower node moves up to index 0 and takes
                    // the even styles, and the selected node moves to index 1 and takes the odd
                    // styles.
                    if ((curIndex % 2) == 0)
                    {
                        tempNode1.SetColorStyles(EvenNormalStyle, EvenHoverStyle,
                                             EvenSelectedStyle, EvenFocusedStyle);
                        tempNode2.SetColorStyles(OddNormalStyle, OddHoverStyle,
                                             OddSelectedStyle, OddFocusedStyle);
                    }
                    else
                    {
                        tempNode2.SetColorStyles(EvenNormalStyle, EvenHoverStyle,
                                             EvenSelectedStyle, EvenFocusedStyle);
                        tempNode1.SetColorStyles(OddNormalStyle, OddHoverStyle,
                                             OddSelectedStyle, OddFocusedStyle);
                    }

                    // Index curIndex + 1 is removed first so that curIndex still addresses the
                    // selected node.
                    treeListView1.Nodes.RemoveAt(curIndex + 1);
                    treeListView1.Nodes.RemoveAt(curIndex);

                    treeListView1.Nodes.Insert(curIndex, tempNode1);
                    treeListView1.Nodes.Insert(curIndex + 1, tempNode2);

                    tempNode1.Checked = bTempNode1State;
                    tempNode2.Checked = bTempNode2State;

                    treeListView1.Focus();
                    treeListView1.ResumeUpdate();

                    treeListView1.SelectedNode = node;

                    if (treeListView1.SelectedNode != null)
                        treeListView1.SelectedNode.EnsureVisible();
                }
            }
        }

        public void MoveDownItem()
        {
            MoveDownItem(treeListView1.SelectedNode as TciConfigNode);
        }

        /// <summary>
        /// Sorts the whole list, not just the rows around the selection; the selected node is
        /// passed only so it can be reselected afterwards.
        /// </summary>
        public void SortItems()
        {
            SortPaths(treeListView1.SelectedNode as TciConfigNode);
        }

        protected override void DetermineControlsToEnable()
        {
            // Remove needs a selected layer row, and move up or move down also needs a neighbour
            // in that direction.
            TciConfigNode p = treeListView1.SelectedNode as TciConfigNode;
            bool bMoveUp = false;
            bool bMoveDown = false;
            bool bRemove = false;

            // The exact type is tested, so a subclass of TciLayerSelNode would disable remove and
            // move.
            if ((p != null) && (p.GetType() == typeof(TciLayerSelNode)))
            {
                bRemove = true;
                bMoveDown = (p.NextNode != null);
                bMoveUp = p.PrevNode != null;
            }
            else
            {
                bMoveDown = false;
                bMoveUp = false;
                bRemove = false;
            }

            if (EnableControls != null)
            {
                // The first and last flags are passed as true whatever is selected. The handler is
                // optional, so nothing happens when none is set.
                EnableControls(true, bRemove, bMoveUp, bMoveDown, true);
            }
        }

        /// <summary>
        /// Both branches append the new row at the end and open its PID cell (sub-item 0) for
        /// editing. They differ only in whether LayerSelectionChanged fires before or after the
        /// editor opens.
        /// </summary>
        private void InsertItem(TciConfigNode node)
        {
            if ((node != null) && (node.GetType() == typeof(TciLayerSelNode)))
            {
                TciConfigNode newNode = AddLayerSel(-1);
                treeListView1.OpenSubItem(newNode.SubItems[0], false);
                OnLayerSelectionChanged(System.EventArgs.Empty);
            }
            else
            {
                TciConfigNode newNode = AddLayerSel(-1);
                OnLayerSelectionChanged(System.EventArgs.Empty);
                treeListView1.OpenSubItem(newNode.SubItems[0], false);
            }

            // Recomputes which buttons apply now that the list has one more row.
            DetermineControlsToEnable();
        }

        /// <summary>
        /// A bubble sort over the top-level rows. Each pass i compares neighbours j - 1 and j for j
        /// up to i, and swaps them when the earlier node's CompareTo against the later one is
        /// positive. After the pass, the largest remaining node sits at index i.
        /// </summary>
        private void SortPaths(TciConfigNode node)
        {
            treeListView1.SuspendUpdate();
            int result;
            for (int i = treeListView1.Nodes.Count - 1; i >= 0; --i)
            {
                for (int j = 1; j <= i; ++j)
                {
                    TciConfigNode tempNode1 = (TciConfigNode)treeListView1.Nodes[j];
                    TciConfigNode tempNode2 = (TciConfigNode)treeListView1.Nodes[j - 1];
                    bool bTempNode1State = tempNode1.Checked;
                    bool bTempNode2State = tempNode2.Checked;
                    result = tempNode2.CompareTo(tempNode1);
                    if (result > 0)//sort the two nodes.
                    {
                        // The pair is swapped by removing the later index first and reinserting in
                        // order; each node's Checked value captured before the swap is written
                        // back afterwards.
                        treeListView1.Nodes.RemoveAt(j);
                        treeListView1.Nodes.RemoveAt(j - 1);

                        treeListView1.Nodes.Insert(j - 1, tempNode1);
                        treeListView1.Nodes.Insert(j, tempNode2);

                        tempNode1.Checked = bTempNode1State;
                        tempNode2.Checked = bTempNode2State;
                    }
                }
            }

            treeListView1.Focus();
            treeListView1.ResumeUpdate();

            // The node passed in is reselected after drawing resumes and scrolled into view; when
            // it is null, EnsureVisible is skipped.
            treeListView1.SelectedNode = node;

            if (treeListView1.SelectedNode != null)
                treeListView1.SelectedNode.EnsureVisible();

        }
    }
}
