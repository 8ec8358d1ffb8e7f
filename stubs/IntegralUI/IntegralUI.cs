// Stand-in for LidorSystems.IntegralUI, a commercial WinForms tree-list library that can't be had
// here. It is a small but real tree-list view with only the members that TmmControls calls: it
// draws a header and the rows with their cells, indents child rows under a mark that expands and
// collapses them, selects and colours rows, opens a cell's editor in its row, and tells its host
// which row and column a click hit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Collections;
using LidorSystems.IntegralUI.Lists.Style;

namespace LidorSystems.IntegralUI
{
    /// <summary>
    /// A scrollable control whose painting can be held back while it is changed.
    /// </summary>
    public class ControlBase : ScrollableControl
    {
        private int m_UpdateCount;

        protected bool UpdateSuspended
        {
            get { return m_UpdateCount > 0; }
        }

        public void SuspendUpdate()
        {
            m_UpdateCount++;
        }

        public void ResumeUpdate()
        {
            if (m_UpdateCount > 0 && --m_UpdateCount == 0)
                OnUpdateResumed();
        }

        protected virtual void OnUpdateResumed()
        {
            Invalidate();
        }
    }
}

namespace LidorSystems.IntegralUI.Style
{
    public enum FillStyle { Solid, All }
}

namespace LidorSystems.IntegralUI.Collections
{
    /// <summary>
    /// A list of objects that tells its derived class what it takes in and gives up.
    /// </summary>
    public class ObjectCollection : IEnumerable
    {
        private readonly List<object> m_Items = new List<object>();

        public int Count
        {
            get { return m_Items.Count; }
        }

        public object this[int index]
        {
            get { return m_Items[index]; }
            set
            {
                OnRemoved(m_Items[index]);
                OnAdding(value);
                m_Items[index] = value;
                OnChanged();
            }
        }

        public int IndexOf(object item)
        {
            return m_Items.IndexOf(item);
        }

        public void RemoveAt(int index)
        {
            object item = m_Items[index];
            m_Items.RemoveAt(index);
            OnRemoved(item);
            OnChanged();
        }

        protected void InsertObject(int index, object item)
        {
            OnAdding(item);
            m_Items.Insert(index, item);
            OnChanged();
        }

        protected virtual void OnAdding(object item) { }

        protected virtual void OnRemoved(object item) { }

        protected virtual void OnChanged() { }

        public IEnumerator GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }
    }
}

namespace LidorSystems.IntegralUI.Lists.Style
{
    public class ListItemColorStyle
    {
        public Color BackColor { get; set; } = SystemColors.Window;
        public LidorSystems.IntegralUI.Style.FillStyle FillStyle { get; set; }
    }

    public class ListColumnColorStyle
    {
        public Color BackColor { get; set; } = SystemColors.Window;
    }

    public class ListColumnFormatStyle
    {
        public ContentAlignment HeaderTextAlign { get; set; } = ContentAlignment.MiddleCenter;
        public HorizontalAlignment ContentAlign { get; set; } = HorizontalAlignment.Left;
    }
}

namespace LidorSystems.IntegralUI.Lists
{
    public enum ColumnContentType { TextBox, TextBoxNumeric, Combo, Check, CheckBox }

    public enum ContentControlVisibility { Always, HoverOrFocus, Never }

    public class TreeListViewColumn
    {
        public ColumnContentType ContentType { get; set; }
        public ContentControlVisibility ContentControlVisibility { get; set; }
        public ListColumnFormatStyle FormatStyle { get; set; } = new ListColumnFormatStyle();
        public ListColumnColorStyle NormalStyle { get; set; }
        public ListColumnColorStyle SelectedStyle { get; set; }
        public ListColumnColorStyle HoverStyle { get; set; }
        public string HeaderText { get; set; } = "";
        public int Width { get; set; } = 100;
        public bool FixedWidth { get; set; }
        public string FooterText { get; set; } = "";
        public bool StyleFromParent { get; set; } = true;
    }

