/*
 * Builds and manages the layer table node of the configuration tree: a header row with six column
 * titles whose children are TciLayerNode rows, one per layer. SetLayerConfigs throws away the
 * existing rows and builds new ones from an array of at most three layer parameter sets, and
 * GetLayerConfigs reads them back in the same row order. Each row is added through AddLayer, which
 * copies this node's enabled state onto it and subscribes to its change event, so an accepted edit
 * in any row is re-raised as this node's LayerParamsChanged with this node as sender. Color
 * styles, enabling, mode and bitrate info are pushed down to the rows by index.
 */
using System;

using XsIsdbTmm;
using TmmConfig;
using TsUtils;
using TmmControls.Utils;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.Style;
using System.Windows.Forms;

namespace TmmControls
{
    public class TciLayerCollectionNode : TciConfigNode, IDisposable
    {
        /// <summary>
        /// Raised once after SetLayerConfigs rebuilds the rows, and again whenever a row reports an
        /// accepted edit, always with this node as sender.
        /// </summary>
        public event EventHandler LayerParamsChanged;

        protected void RaiseLayerParamsChanged(object sender, EventArgs e)
        {
            // The delegate is read into a local once so the null check and the call see the same
            // handler list even if a subscriber is removed in between.
            EventHandler handler = LayerParamsChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        //----------------------------------------------------------

        // Force color scheme
        public override void SetColorStyles(
            ListItemColorStyle normalStyle,
            ListItemColorStyle hoverStyle,
            ListItemColorStyle selectedStyle,
            ListItemColorStyle focusedStyle)
        {
            // Styles go onto this node first because each child then copies them from this node,
            // not from the arguments; every child must be a TciLayerNode or the cast throws.
            base.SetColorStyles(normalStyle, hoverStyle, selectedStyle, focusedStyle);

            // And all childs
            for (int idx = 0; idx < Nodes.Count; idx++)
            {
                ((TciLayerNode)Nodes[idx]).CopyColorStyles(this);
            }
        }

        /// <summary>
        /// Same two steps as SetColorStyles, used when this node takes its colors from another
        /// node, so the change still reaches every layer row.
        /// </summary>
        public override void CopyColorStyles(TreeListViewNode node)
        {
            // Copy my style
            base.CopyColorStyles(node);

            // And all childs
            for (int idx = 0; idx < Nodes.Count; idx++)
            {
                ((TciLayerNode)Nodes[idx]).CopyColorStyles(this);
            }
        }

        //----------------------------------------------------------

        public TciLayerCollectionNode(TreeListViewNode parent)
        {
            // Normally all tables do NOT override the style of the upper node.
            // We need to override specific attributes like colors,...
            // Therefore we separated the styles to use StyleFromParent.
            StyleFromParent = false;
            // The six titles line up with subitem positions 0 to 5 of each TciLayerNode: id,
            // segments, modulation, code rate, time interleaving and rate.
            TciDummySubItem[] headerSubItems = new TciDummySubItem[6];
            headerSubItems[0] = new TciDummySubItem("Layer");
            headerSubItems[1] = new TciDummySubItem("#Segments");
            headerSubItems[2] = new TciDummySubItem("Modulation");
            headerSubItems[3] = new TciDummySubItem("Code rate");
            headerSubItems[4] = new TciDummySubItem("Time Intlv");
            headerSubItems[5] = new TciDummySubItem("Rate (bps)");
            
            SubItems.AddRange(headerSubItems);

            // this node does not have any checkbox
            CheckBoxVisible = false;   
        }

      

        //--------------------------------------------------------

        private void Clear() {
            // Free all columns before destroying the column collection
            if (SubItems.Count>0) {
                // Entries are always taken from index 0 and removed before being disposed, so the
                // collection never holds a disposed subitem; null entries are only removed.
                TreeListViewSubItem tmp;
                do {
                    tmp = SubItems[0];
                    SubItems.RemoveAt(0);
                    if (tmp!=null) {
                        tmp.Dispose();
                    }
                } while (SubItems.Count>0);
            }
            // Free all remaining nodes
            if (Nodes.Count>0) {
                TreeListViewNode tmp;
                do {
                    tmp = Nodes[0];
                    Nodes.RemoveAt(0);
                    if (tmp!=null) {
                        tmp.Dispose();
                    }
                } while (Nodes.Count>0);
            }
        }

        //--------------------------------------------------------

        public override bool NodeEnabled {
            set {
                // Only the setter is overridden; the value stored here is what AddLayer reads back
                // through NodeEnabled, so rows added later start in the same state.
                this.m_NodeEnabled = value;
                // Enable/disable all my childs
                for (int i = 0; i<Nodes.Count; i++) {
                    ((TciLayerNode)Nodes[i]).NodeEnabled = value;
                }
            }
        }
 
  


        //--------------------------------------------------------

        public TLayerParams[] GetLayerConfigs() {
            // One entry per row, in row order; an empty table gives an empty array.
            TLayerParams[] LayerCopy = new TLayerParams[Nodes.Count];
            for (int n=0; n<Nodes.Count; n++) {
                TciLayerNode LayerNode = (TciLayerNode)Nodes[n];
                LayerCopy[n] = LayerNode.GetLayerParams();
            }
            return LayerCopy;
        }

        //--------------------------------------------------------

        public void SetLayerConfigs(TLayerParams[] layers, bool useTmcc) { 
            int n;

            // The limit is checked before anything is touched, so with four or more entries the
            // existing rows stay as they were.
            if (layers.Length > 3)
            {
                throw new ApplicationException("Config contains too many Layers");
            }
            // Redraws are held back only when the node is attached to a view, so the
            // remove-and-add loop below is drawn once.
            if (TreeListView != null)
                TreeListView.SuspendUpdate();
            // Every existing row is removed and disposed the same way Clear does it, while the
            // header subitems stay in place.
            if (Nodes.Count>0) {
                TreeListViewNode tmp;
                do {
                    tmp = Nodes[0];
                    Nodes.RemoveAt(0);
                    if (tmp!=null) {
                        tmp.Dispose();
                    }
                } while (Nodes.Count>0);
            }
            for ( n = 0; n < layers.Length; n++ )
            {
                // Rows are appended with suspend false because updates are already suspended
                // around the whole rebuild; entry n becomes row n and is labelled from its own
                // Layer field.
                AddLayer(-1, false).SetLayerParams(layers[n], useTmcc);
            }

            // A single notification covers the whole rebuild and is raised before updates resume.
            RaiseLayerParamsChanged(this, EventArgs.Empty);

            if (TreeListView != null)
                TreeListView.ResumeUpdate();
        }

        //--------------------------------------------------------

        public void SetLayerInfo(TIsdbTmmLayerInfo[] layerInfo) {
            int n;
            int cnt = layerInfo.Length;

            // Fewer entries than rows is allowed and leaves the other rows' rate text as it was;
            // more entries than rows throws before any row is updated.
            if (cnt > Nodes.Count)
            {
                throw new ApplicationException("Config contains too many Layers");
            }
            for (n=0; n<cnt; n++) {
                ((TciLayerNode)Nodes[n]).SetLayerInfo(layerInfo[n]);
            }
        }

        //--------------------------------------------------------

        public void SetMode(tIsdbtMode mode)
        {
            for (int n = 0; n < Nodes.Count; n++)
            {
                ((TciLayerNode)Nodes[n]).SetMode(mode);
            }
        }

        //--------------------------------------------------------

        public TciLayerNode AddLayer(int idx, bool suspend)
        {
            // With suspend true, TreeListView is used directly, so this path needs the node to be
            // attached to a view.
            if (suspend)
                TreeListView.SuspendUpdate();
            TciLayerNode ret = new TciLayerNode(this);
            // -1 appends; any other value is passed to Insert as the position.
            if (idx == -1)
	        	Nodes.Add(ret);
	        else
		        Nodes.Insert(idx, ret);
        	
            // New rows copy this node's enabled state and forward their edits through
            // OnLayerParamsChanged.
            ret.NodeEnabled = NodeEnabled;
            ret.LayerParamsChanged += new EventHandler(OnLayerParamsChanged);
	        
            if (suspend)
                TreeListView.ResumeUpdate();
	        
            return ret;
        }

        public TciLayerNode AddLayer(int idx)
        {
            return AddLayer(idx, true);
        }

        //--------------------------------------------------------

        // Layer is disposed after call
        public void RemoveLayer(TciLayerNode layer)
        {
            // The row to select next is picked before removal: the following sibling, else the
            // previous one, else this collection node when the removed row was the only one.
            TreeListViewNode next = layer.NextNode;
            if (next == null) next = layer.PrevNode;
            if (next == null) next = layer.Parent;

            Nodes.Remove(layer);
            // Selection moves after removal and before disposal, and goes through the chosen
            // node's view.
            next.TreeListView.SelectedNode = next;

            if (layer != null)
	        {
                layer.Dispose();
	        }
        }


        //--------------------------------------------------------

        public override void CreateContextMenu(ContextMenuStrip contextMenuStrip, int column, TciConfigNode node) { }

        /// <summary>
        /// Child rows call this; the event args are passed on unchanged, but the sender becomes
        /// this collection node.
        /// </summary>
        private void OnLayerParamsChanged(object sender, EventArgs e)
        {
            RaiseLayerParamsChanged(this, e);
        }

        //--------------------------------------------------------

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Base disposal sits in finally so it still runs if disposing a subitem or row
                // throws.
                try
                {
                    Clear();
                }
                finally
                {
                    base.Dispose();
                }
            }
        }

        public sealed override void Dispose()
        {
            Dispose(true);
            // Dispose(true) already does all cleanup, so no finalizer run is needed afterwards.
            GC.SuppressFinalize(this);
        }

        //--------------------------------------------------------

    }


}
