/*
 * Represents one ISDB-T transport stream as a row in a tree-list configuration view. It keeps a
 * TIsdbtTs parameter object, shows its fields in fixed sub-item columns, and owns one child
 * layer-collection node. Edits from sub-item ValueChanged events, checkbox toggles, the
 * source-selection dialog and layer changes are written into IsdbtTsParams and then reported
 * through TsParamsChanged. SetTsParams pushes a whole configuration into the columns and layers,
 * and GetTsParams builds a copy that carries the layer node's current settings. PreventRecursion
 * mutes the handlers while code sets values, and UseTmcc blocks edits to broadcast type, IIP PID,
 * partial and emergency.
 */
using System;
using System.IO;
using System.Windows.Forms;

using LidorSystems.IntegralUI;
using LidorSystems.IntegralUI.Lists;
using LidorSystems.IntegralUI.Lists.TreeListView;
using TmmConfig;

namespace TmmControls
{
    public class TciTsNode : TciConfigNode
    {
        /// <summary>
        /// Raised after each accepted edit; the arguments are either the sub-item's
        /// ValueChangedEventArgs or EventArgs.Empty, so handlers should not rely on a specific
        /// type.
        /// </summary>
        public event EventHandler TsParamsChanged;

        /// <summary>
        /// Write-only: it updates both the stored parameters and the displayed text, but raises no
        /// TsParamsChanged.
        /// </summary>
        public int TsId
        {
            set
            {
                IsdbtTsParams.TsId = value;
                SubItemTsId.ItemInfo = value.ToString();
            }
        }

        /// <summary>
        /// These typed accessors cast fixed SubItems slots, so the getters only work after the
        /// constructor has put the matching sub-item type into each slot; a plain
        /// TreeListViewSubItem there would make the cast throw.
        /// </summary>
        private TciSubItemItemInfo SubItemTsId
        {
            get { return (TciSubItemItemInfo)SubItems[0]; }
            set { SubItems[0] = value; }
        }

        private TciSubItemTsBcType SubItemBcType
        {
            get { return (TciSubItemTsBcType)SubItems[1]; }
            set { SubItems[1] = value; }
        }

        private TciSubItemUpDownNum SubItemIipPid
        {
            get { return (TciSubItemUpDownNum)SubItems[3]; }
            set { SubItems[3] = value; }
        }

        private TciSubItemItemInfo SubItemTuneInfo
        {
            get { return (TciSubItemItemInfo)SubItems[5]; }
            set { SubItems[5] = value; }
        }

        private TciSubItemCheckBox SubItemPartial
        {
            get { return (TciSubItemCheckBox)SubItems[(int)TColumns.cPartial]; }
            set { SubItems[(int)TColumns.cPartial] = value; }
        }

        private TciSubItemCheckBox SubItemEmergency
        {
            get { return (TciSubItemCheckBox)SubItems[(int)TColumns.cEmergency]; }
            set { SubItems[(int)TColumns.cEmergency] = value; }
        }

        private TciSubItemItemInfo SubItemInfile
        {
            get { return (TciSubItemItemInfo)SubItems[(int)TColumns.cInfile]; }
            set { SubItems[(int)TColumns.cInfile] = value; }
        }

        /// <summary>
        /// Assumes the first child is the layer collection node added in the constructor; after
        /// ReleaseItems has emptied Nodes, this getter throws.
        /// </summary>
        public TciLayerCollectionNode LayersNode
        {
            get { return (TciLayerCollectionNode)(Nodes[0]); }
        }

        //============================================================================
        public override int CompareTo(TciConfigNode otherNode)
        {
            // Any other TciTsNode compares as equal (0), and every other node type, including
            // null, gives -1, so transport stream nodes are never ordered among themselves.
            int comparison = -1;
            if (otherNode as TciTsNode != null)
            {
                comparison = 0;
            }
            return comparison;
        }