    /// <summary>
    /// One cell of a row: its text or a check box, and the control that edits it, if any.
    /// </summary>
    public class TreeListViewSubItem : IDisposable
    {
        private string m_Text = "";
        private bool m_CheckBoxVisible;
        private bool m_Checked;
        internal TreeListViewNode m_Node;

        public TreeListViewNode Node
        {
            get { return m_Node; }
        }

        public string Text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; Changed(); }
        }

        public bool CheckBoxVisible
        {
            get { return m_CheckBoxVisible; }
            set { m_CheckBoxVisible = value; Changed(); }
        }

        public bool Checked
        {
            get { return m_Checked; }
            set { m_Checked = value; Changed(); }
        }

        /// <summary>
        /// The editor that the list shows over the cell when the cell is opened.
        /// </summary>
        public Control Control { get; set; }

        private void Changed()
        {
            if (m_Node != null)
                m_Node.Changed();
        }

        public virtual void Dispose()
        {
            if (Control != null)
                Control.Dispose();
        }
    }

    public class TreeListViewSubItemCollection : ObjectCollection
    {
        private readonly TreeListViewNode m_Owner;

        internal TreeListViewSubItemCollection(TreeListViewNode owner)
        {
            m_Owner = owner;
        }

        public new TreeListViewSubItem this[int index]
        {
            get { return (TreeListViewSubItem)base[index]; }
            set { base[index] = value; }
        }

        public void Add(TreeListViewSubItem subItem)
        {
            InsertObject(Count, subItem);
        }

        public void AddRange(TreeListViewSubItem[] subItems)
        {
            foreach (TreeListViewSubItem subItem in subItems)
                Add(subItem);
        }

        protected override void OnAdding(object item)
        {
            if (item != null)
                ((TreeListViewSubItem)item).m_Node = m_Owner;
        }

        protected override void OnChanged()
        {
            m_Owner.Changed();
        }
    }

    public class TreeListViewNodeCollection : ObjectCollection
    {
        internal readonly TreeListViewNode OwnerNode;
        internal readonly TreeListView.TreeListViewControl OwnerList;

        internal TreeListViewNodeCollection(TreeListViewNode ownerNode, TreeListView.TreeListViewControl ownerList)
        {
            OwnerNode = ownerNode;
            OwnerList = ownerList;
        }

        public new TreeListViewNode this[int index]
        {
            get { return (TreeListViewNode)base[index]; }
        }

        public void Add(TreeListViewNode node)
        {
            InsertObject(Count, node);
        }

        public void AddRange(TreeListViewNode[] nodes)
        {
            foreach (TreeListViewNode node in nodes)
                Add(node);
        }

        public void Insert(int index, TreeListViewNode node)
        {
            InsertObject(index, node);
        }

        public void Remove(TreeListViewNode node)
        {
            int index = IndexOf(node);
            if (index >= 0)
                RemoveAt(index);
        }

        protected override void OnAdding(object item)
        {
            ((TreeListViewNode)item).m_Collection = this;
        }

        protected override void OnRemoved(object item)
        {
            TreeListViewNode node = (TreeListViewNode)item;
            TreeListView.TreeListViewControl list = List;
            if (node.m_Collection == this)
                node.m_Collection = null;
            if (list != null)
                list.Removed();
        }

        protected override void OnChanged()
        {
            if (List != null)
                List.Changed();
        }

        private TreeListView.TreeListViewControl List
        {
            get { return OwnerList ?? (OwnerNode != null ? OwnerNode.TreeListView : null); }
        }
    }

    /// <summary>
    /// One row: its cells (sub-item i under column i), its child rows and its colours.
    /// </summary>
    public class TreeListViewNode : IDisposable
    {
        private readonly TreeListViewSubItemCollection m_SubItems;
        private readonly TreeListViewNodeCollection m_Nodes;
        internal TreeListViewNodeCollection m_Collection;
        private bool m_Expanded;

        public TreeListViewNode()
        {
            m_SubItems = new TreeListViewSubItemCollection(this);
            m_Nodes = new TreeListViewNodeCollection(this, null);
        }

        public TreeListViewSubItemCollection SubItems
        {
            get { return m_SubItems; }
        }

        public TreeListViewNodeCollection Nodes
        {
            get { return m_Nodes; }
        }

        public TreeListViewNode Parent
        {
            get { return m_Collection != null ? m_Collection.OwnerNode : null; }
        }

        public TreeListView.TreeListViewControl TreeListView
        {
            get
            {
                if (m_Collection == null)
                    return null;
                return m_Collection.OwnerNode != null ? m_Collection.OwnerNode.TreeListView : m_Collection.OwnerList;
            }
        }

        public TreeListViewNode NextNode
        {
            get { return Sibling(1); }
        }

        public TreeListViewNode PrevNode
        {
            get { return Sibling(-1); }
        }

        public bool IsExpanded
        {
            get { return m_Expanded; }
        }

        public bool Checked { get; set; }
        public bool CheckBoxVisible { get; set; } = true;
        public bool StyleFromParent { get; set; } = true;
        public ListItemColorStyle NormalStyle { get; set; }
        public ListItemColorStyle HoverStyle { get; set; }
        public ListItemColorStyle SelectedStyle { get; set; }
        public ListItemColorStyle FocusedStyle { get; set; }

        private TreeListViewNode Sibling(int offset)
        {
            if (m_Collection == null)
                return null;
            int index = m_Collection.IndexOf(this) + offset;
            return (index >= 0 && index < m_Collection.Count) ? m_Collection[index] : null;
        }

        public void Expand()
        {
            m_Expanded = true;
            Changed();
        }

        public void Collapse()
        {
            m_Expanded = false;
            Changed();
        }

        public void ExpandAll()
        {
            m_Expanded = true;
            for (int i = 0; i < m_Nodes.Count; i++)
                m_Nodes[i].ExpandAll();
            Changed();
        }

        /// <summary>
        /// Expands the rows above this one and scrolls it into view.
        /// </summary>
        public void EnsureVisible()
        {
            for (TreeListViewNode parent = Parent; parent != null; parent = parent.Parent)
                parent.m_Expanded = true;
            if (TreeListView != null)
                TreeListView.ScrollIntoView(this);
        }

        internal void Changed()
        {
            if (TreeListView != null)
                TreeListView.Changed();
        }

        public virtual void Dispose() { }
    }

    public class TreeListViewNodeEventArgs : EventArgs
    {
        public TreeListViewNodeEventArgs(TreeListViewNode node, int column, MouseEventArgs mouse)
        {
            Node = node;
            Column = column;
            Mouse = mouse;
        }

        /// <summary>
        /// The row hit, or null below the last row.
        /// </summary>
        public TreeListViewNode Node { get; }
        /// <summary>
        /// The column hit, or -1 right of the last column.
        /// </summary>
        public int Column { get; }
        public MouseEventArgs Mouse { get; }
    }
}

