/*
 * Represents one layer as a row of the layer table, with subitem positions 0 to 5 holding the
 * layer letter, segment count, modulation, code rate, time interleaving and a read-only rate text.
 * The row keeps its own TLayerParams: SetLayerParams loads it and the editors from outside, and
 * the editors' ValueChanged handlers write user edits back into it and raise LayerParamsChanged,
 * which the parent collection re-raises. When the row was loaded with useTmcc set, those handlers
 * ignore edits. SetMode relabels the time interleaving choices for a transmission mode, and
 * SetLayerInfo fills in the bitrate.
 */
using System;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists;

using XsIsdbTmm;
using TmmConfig;
using LidorSystems.IntegralUI.Lists.Style;

namespace TmmControls {
    //--------------------------------------------------------

    public class TciLayerNode : TciConfigNode, IDisposable
    {
        /// <summary>
        /// Raised after an edit is accepted into LayerParams; the args passed on are the editor's
        /// ValueChangedEventArgs.
        /// </summary>
        public event EventHandler LayerParamsChanged;

        /// <summary>
        /// Working settings of this row; SetLayerParams assigns into this object through op_Assign,
        /// so the field object itself is never replaced after construction.
        /// </summary>
        private TLayerParams LayerParams;
        /// <summary>
        /// Set only by SetLayerParams; while true, every ValueChanged handler leaves LayerParams
        /// alone and raises nothing.
        /// </summary>
        private bool UseTmcc;