        //============================================================================
        //
        //                  Constructor / Destructor
        //
        //============================================================================
        public TciTsNode()
        {
            // If any step throws, fail stays true and the finally block disposes the partly built
            // node; the exception still propagates to the caller.
            var fail = true;
            try
            {
                // Set first so that the ValueChanged and LayerParamsChanged handlers wired below
                // ignore anything fired during setup.
                PreventRecursion = true;
                UseTmcc = false;
                IsdbtTsParams = new TmmConfig.TIsdbtTs(0);
                IsdbtTsParams.SetDefault(0);
                this.StyleFromParent = false;

                // Fix sub item count to some defined max.

                int iDiff = 10;
                // The do-while adds ten empty slots, because the SubItem setters below assign by
                // index and SubItems[i] needs those slots to exist already.
                do
                {
                    SubItems.Add(new TreeListViewSubItem());
                    --iDiff;
                } while (iDiff > 0);

                // Construct sub items.

                SubItemTsId = new TciSubItemItemInfo(this, "0", 80);
                SubItemBcType = new TciSubItemTsBcType(this, IsdbtTsParams.BcType,
                                                        100, "Broadcast type");
                SubItemBcType.ShowControl = false;

                // The range 0 to 8190 matches the pidMin/pidMax check in OnIipPidChanged, and
                // DecToText formats the shown number.
                SubItemIipPid = new TciSubItemUpDownNum(this, IsdbtTsParams.IipPid,
                                                        0, 8190, 80, "IIP PID",
                                                        DecToText);
                SubItemIipPid.ShowControl = false;
                SubItemTuneInfo = new TciSubItemItemInfo(this, "214,345 MHz", 80);
                SubItemPartial = new TciSubItemCheckBox(this, IsdbtTsParams.Partial,
                                                        80, "Partial reception");
                SubItemEmergency = new TciSubItemCheckBox(this, IsdbtTsParams.Emergency,
                                                        80, "Emergency broadcasting");
                SubItemInfile = new TciSubItemItemInfo(this, "None", 180);


                // register for value changed event.

                SubItemBcType.ValueChanged += OnBcTypeChanged;
                SubItemIipPid.ValueChanged += OnIipPidChanged;

                // Construct the node collection.

                Nodes.AddRange(new TreeListViewNode[] {
                    new TciLayerCollectionNode(this)
                });

                // Pass layer configurations into the child nodes.

                LayersNode.SetLayerConfigs(IsdbtTsParams.Layers, false);
                // Subscribed after the initial SetLayerConfigs call, and still under
                // PreventRecursion, so building the node raises no TsParamsChanged.
                LayersNode.LayerParamsChanged += OnLayerParamsChanged;

                this.UpdateSubItems();
                PreventRecursion = false;
                fail = false;
            }
            finally
            {
                // Dispose here goes through ReleaseItems, which copes with partly filled SubItems
                // and Nodes because it loops only while entries remain.
                if (fail)
                    Dispose();
            }
        }

        //============================================================================
        private void ReleaseItems()
        {
            // Each entry is removed from the front before it is disposed, so the collection never
            // holds a disposed item; Nodes are handled the same way below.
            if (SubItems.Count > 0)
            {
                do
                {
                    var sub = SubItems[0];
                    SubItems.RemoveAt(0);
                    (sub as IDisposable)?.Dispose();

                } while (SubItems.Count > 0);
            }

            if (Nodes.Count > 0)
            {
                do
                {
                    var node = Nodes[0];
                    Nodes.RemoveAt(0);
                    node?.Dispose();

                } while (Nodes.Count > 0);
            }
        }

        //============================================================================
        //
        //                  Public Member Functions
        //
        //============================================================================
        public TmmConfig.TIsdbtTs GetTsParams()
        {
            // Returns a new object instead of the stored one, and replaces its Layers with the
            // layer node's current configs, which may be newer than IsdbtTsParams.Layers.
            var ts = new TmmConfig.TIsdbtTs(0);
            ts.op_Assign(IsdbtTsParams);
            ts.Layers = LayersNode.GetLayerConfigs();
            return ts;
        }

