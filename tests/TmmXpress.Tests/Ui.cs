/*
 * Drives a TreeListViewControl in tests by calling Control's protected mouse and key handlers
 * through reflection instead of sending real window input. Click and DoubleClick first turn a node
 * and column into a pixel point, by adding up column widths and walking the visible rows, and then
 * send their events at that point.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.TreeListView;
using Xunit;

// The tests create WinForms controls, which want one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TmmXpress.Tests
{
    /// <summary>
    /// Mouse and keys sent to a tree-list view as the user would send them.
    /// </summary>
    static class Ui
    {
        public static void InvariantCulture()
        {
            // Affects only the calling thread, so it must run on the thread that later formats or
            // parses values.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        }

        public static TreeListViewControl List(Control host)
        {
            host.Size = new Size(1200, 3000);
            // The list must be the host's first child control.
            return (TreeListViewControl)host.Controls[0];
        }

        public static void Click(TreeListViewControl list, TreeListViewNode node, int column, MouseButtons button = MouseButtons.Left)
        {
            Point p = CellPoint(list, node, column);
            MouseEventArgs e = new MouseEventArgs(button, 1, p.X, p.Y, 0);
            Send(list, "OnMouseDown", e);
            Send(list, "OnMouseClick", e);
            Send(list, "OnMouseUp", e);
        }

        public static void DoubleClick(TreeListViewControl list, TreeListViewNode node, int column)
        {
            Point p = CellPoint(list, node, column);
            Send(list, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Left, 2, p.X, p.Y, 0));
        }

        public static void Key(TreeListViewControl list, Keys key)
        {
            Send(list, "OnKeyDown", new KeyEventArgs(key));
        }

        private static void Send(Control control, string method, EventArgs e)
        {
            // The lookup is on Control, but Invoke still dispatches virtually to the list's
            // overrides; a misspelled name gives null, and the call then throws.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// The middle of a cell, laid out as the list lays out its rows.
        /// </summary>
        private static Point CellPoint(TreeListViewControl list, TreeListViewNode node, int column)
        {
            // Example: columns 100 and 80 wide, column 1, gives 40 + 100 = 140.
            int x = list.Columns[column].Width / 2;
            for (int i = 0; i < column; i++)
                x += list.Columns[i].Width;
            // Rows are taken to start below a header of two font lines plus 6, e.g. 32 at font
            // height 13.
            int y = 2 * list.Font.Height + 6;
            Assert.True(Find(list.Nodes, node, list.Font.Height, ref y), "row not shown");
            // AutoScrollPosition is negative once scrolled, so adding it moves the point up or
            // left.
            return new Point(x + list.AutoScrollPosition.X, y + list.AutoScrollPosition.Y);
        }

        private static bool Find(TreeListViewNodeCollection nodes, TreeListViewNode target, int fontHeight, ref int y)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                int lines = 1;
                for (int j = 0; j < nodes[i].SubItems.Count; j++)
                    if (nodes[i].SubItems[j] != null)
                        lines = Math.Max(lines, nodes[i].SubItems[j].Text.Split('\n').Length);
                // Example: 3 text lines at font height 13 gives max(22, 45) = 45.
                int height = Math.Max(22, lines * fontHeight + 6);
                if (nodes[i] == target)
                {
                    y += height / 2;
                    return true;
                }
                y += height;
                // Collapsed children take no rows and are skipped; the recursion keeps adding to
                // the same y.
                if (nodes[i].IsExpanded && Find(nodes[i].Nodes, target, fontHeight, ref y))
                    return true;
            }
            // When this returns false, CellPoint fails its assertion.
            return false;
        }
    }
}