namespace LidorSystems.IntegralUI.Lists.TreeListView
{
    /// <summary>
    /// The tree-list view: a header of columns and the rows below it.
    /// </summary>
    public class TreeListViewControl : ControlBase
    {
        private const int Indent = 16;
        private readonly List<TreeListViewColumn> m_Columns = new List<TreeListViewColumn>();
        private readonly TreeListViewNodeCollection m_Nodes;
        private TreeListViewNode m_SelectedNode;
        private TreeListViewNode m_HoverNode;
        private Control m_Editor;

        public event EventHandler SelectedNodeChanged;
        public event EventHandler<TreeListViewNodeEventArgs> NodeMouseClick;
        public event EventHandler<TreeListViewNodeEventArgs> NodeMouseDoubleClick;

        public TreeListViewControl()
        {
            m_Nodes = new TreeListViewNodeCollection(null, this);
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.Selectable, true);
            TabStop = true;
            AutoScroll = true;
            BackColor = SystemColors.Window;
        }

        public List<TreeListViewColumn> Columns
        {
            get { return m_Columns; }
        }

        public TreeListViewNodeCollection Nodes
        {
            get { return m_Nodes; }
        }

        public ListItemColorStyle ColorStyle { get; set; }

        public TreeListViewNode SelectedNode
        {
            get { return (m_SelectedNode != null && m_SelectedNode.TreeListView == this) ? m_SelectedNode : null; }
            set
            {
                if (value == m_SelectedNode)
                    return;
                m_SelectedNode = value;
                Invalidate();
                if (SelectedNodeChanged != null)
                    SelectedNodeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selects the sub-item's row and shows its editor, if it has one, over the cell.
        /// </summary>
        public void OpenSubItem(TreeListViewSubItem subItem, bool selectAll)
        {
            TreeListViewNode node = subItem.Node;
            if (node == null || node.TreeListView != this)
                return;
            node.EnsureVisible();
            SelectedNode = node;
            CloseEditor();
            if (subItem.Control == null)
                return;

            Rectangle bounds = CellBounds(node, node.SubItems.IndexOf(subItem));
            if (bounds.IsEmpty)
                return;
            m_Editor = subItem.Control;
            if (m_Editor.Parent != this)
            {
                Controls.Add(m_Editor);
                m_Editor.Leave += OnEditorLeave;
            }
            bounds.Offset(AutoScrollPosition);
            m_Editor.Bounds = bounds;
            m_Editor.Visible = true;
            m_Editor.Focus();
            UpDownBase upDown = m_Editor as UpDownBase;
            if (selectAll && upDown != null)
                upDown.Select(0, upDown.Text.Length);
        }

        internal void Changed()
        {
            if (!UpdateSuspended)
                UpdateLayout();
        }

        /// <summary>
        /// A selected row that has left the list is no longer selected.
        /// </summary>
        internal void Removed()
        {
            if (m_SelectedNode != null && m_SelectedNode.TreeListView != this)
                SelectedNode = null;
        }

        internal void ScrollIntoView(TreeListViewNode node)
        {
            UpdateLayout();
            foreach (Row row in Rows())
            {
                if (row.Node == node)
                {
                    int top = -AutoScrollPosition.Y;
                    int view = ClientSize.Height - HeaderHeight;
                    if (row.Top < top + HeaderHeight || row.Top + row.Height > top + HeaderHeight + view)
                        AutoScrollPosition = new Point(-AutoScrollPosition.X, Math.Max(0, row.Top - HeaderHeight));
                    return;
                }
            }
        }

        protected override void OnUpdateResumed()
        {
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            int width = 0;
            foreach (TreeListViewColumn column in m_Columns)
                width += column.Width;
            int height = HeaderHeight;
            foreach (Row row in Rows())
                height += row.Height;
            AutoScrollMinSize = new Size(width, height);
            if (m_Editor != null && (m_Editor.IsDisposed || !IsShown(m_Editor)))
                CloseEditor();
            Invalidate();
        }

        private bool IsShown(Control editor)
        {
            foreach (Row row in Rows())
                for (int i = 0; i < row.Node.SubItems.Count; i++)
                    if (row.Node.SubItems[i] != null && row.Node.SubItems[i].Control == editor)
                        return true;
            return false;
        }

        private void CloseEditor()
        {
            if (m_Editor != null && !m_Editor.IsDisposed)
                m_Editor.Visible = false;
            m_Editor = null;
        }

        private void OnEditorLeave(object sender, EventArgs e)
        {
            if (sender == m_Editor)
                CloseEditor();
        }

        private int HeaderHeight
        {
            get { return 2 * Font.Height + 6; }
        }

        private struct Row
        {
            public TreeListViewNode Node;
            public int Level;
            public int Top;
            public int Height;
        }

        /// <summary>
        /// The rows shown, top to bottom, in the list's coordinates (the header starts at 0).
        /// </summary>
        private List<Row> Rows()
        {
            List<Row> rows = new List<Row>();
            AddRows(rows, m_Nodes, 0, HeaderHeight);
            return rows;
        }

        private int AddRows(List<Row> rows, TreeListViewNodeCollection nodes, int level, int top)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                TreeListViewNode node = nodes[i];
                int lines = 1;
                for (int j = 0; j < node.SubItems.Count; j++)
                    if (node.SubItems[j] != null)
                        lines = Math.Max(lines, node.SubItems[j].Text.Split('\n').Length);
                Row row = new Row { Node = node, Level = level, Top = top, Height = Math.Max(22, lines * Font.Height + 6) };
                rows.Add(row);
                top += row.Height;
                if (node.IsExpanded)
                    top = AddRows(rows, node.Nodes, level + 1, top);
            }
            return top;
        }