        //============================================================================
        public void SetTsParams(TmmConfig.TIsdbtTs ts)
        {
            // Suppresses the ValueChanged handlers while the controls are set, so loading a
            // configuration neither writes back into IsdbtTsParams nor raises TsParamsChanged.
            PreventRecursion = true;
            UseTmcc = ts.UseTmcc;

            SubItemTsId.ItemInfo = ts.TsId.ToString();
            SubItemBcType.BcType = ts.BcType;
            SubItemIipPid.Number = ts.IipPid;
            SubItemPartial.CheckState = ts.Partial;
            SubItemEmergency.CheckState = ts.Emergency;

            // Casts Source to TTsInFile, so any other source type throws here. For example, a
            // TsFile path ending in "a.ts" with UseTmcc set shows "a.ts (TMCC)", and an empty path
            // shows "None".
            if (((TmmConfig.TTsInFile)ts.Source).TsFile == "")
            {
                SubItemInfile.ItemInfo = "None";
            }
            else if (UseTmcc)
            {
                SubItemInfile.ItemInfo = Path.GetFileName(((TTsInFile)ts.Source).TsFile) + " (TMCC)";
            }
            else
            {
                SubItemInfile.ItemInfo = Path.GetFileName(((TTsInFile)ts.Source).TsFile);
            }

            // The layer node gets UseTmcc as well, so its layer rows follow the same TMCC rule as
            // this row.
            LayersNode.SetLayerConfigs(ts.Layers, UseTmcc);

            // The stored parameters are updated last, after all controls and layers show the new
            // values.
            IsdbtTsParams.op_Assign(ts);
            PreventRecursion = false;
        }

        //============================================================================
        public void SetTuningInfo(TmmConfig.TIsdbTmmTsInfo TsInfo)
        {
            var numSegments = TsInfo.NumSegments;
            // Any negative count, sub-channel or frequency shows "n.a.". With 13 segments,
            // 557.142857 shows as "557.143 MHz"; otherwise a second line is added, such as
            // "(Sc=22)". The separators follow the current culture.
            if ((numSegments >= 0) && (TsInfo.SubChannel >= 0) && (TsInfo.TuningFreqMHz >= 0.0))
            {
                int subch = TsInfo.SubChannel;
                double freq = TsInfo.TuningFreqMHz;

                if (numSegments == 13)
                    SubItemTuneInfo.ItemInfo = freq.ToString("##0.000") + " MHz";
                else
                    SubItemTuneInfo.ItemInfo = freq.ToString("##0.000") +
                                               " MHz\n(Sc=" + subch.ToString() + ")";
            }
            else
            {
                SubItemTuneInfo.ItemInfo = "n.a.";
            }

            // Layer info is passed on even when the tuning text is "n.a.".
            LayersNode.SetLayerInfo(TsInfo.Layers);
        }

        //============================================================================
        public void SetMode(XsIsdbTmm.tIsdbtMode mode)
        {
            LayersNode.SetMode(mode);
        }

        //============================================================================
        public void UpdateSubItems()
        {
        }

        //============================================================================
        //
        //                  Event Handlers
        //
        //============================================================================
        private void OnBcTypeChanged(object sender, ValueChangedEventArgs e)
        {
            // When updates are muted or TMCC is in use, e.Accepted is left untouched and nothing
            // is stored or raised.
            if ((PreventRecursion == false) && (UseTmcc == false))
            {
                IsdbtTsParams.BcType = (XsIsdbTmm.tIsdbtBroadcastType)e.Value;
                e.Accepted = true;
                TsParamsChanged?.Invoke(this, e);
            }
        }

        //============================================================================
        private void OnIipPidChanged(object sender, ValueChangedEventArgs e)
        {
            var pidMin = 0;
            var pidMax = 8190;

            if ((PreventRecursion == false) && (UseTmcc == false))
            {
                // This unboxing cast needs e.Value to hold a boxed decimal. For example, 8191
                // fails the range check, so it is rejected with Accepted false and IsdbtTsParams
                // keeps its old PID.
                decimal pid = (decimal)e.Value;
                if ((pid >= pidMin) && (pid <= pidMax))
                {
                    IsdbtTsParams.IipPid = decimal.ToInt32(pid);
                    e.Accepted = true;
                    TsParamsChanged?.Invoke(this, e);
                    return;
                }

                e.Accepted = false;
            }
        }

        //============================================================================
        private void OnLayerParamsChanged(object sender, EventArgs e)
        {
            if (PreventRecursion == false)
            {
                // Replaces the stored layers with a fresh read from the layer node before the
                // change is reported upward.
                IsdbtTsParams.Layers = LayersNode.GetLayerConfigs();
                TsParamsChanged?.Invoke(this, e);
            }
        }