        protected void RaiseLayerParamsChanged(object sender, EventArgs e)
        {
            EventHandler handler = LayerParamsChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Typed views over fixed subitem positions; they work only after the constructor has
        /// filled positions 0 to 5, and the cast throws if another subitem type sits there.
        /// </summary>
        private TciSubItemItemInfo   SubItemLayerId {
            get {  return (TciSubItemItemInfo)   SubItems[0]; }
            set { SubItems[0] = value; }
        }

        private TciSubItemUpDownNum   SubItemNumSegm {
            get {  return (TciSubItemUpDownNum)   SubItems[1]; }
            set { SubItems[1] = value; }
        }

        private TciSubItemLayerModulation SubItemLayerMod {
            get {  return (TciSubItemLayerModulation) SubItems[2]; }
            set { SubItems[2] = value; }
        }

        private TciSubItemLayerCodeRate SubItemLayerCod  {
            get {  return (TciSubItemLayerCodeRate) SubItems[3]; }
            set { SubItems[3] = value; }
        }

        private TciSubItemLayerTimeIntlv SubItemTimeItl {
            get {  return (TciSubItemLayerTimeIntlv) SubItems[4]; }
            set { SubItems[4] = value; }
        }

        private TciSubItemItemInfo SubItemRateInfo {
            get { return (TciSubItemItemInfo) SubItems[5]; }
            set { SubItems[5] = value; }
        }


        /// <summary>
        /// Layer nodes only compare equal (0) to other layer nodes; any other node type sorts
        /// before them with -1.
        /// </summary>
        public override int CompareTo(TciConfigNode otherNode)
        {
            int ret = -1;

            TciLayerNode otherLayer = otherNode as TciLayerNode;
            if (otherLayer != null) {
                ret = 0;
            }

            return ret;
        }


        public TciLayerNode(TreeListViewNode parent)
        {
            UseTmcc = false;
            // Starts from a layer A parameter set, so a fresh row shows "A" and those defaults
            // until SetLayerParams is called.
            LayerParams = new TLayerParams(tIsdbtLayer.eA);
            StyleFromParent = false;

            uint pos;

            // Create a dummy subitem for each column
            for (pos = 10; pos > 0; pos--)
            {
                // Placeholders must exist first because the typed properties assign by index;
                // positions 6 to 9 stay as plain empty subitems.
                SubItems.Add(new TreeListViewSubItem());
            }

            // Initialize the column objects
            SubItemLayerId = new TciSubItemItemInfo(this, ToString(LayerParams.Layer), 80);

            SubItemNumSegm = new TciSubItemUpDownNum(this,
                LayerParams.NumSegments,
                0,
                13,
                100,
                "Number of segments",
                null,
                null);

            // Editors are created with ShowControl false; the id and rate cells are plain info
            // text with no ValueChanged handler.
            SubItemNumSegm.ShowControl = false;

            SubItemLayerMod = new TciSubItemLayerModulation(this,  LayerParams.Modulation, 80, "Layer modulation");
            SubItemLayerMod.ShowControl = false;

            SubItemLayerCod = new TciSubItemLayerCodeRate(this, LayerParams.CodeRate, 80, "Layer code rate");
            SubItemLayerCod.ShowControl = false;

            SubItemTimeItl = new TciSubItemLayerTimeIntlv(this, LayerParams.TimeInterleaving, 80, "Time interleaving");
            SubItemTimeItl.ShowControl = false;

            // Initial rate text; SetLayerParams blanks it and SetLayerInfo replaces it.
            SubItemRateInfo = new TciSubItemItemInfo(this, "12333bps", 80);


            // Link event handlers
            SubItemNumSegm.ValueChanged += new ValueChangedEventHandler(OnNumSegmChanged);
            SubItemLayerMod.ValueChanged += new ValueChangedEventHandler(OnModulationChanged);
            SubItemLayerCod.ValueChanged += new ValueChangedEventHandler(OnCodeRateChanged);
            SubItemTimeItl.ValueChanged += new ValueChangedEventHandler(OnTimeItlChanged);

            // Colors are copied from the parent once before and once after the second batch of ten
            // empty subitems, leaving the row with twenty subitems, six of them typed.
            CopyColorStyles(parent);
            StyleFromParent = false;

            // Create an empty subitem for the remaining columns
            for (pos = 10; pos > 0; pos--)
            {
                SubItems.Add(new TreeListViewSubItem());
            }

            CopyColorStyles(parent);
        }

      

        /// <summary>
        /// Same teardown as the collection node: subitems and children are removed from index 0 one
        /// at a time and disposed after removal, skipping nulls.
        /// </summary>
        private void Clear()
        {
            // Free all columns before destroying the column collection
            if (SubItems.Count > 0)
            {
                TreeListViewSubItem tmp;
                do
                {
                    tmp = SubItems[0];
                    SubItems.RemoveAt(0);
                    if (tmp != null)
                    {
                        tmp.Dispose();
                    }
                } while (SubItems.Count > 0);
            }
            // Free all remaining nodes
            if (Nodes.Count > 0)
            {
                TreeListViewNode tmp;
                do
                {
                    tmp = Nodes[0];
                    Nodes.RemoveAt(0);
                    if (tmp != null)
                    {
                        tmp.Dispose();
                    }
                } while (Nodes.Count > 0);
            }
        }

        //--------------------------------------------------------

        public TLayerParams GetLayerParams()
        {
            // A new object filled by op_Assign is returned instead of the field itself, so the
            // caller gets its own TLayerParams instance.
            TLayerParams LayerCopy = new TLayerParams(tIsdbtLayer.eA);
            LayerCopy.op_Assign(LayerParams);
            return LayerCopy;
        }


        /// <summary>
        /// Overload taking a layer, not an override of object.ToString; only eA, eB and eC map to a
        /// letter, and anything else throws.
        /// </summary>
        public string ToString(tIsdbtLayer layer) {
            switch (layer)
            {
                case tIsdbtLayer.eA:     return "A";
                case tIsdbtLayer.eB:     return "B";
                case tIsdbtLayer.eC:     return "C";
            }
            throw new ApplicationException("Unsupported Layer");
        }

        //--------------------------------------------------------

        public void SetLayerParams(TLayerParams layer, bool useTmcc)
        {
            // This flag decides whether later edits in this row are taken: true makes all four
            // ValueChanged handlers ignore them.
            UseTmcc = useTmcc;

            SubItemLayerId.ItemInfo     = ToString(layer.Layer);
            SubItemNumSegm.Number       = layer.NumSegments;
            SubItemLayerMod.Modulation  = layer.Modulation;
            SubItemLayerCod.CodeRate    = layer.CodeRate;
            SubItemTimeItl.TimeInterleaving = layer.TimeInterleaving;

            // The rate cell is blanked because it described the previous parameters; SetLayerInfo
            // fills it again.
            SubItemRateInfo.ItemInfo = "";

            LayerParams.op_Assign(layer);
            // UpdateSubItems only resets m_PreventCheckBoxRecursion; the editors were already set
            // above.
            UpdateSubItems();
        }

        //--------------------------------------------------------

        public void SetLayerInfo(TIsdbTmmLayerInfo LayerInfo)
        {
            // A negative bitrate shows "n.a."; otherwise the custom format groups digits with the
            // current culture's separator and keeps at least one digit, e.g. 1234567 gives
            // "1,234,567" under a comma-grouping culture and 0 gives "0".
            if (LayerInfo.Bitrate >= 0)
            {
                SubItemRateInfo.ItemInfo = LayerInfo.Bitrate.ToString("###,###,##0");
            }
            else
            {
                SubItemRateInfo.ItemInfo = "n.a.";
            }
        }

        //--------------------------------------------------------

        public void SetMode(tIsdbtMode mode)
        {
            // The same four enum values are offered in every mode and only their labels change,
            // e.g. eI3 reads "I = 16" in mode 1, "I = 8" in mode 2 and "I = 4" in mode 3. The
            // current LayerParams.TimeInterleaving is passed as the value to show, and any mode
            // other than e1, e2 or e3 throws.
            if (mode == tIsdbtMode.e1)
            {
                SubItemTimeItl.Init(this, 
                    new object[] { tIsdbtTimeInterleaving.eI0, tIsdbtTimeInterleaving.eI1, 
                                   tIsdbtTimeInterleaving.eI2, tIsdbtTimeInterleaving.eI3 },
                    new string[] { "I = 0", "I = 4", "I = 8", "I = 16" },
                    LayerParams.TimeInterleaving,
                    80, "Time interleaving");
            }
            else if (mode == tIsdbtMode.e2)
            {
                SubItemTimeItl.Init(this, 
                    new object[] { tIsdbtTimeInterleaving.eI0, tIsdbtTimeInterleaving.eI1, 
                                   tIsdbtTimeInterleaving.eI2, tIsdbtTimeInterleaving.eI3 },
                    new string[] { "I = 0", "I = 2", "I = 4", "I = 8", },
                    LayerParams.TimeInterleaving,
                    80, "Time interleaving");
               
            }

            else if (mode == tIsdbtMode.e3)
            {
                SubItemTimeItl.Init(this,
                   new object[] { tIsdbtTimeInterleaving.eI0, tIsdbtTimeInterleaving.eI1, 
                                   tIsdbtTimeInterleaving.eI2, tIsdbtTimeInterleaving.eI3 },
                   new string[] { "I = 0", "I = 1", "I = 2","I = 4"},
                   LayerParams.TimeInterleaving,
                   80, "Time interleaving");
            }

            else
            {
                throw new ApplicationException("Unsupported Layer");
            }

        }

        //--------------------------------------------------------

        public void UpdateSubItems()
        {
            // Only this flag is reset; no editor or parameter is touched here.
            m_PreventCheckBoxRecursion = false;
        }

        //--------------------------------------------------------

        private void OnNumSegmChanged(object sender, ValueChangedEventArgs e)
        {
            // The accepted range is inclusive: 13 is stored and reported, while 14 is marked not
            // accepted and raises nothing.
            int	CheckNumSegmMin	= 0;
            int	CheckNumSegmMax	= 13;

            // With UseTmcc set, e.Accepted is left as the editor set it and nothing is stored.
            if (!UseTmcc)
            {
                // The unbox needs e.Value to hold a boxed decimal; any other type throws
                // InvalidCastException.
                decimal DecimalValue = (decimal)e.Value;
                if ((DecimalValue >= CheckNumSegmMin) && (DecimalValue <= CheckNumSegmMax))
                {
                    LayerParams.NumSegments = decimal.ToInt32(DecimalValue);
                    e.Accepted = true;
                    RaiseLayerParamsChanged(this, e);
                }
                else
                {
                    e.Accepted = false;
                }
            }
        }

        private void OnCodeRateChanged(object sender, ValueChangedEventArgs e)
        {
            if (!UseTmcc)
            {
                // No range check here: the editor's value is cast to the enum, stored as is and
                // reported.
                LayerParams.CodeRate = (tIsdbtCodeRate)e.Value;
                e.Accepted = true;
                RaiseLayerParamsChanged(this, e);
            }
        }

        //--------------------------------------------------------

        private void OnModulationChanged(object sender, ValueChangedEventArgs e)
        {
            if (!UseTmcc)
            {
                LayerParams.Modulation = (tIsdbtModulation)e.Value;
                e.Accepted = true;
                RaiseLayerParamsChanged(this, e);
            }
        }

        //--------------------------------------------------------

        private void OnTimeItlChanged(object sender, ValueChangedEventArgs e)
        {
            if (!UseTmcc)
            {
                LayerParams.TimeInterleaving = (tIsdbtTimeInterleaving)e.Value;
                e.Accepted = true;
                RaiseLayerParamsChanged(this, e);
            }
        }

        //--------------------------------------------------------
        private bool DecToText(decimal dec, ref string txt)
        {
            // Fills txt with the same grouped format SetLayerInfo uses and always returns true.
            txt = dec.ToString("###,###,##0");
            return true;
        }

        //--------------------------------------------------------

        public override void LeftMouseClicked(int column)
        {
            // Toggle changes nothing and returns false, so a left click leaves the row's values
            // alone.
            Toggle(column);
        }

        //--------------------------------------------------------

        public override bool Toggle(int column)
        {
            bool ret = false;
            return ret;
        }

        //--------------------------------------------------------

        public override void DoubleClicked(int column) { }

        //--------------------------------------------------------

        public override void CreateContextMenu(ContextMenuStrip contextMenuStrip, int column, TciConfigNode node)
        {
            // The clicked node and column are recorded, then the request goes to the parent with
            // this row as the node; with a TciLayerCollectionNode parent that override is empty,
            // so no items are added.
            ContextMenuNode = node;
            ContextMenuColumn = column;
            TciConfigNode ciConfigNode = Parent as TciConfigNode;

            if (ciConfigNode != null)
            {
                ciConfigNode.CreateContextMenu(contextMenuStrip, column, this);
            }
        }

        //--------------------------------------------------------

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Base disposal sits in finally so it still runs if disposing a subitem or child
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