        private Rectangle CellBounds(TreeListViewNode node, int column)
        {
            if (column < 0 || column >= m_Columns.Count)
                return Rectangle.Empty;
            foreach (Row row in Rows())
            {
                if (row.Node != node)
                    continue;
                int left = 0;
                for (int i = 0; i < column; i++)
                    left += m_Columns[i].Width;
                return new Rectangle(left, row.Top, m_Columns[column].Width, row.Height);
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// The row and column under a point of the client area; glyph is true on the expand mark.
        /// </summary>
        private TreeListViewNode HitTest(Point point, out int column, out bool glyph)
        {
            Point p = new Point(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
            column = -1;
            glyph = false;
            int left = 0;
            for (int i = 0; i < m_Columns.Count; i++)
            {
                if (p.X >= left && p.X < left + m_Columns[i].Width)
                    column = i;
                left += m_Columns[i].Width;
            }
            if (point.Y < HeaderHeight)
                return null;
            foreach (Row row in Rows())
            {
                if (p.Y >= row.Top && p.Y < row.Top + row.Height)
                {
                    int mark = row.Level * Indent;
                    glyph = row.Node.Nodes.Count > 0 && p.X >= mark && p.X < mark + Indent;
                    return row.Node;
                }
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            int column;
            bool glyph;
            TreeListViewNode node = HitTest(e.Location, out column, out glyph);
            if (node == null)
                return;
            if (glyph && e.Button == MouseButtons.Left)
            {
                if (node.IsExpanded)
                    node.Collapse();
                else
                    node.Expand();
                return;
            }
            SelectedNode = node;
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int column;
            bool glyph;
            TreeListViewNode node = HitTest(e.Location, out column, out glyph);
            if (glyph)
                return;
            if (NodeMouseClick != null)
                NodeMouseClick(this, new TreeListViewNodeEventArgs(node, column, e));
            if (node != null && e.Button == MouseButtons.Left && column >= 0 && column < node.SubItems.Count &&
                node.SubItems[column] != null && node.SubItems[column].Control != null && node.TreeListView == this)
                OpenSubItem(node.SubItems[column], false);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int column;
            bool glyph;
            TreeListViewNode node = HitTest(e.Location, out column, out glyph);
            if (!glyph && NodeMouseDoubleClick != null)
                NodeMouseDoubleClick(this, new TreeListViewNodeEventArgs(node, column, e));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int column;
            bool glyph;
            TreeListViewNode node = HitTest(e.Location, out column, out glyph);
            if (node != m_HoverNode)
            {
                m_HoverNode = node;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            m_HoverNode = null;
            Invalidate();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            CloseEditor();
            base.OnScroll(se);
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        private ListItemColorStyle RowStyle(TreeListViewNode node)
        {
            ListItemColorStyle style = node.NormalStyle;
            if (node == SelectedNode)
                style = (Focused && node.FocusedStyle != null) ? node.FocusedStyle : node.SelectedStyle;
            else if (node == m_HoverNode && node.HoverStyle != null)
                style = node.HoverStyle;
            return style ?? node.NormalStyle ?? ColorStyle;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            int width = 0;
            foreach (TreeListViewColumn column in m_Columns)
                width += column.Width;

            foreach (Row row in Rows())
            {
                ListItemColorStyle style = RowStyle(row.Node);
                Rectangle rowBounds = new Rectangle(0, row.Top, width, row.Height);
                using (Brush back = new SolidBrush(style != null ? style.BackColor : BackColor))
                    g.FillRectangle(back, rowBounds);

                int left = 0;
                for (int i = 0; i < m_Columns.Count; i++)
                {
                    Rectangle cell = new Rectangle(left, row.Top, m_Columns[i].Width, row.Height);
                    left += m_Columns[i].Width;
                    if (i == 0)
                    {
                        int mark = row.Level * Indent;
                        if (row.Node.Nodes.Count > 0)
                            DrawExpandMark(g, new Rectangle(mark + 3, cell.Top + (cell.Height - 9) / 2, 9, 9), row.Node.IsExpanded);
                        cell = new Rectangle(cell.Left + mark + Indent, cell.Top, Math.Max(0, cell.Width - mark - Indent), cell.Height);
                    }
                    g.DrawLine(SystemPens.ControlLight, left - 1, row.Top, left - 1, row.Top + row.Height - 1);
                    if (i < row.Node.SubItems.Count && row.Node.SubItems[i] != null)
                        DrawCell(g, row.Node.SubItems[i], m_Columns[i], cell);
                }
                g.DrawLine(SystemPens.ControlLight, 0, row.Top + row.Height - 1, width, row.Top + row.Height - 1);
                if (row.Node == SelectedNode)
                    ControlPaint.DrawFocusRectangle(g, new Rectangle(0, row.Top, width, row.Height - 1));
            }

            // The header stays at the top while the rows scroll.
            g.TranslateTransform(0, -AutoScrollPosition.Y);
            int x = 0;
            foreach (TreeListViewColumn column in m_Columns)
            {
                Rectangle header = new Rectangle(x, 0, column.Width, HeaderHeight);
                x += column.Width;
                g.FillRectangle(SystemBrushes.Control, header);
                ControlPaint.DrawBorder3D(g, header, Border3DStyle.Etched);
                using (StringFormat format = Format(column.FormatStyle.HeaderTextAlign))
                    g.DrawString(column.HeaderText, Font, SystemBrushes.ControlText, header, format);
            }
        }

        private static void DrawExpandMark(Graphics g, Rectangle box, bool expanded)
        {
            g.FillRectangle(SystemBrushes.Window, box);
            g.DrawRectangle(SystemPens.ControlDark, box);
            int middle = box.Top + box.Height / 2;
            g.DrawLine(SystemPens.ControlText, box.Left + 2, middle, box.Right - 2, middle);
            if (!expanded)
                g.DrawLine(SystemPens.ControlText, box.Left + box.Width / 2, box.Top + 2, box.Left + box.Width / 2, box.Bottom - 2);
        }

        private void DrawCell(Graphics g, TreeListViewSubItem subItem, TreeListViewColumn column, Rectangle cell)
        {
            if (subItem.CheckBoxVisible)
            {
                ControlPaint.DrawCheckBox(g, cell.Left + (cell.Width - 13) / 2, cell.Top + (cell.Height - 13) / 2, 13, 13,
                                          subItem.Checked ? ButtonState.Checked : ButtonState.Normal);
                return;
            }
            ContentAlignment align = column.FormatStyle.ContentAlign == HorizontalAlignment.Center ? ContentAlignment.MiddleCenter :
                                     column.FormatStyle.ContentAlign == HorizontalAlignment.Right ? ContentAlignment.MiddleRight :
                                     ContentAlignment.MiddleLeft;
            cell.Inflate(-3, 0);
            using (StringFormat format = Format(align))
                g.DrawString(subItem.Text, Font, SystemBrushes.ControlText, cell, format);
        }

        private static StringFormat Format(ContentAlignment align)
        {
            StringFormat format = new StringFormat();
            int value = (int)align;
            // ContentAlignment: 1, 2, 4 top; 16, 32, 64 middle; 256, 512, 1024 bottom.
            int row = value >= 256 ? 2 : value >= 16 ? 1 : 0;
            int col = value / (row == 2 ? 256 : row == 1 ? 16 : 1);
            format.LineAlignment = (StringAlignment)row;
            format.Alignment = col == 1 ? StringAlignment.Near : col == 2 ? StringAlignment.Center : StringAlignment.Far;
            format.Trimming = StringTrimming.EllipsisCharacter;
            return format;
        }
    }
}