        //=============================================================================
        private bool DecToText(decimal dec, ref string txt)
        {
            // Formats with group separators, for example 4096 becomes "4,096" in a culture that
            // uses commas; it always reports success.
            txt = dec.ToString("###,###,##0");
            return true;
        }

        //=============================================================================
        public override void LeftMouseClicked(int column)
        {
            Toggle(column);
        }

        //=============================================================================
        public override bool Toggle(int column)
        {
            // Flips the checkbox, mirrors it into IsdbtTsParams and raises TsParamsChanged. It
            // returns false for other columns or when TMCC is in use. PreventRecursion is not
            // checked here.
            switch (column)
            {
                case (int)TColumns.cPartial:
                    if (UseTmcc)
                        return false;
                    SubItemPartial.CheckState = !SubItemPartial.CheckState;
                    IsdbtTsParams.Partial = SubItemPartial.CheckState;
                    break;

                case (int)TColumns.cEmergency:
                    if (UseTmcc)
                        return false;
                    SubItemEmergency.CheckState = !SubItemEmergency.CheckState;
                    IsdbtTsParams.Emergency = SubItemEmergency.CheckState;
                    break;

                default:
                    return false;
            }

            TsParamsChanged?.Invoke(this, EventArgs.Empty);

            return true;
        }

        //=============================================================================
        public override void DoubleClicked(int column)
        {
            switch (column)
            {
                case (int)TColumns.cInfile:
                    // A double-click on the input-file column opens the source dialog, prefilled
                    // with the current parameters.
                    TsSourceDialog TsSourceDlg = new TsSourceDialog("Source Selection");
                    TsSourceDlg.SetTsParams(IsdbtTsParams);

                    if (TsSourceDlg.ShowDialog() == DialogResult.OK)
                    {
                        TIsdbtTs NewTs = TsSourceDlg.GetTsParams();
                        // Only file sources are accepted; any other source type throws
                        // ApplicationException.
                        if (NewTs.Source.GetType() != typeof(TTsInFile))
                        {
                            throw (new ApplicationException("Unsupported PLP source"));
                        }

                        // Copy all settings.

                        if ((NewTs.Source.HasTmcc) && (NewTs.UseTmcc))
                        {
                            // With a TMCC-capable source that the user chose to use, the whole
                            // configuration is copied. Otherwise only the source and the per-layer
                            // PIDs are taken, and UseTmcc is cleared. The loop assumes
                            // NewTs.Layers is at least as long as the stored array.
                            IsdbtTsParams.op_Assign(NewTs);
                        }
                        else
                        {
                            IsdbtTsParams.Source = NewTs.Source;
                            IsdbtTsParams.UseTmcc = false;
                            for (int i = 0; i < IsdbtTsParams.Layers.Length; i++)
                                IsdbtTsParams.Layers[i].Pids = NewTs.Layers[i].Pids;
                        }

                        // Pass all data to the controls.

                        SetTsParams(IsdbtTsParams);
                        // SetTsParams runs under PreventRecursion and raises nothing, so the
                        // change is reported here once.
                        TsParamsChanged?.Invoke(this, EventArgs.Empty);
                    }

                    TsSourceDlg.Dispose();
                    break;
            }
        }

        //============================================================================
        public override void CreateContextMenu(ContextMenuStrip contextMenuStrip,
                                               int column, TciConfigNode node)
        {
            // Records the target node and column, then lets the parent build the menu with this
            // node as the target; if the parent is not a TciConfigNode, no items are added.
            ContextMenuNode = node;
            ContextMenuColumn = column;

            if (Parent is TciConfigNode parentNode)
                parentNode.CreateContextMenu(contextMenuStrip, column, this);
        }

        //============================================================================
        //
        //                  Member Fields
        //
        //============================================================================
        private TmmConfig.TIsdbtTs IsdbtTsParams;
        private bool PreventRecursion;
        private bool UseTmcc;

        //============================================================================
        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases sub-items and child nodes; the finally block makes
            // sure base.Dispose runs even if releasing throws.
            if (disposing)
            {
                try
                {
                    this.ReleaseItems();
                }
                finally
                {
                   base.Dispose();
                }
            }
        }

        /// <summary>
        /// Sealed so that subclasses take part through Dispose(bool); this releases the sub-items
        /// and the layer node before the base node.
        /// </summary>
        public override sealed void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
