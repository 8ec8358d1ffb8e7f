/*
 * Keeps a list of up to 14 transport streams, shown as TciTsNode rows in a tree list, and converts
 * it to and from ArrayLists of TIsdbtTs objects. UserInit builds the columns once. SetTsConfig
 * replaces all rows, GetTsConfig reads them back in row order, and SetTuningInfo and SetMode push
 * values into the existing rows. Rows are added, inserted, removed, moved and sorted through the
 * context menu, keys and the public button methods. AddTs, RemoveTs and the move methods keep each
 * affected row's TsId equal to its position, and rows are restyled from the changed index on so
 * that even and odd rows alternate. Most structural edits run between SuspendUpdate and
 * ResumeUpdate, and adding, removing or clearing rows raises TsParamsChanged.
 */
using System;
using System.Collections;
using LidorSystems.IntegralUI.Lists;
using System.Windows.Forms;
using System.Drawing;
using LidorSystems.IntegralUI.Lists.Style;

using TmmConfig;


namespace TmmControls
{
/// <summary>
/// TsParams is een een <see cref="LidorSystems.IntegralUI.ControlBase"/> 
/// afgeleide klasse. Hierin kunnen max. 14 <see cref="TciTsNode"/> objecten 
/// voorkomen elk een definitie van een TS. Alle objecten hebben 
/// hun eigen parameters. Deze zijn allemaal beschikbaar in 
/// <see cref="TmmConfig"/>.
/// </summary>

public class TsParams : TciBaseTlvControl
{

    #region Events and Overrides

    /// <summary>
    /// Is opgetreden als een parameters is gewijzigd.
    /// </summary>

    public event System.EventHandler TsParamsChanged;

    /// <summary>
    /// Initialisatie van de user control waarbij een aantal paramters 
    /// wordt ingesteld.
    /// </summary>

    protected override void UserInit()
    {
        LidorSystems.IntegralUI.Lists.TreeListViewColumn column;

        base.UserInit();

        // Ten columns are created with the same shared settings. Columns 0 to 8 are then given
        // their own content type, header and width below, and column 9 keeps only the settings
        // from this loop.
        for (uint i = 0; i < 10; ++i)
        {
            column = new LidorSystems.IntegralUI.Lists.TreeListViewColumn();
            column.StyleFromParent = false;
            column.FooterText      = "";

            ListColumnFormatStyle	    columnFormatStyle	    = new ListColumnFormatStyle();
            ListColumnColorStyle        columnColorStyle        = new ListColumnColorStyle();

            column.FormatStyle      = columnFormatStyle;
            column.FormatStyle.HeaderTextAlign = 
                System.Drawing.ContentAlignment.MiddleCenter;
            column.FormatStyle.ContentAlign   = 
                HorizontalAlignment.Center;

            // One colour style object serves the normal, selected and hover states, so a column
            // looks the same in every state. Each column gets its own object because a new one is
            // made on each pass.
            columnColorStyle.BackColor       = TciBaseTlvControl.BackGroundColor;

            column.NormalStyle               = columnColorStyle;
            column.SelectedStyle             = columnColorStyle;
            column.HoverStyle                = columnColorStyle;

            this.treeListView1.Columns.Add (column);
        }

        // Column 0 is a combo whose editor is always shown. The add and insert paths below open
        // SubItems[0] right after creating a TS, which lands the user in this cell.
        this.treeListView1.Columns[0].ContentType = 
            ColumnContentType.Combo;
        this.treeListView1.Columns[0].ContentControlVisibility = 
            ContentControlVisibility.Always;
        this.treeListView1.Columns[0].FormatStyle.ContentAlign = 
            HorizontalAlignment.Center;
        this.treeListView1.Columns[0].HeaderText = 
            "TS";
        this.treeListView1.Columns[0].Width = 80;
        this.treeListView1.Columns[0].FixedWidth = true;

        // Columns 1 to 4 are numeric text boxes with their editors always shown. Columns 2 and 4
        // get empty header text.
        this.treeListView1.Columns[1].ContentType = 
            ColumnContentType.TextBoxNumeric;
        this.treeListView1.Columns[1].ContentControlVisibility = 
            ContentControlVisibility.Always;
        this.treeListView1.Columns[1].FormatStyle.ContentAlign = 
            HorizontalAlignment.Center;
        this.treeListView1.Columns[1].HeaderText = 
            "Broadcast\ntype";
        this.treeListView1.Columns[1].Width = 100;
        this.treeListView1.Columns[1].FixedWidth = true;

        this.treeListView1.Columns[2].ContentType = 
            ColumnContentType.TextBoxNumeric;
        this.treeListView1.Columns[2].ContentControlVisibility = 
            ContentControlVisibility.Always;
        this.treeListView1.Columns[2].FormatStyle.ContentAlign = 
            HorizontalAlignment.Center;
        this.treeListView1.Columns[2].HeaderText = 
            "";
        this.treeListView1.Columns[2].Width = 80;
        this.treeListView1.Columns[2].FixedWidth = true;

        this.treeListView1.Columns[3].ContentType = 
            ColumnContentType.TextBoxNumeric;
        this.treeListView1.Columns[3].ContentControlVisibility = 
            ContentControlVisibility.Always;
        this.treeListView1.Columns[3].FormatStyle.ContentAlign = 
            HorizontalAlignment.Center;
        this.treeListView1.Columns[3].HeaderText = 
            "IIP-PID";
        this.treeListView1.Columns[3].Width = 80;
        this.treeListView1.Columns[3].FixedWidth = true;

        this.treeListView1.Columns[4].ContentType = 
            ColumnContentType.TextBoxNumeric;
        this.treeListView1.Columns[4].ContentControlVisibility = 
            ContentControlVisibility.Always;
        this.treeListView1.Columns[4].FormatStyle.ContentAlign = 
            HorizontalAlignment.Center;
        this.treeListView1.Columns[4].HeaderText = 
            "";
        this.treeListView1.Columns[4].Width = 80;
        this.treeListView1.Columns[4].FixedWidth = true;

        this.treeListView1.Columns[5].ContentType = 
            ColumnContentType.Combo;
        this.treeListView1.Columns[5].ContentControlVisibility = 
            ContentControlVisibility.Always;
        this.treeListView1.Columns[5].FormatStyle.ContentAlign = 
            HorizontalAlignment.Center;
        this.treeListView1.Columns[5].HeaderText = 
            "Tune info";
        this.treeListView1.Columns[5].Width = 80;
        this.treeListView1.Columns[5].FixedWidth = true;

        // Columns 6 and 7 are check boxes and column 8 is a left-aligned combo. These three set
        // ContentControlVisibility to Never, while columns 0 to 5 use Always.
        this.treeListView1.Columns[6].ContentType = 
            ColumnContentType.Check;
        this.treeListView1.Columns[6].ContentControlVisibility = 
            ContentControlVisibility.Never;
        this.treeListView1.Columns[6].HeaderText = 
            "Partial";
        this.treeListView1.Columns[6].Width = 80;
        this.treeListView1.Columns[6].FixedWidth = true;

        this.treeListView1.Columns[7].ContentType = 
            ColumnContentType.Check;
        this.treeListView1.Columns[7].ContentControlVisibility = 
            ContentControlVisibility.Never;
        this.treeListView1.Columns[7].HeaderText = 
            "Emergency";
        this.treeListView1.Columns[7].Width = 80;
        this.treeListView1.Columns[7].FixedWidth = true;

        this.treeListView1.Columns[8].ContentType = 
            ColumnContentType.Combo;
        this.treeListView1.Columns[8].ContentControlVisibility = 
            ContentControlVisibility.Never;
        this.treeListView1.Columns[8].FormatStyle.ContentAlign = 
            HorizontalAlignment.Left;
        this.treeListView1.Columns[8].HeaderText = 
            "Source";
        this.treeListView1.Columns[8].Width = 180;
        this.treeListView1.Columns[8].FixedWidth = true;


        // This style is for the list as a whole. Per-row colours are set later by UpdateColors.
        ListItemColorStyle        itemColorStyle          = new ListItemColorStyle();

        itemColorStyle.BackColor     = TciBaseTlvControl.BackGroundColor;
        itemColorStyle.FillStyle = LidorSystems.IntegralUI.Style.FillStyle.All;

        this.InitColors();

        this.treeListView1.ColorStyle = itemColorStyle;

        this.UpdateColumnWidth();

        // Clearing EnableControls means DetermineControlsToEnable reports nothing until a
        // container assigns a handler, because of its null check.
        this.EnableControls = null;
    }

    #endregion Events and Overrides


    #region Members

    /// <summary>
    /// Max aantal TSs.
    /// </summary>

    static private int MaxNumTss = 14;

    /// <summary>
    /// Set by CreateContextMenu when the menu opens on a TS row, and reset to null on every
    /// opening. It is read by the insert-above, insert-below and remove click handlers, which act
    /// on the row that was under the menu.
    /// </summary>
    private TciConfigNode contextMenuTsNode;

    #endregion Members


    #region Methods

    /// <summary>
    /// Retourneert de TmmConfig.TIsdbtTs parameters.
    /// </summary>
    /// 
    /// <returns>Een ArrayList van TmmConfig.TIsdbtTs objecten.</returns>

    public ArrayList GetTsConfig()
    {
        // The capacity matches the row count, and entries are added in row order, so index i of
        // the result is row i.
        ArrayList tss = new ArrayList(this.treeListView1.Nodes.Count);

        for (int i = 0; i < this.treeListView1.Nodes.Count; ++i)
        {
            // Every top-level row is cast to TciTsNode. The control assumes that only TS rows sit
            // at the top level.
            TciTsNode node = (TciTsNode) this.treeListView1.Nodes[i];
            tss.Add(node.GetTsParams());
        }

        return tss;
    }

    #endregion Methods


        #region Constructors

        /// <summary>
		/// Ingeladen de user control in.
		/// </summary>

		public TsParams ()
		{
		}

		#endregion Constructors

        #region Methods

        /// <summary>
        /// Geeft de TmmConfig.TIsdbtTs parameters door.
        /// </summary>
        /// 
        /// <param name="tss">ArrayList met de TmmConfig.TIsdbtTs objecten.</param>
        public void SetTsConfig(ArrayList tss)
        {
            // The count is checked before SuspendUpdate, so a config that is too large throws
            // without leaving the list suspended.
            if (tss.Count > MaxNumTss)
                throw new ApplicationException("Config contains too many TS-es");

            // Paired with the ResumeUpdate at the end. Clearing and refilling happen without
            // repainting in between.
            this.treeListView1.SuspendUpdate();

            // Voorlopig de bestaande TS-es verwijderen.

            if (this.treeListView1.Nodes.Count > 0)
            {
                LidorSystems.IntegralUI.Lists.TreeListViewNode node;

                // Rows are always taken from index 0, and each one is disposed after it leaves the
                // list, until the list is empty.
                do
                {
                    node = this.treeListView1.Nodes[0];
                    this.treeListView1.Nodes.RemoveAt(0);
                    if (node != null)
                        node.Dispose();
                }
                while (this.treeListView1.Nodes.Count > 0);
            }
            

            // Voeg de opgegeven TS-es toe

            for (int i = 0; i < tss.Count; ++i)
            {

                // false is passed because this method already holds the update suspension.
                // AddTs(-1) appends, so the rows keep the order of tss.
                TciTsNode node = this.AddTs(-1, false);
                // Each entry is cast to TIsdbtTs, so an element of any other type throws an
                // InvalidCastException partway through loading.
                node.SetTsParams((TIsdbtTs) tss[i]);
                node.TsId = i;
                // Expands the new row so that its child nodes are visible.
                node.ExpandAll();
            }

            // Raised once for the whole load, after all rows are added and before updates resume.
            if (this.TsParamsChanged != null)
                this.TsParamsChanged(this, EventArgs.Empty);

            // Kleuren updaten.

            this.UpdateColors(-1);

            this.treeListView1.ResumeUpdate();

        }


        /// <summary>
        /// Geeft de TmmConfig.TIsdbTmmTsInfo parameters door.
        /// </summary>
        /// 
        /// <param name="TsInfo">Reference to the TmmConfig.TIsdbTmmTsInfo array.</param>

        public void SetTuningInfo(TIsdbTmmTsInfo[] TsInfo)
        {
            // Entries are matched to rows by index, and the loop stops after the last row. With 5
            // entries and 3 rows, only i = 0, 1, 2 are applied. With fewer entries than rows, the
            // remaining rows are left unchanged.
            if (this.treeListView1.Nodes.Count > 0)
            {
                for (int i = 0; i < TsInfo.Length; ++i)
                {
                    ((TciTsNode) this.treeListView1.Nodes[i]).SetTuningInfo( TsInfo[i] );

                    if (i == this.treeListView1.Nodes.Count-1)
                        break;
                }
            }
        }


        /// <summary>
        /// Stelt de Tmm mode in.
        /// </summary>
        /// <param name="mode">Mode.</param>

        public void SetMode(XsIsdbTmm.tIsdbtMode mode)
        {
            // Every TS row receives the same mode. With no rows this does nothing.
            if (this.treeListView1.Nodes.Count > 0)
            {
                for (int i = 0; i < this.treeListView1.Nodes.Count; ++i)
                    ((TciTsNode) this.treeListView1.Nodes[i]).SetMode(mode);
            }
        }


        /// <summary>
        /// Update de kleuren van de TSs wegens toegevoegde/verwijderde TSs.
        /// </summary>
        /// <param name="idx">Index van de toegevoegde/verwijderde TS.</param>

        public void UpdateColors(int idx)
        {
            // A negative index means the last row. With 4 rows, -1 becomes 3; with no rows it
            // becomes 0, and the loop below does not run.
            if (idx < 0)
                idx = (this.treeListView1.Nodes.Count-1 >= 0 ? 
                    this.treeListView1.Nodes.Count-1 : 0);


            // New style objects are made on every call. A single object is shared by all four
            // states of the layer nodes of one parity.
            LidorSystems.IntegralUI.Lists.Style.ListItemColorStyle    oddLayersColorStyle          = new ListItemColorStyle();
            oddLayersColorStyle.BackColor     = Color.FromArgb(152, 204, 152);
            oddLayersColorStyle.FillStyle = LidorSystems.IntegralUI.Style.FillStyle.All;

            LidorSystems.IntegralUI.Lists.Style.ListItemColorStyle    evenLayersColorStyle          = new ListItemColorStyle();
            evenLayersColorStyle.BackColor     = Color.FromArgb(168, 204, 204);
            evenLayersColorStyle.FillStyle = LidorSystems.IntegralUI.Style.FillStyle.All;


            // Only rows from idx on are restyled, because inserting or removing at idx shifts the
            // parity of every later row. Inserting at 2 into 5 rows gives 6 rows and restyles rows
            // 2 to 5, while rows 0 and 1 keep their colours.
            for (int i = idx; i < this.treeListView1.Nodes.Count; ++i)
	        {
                TciTsNode node = (TciTsNode) this.treeListView1.Nodes[i];

                // Parity comes from the absolute row index. Row 0 is even, so the first row always
                // uses the Even styles and its layer node uses the 168,204,204 background.
                if ((i % 2) == 0)
                {
                    node.SetColorStyles(EvenNormalStyle, EvenHoverStyle, 
                        EvenSelectedStyle, EvenFocusedStyle);

                    node.LayersNode.SetColorStyles(evenLayersColorStyle, evenLayersColorStyle, 
                        evenLayersColorStyle, evenLayersColorStyle);
                }
                else
                {
                    node.SetColorStyles(OddNormalStyle, OddHoverStyle, 
                        OddSelectedStyle, OddFocusedStyle);

                    node.LayersNode.SetColorStyles(oddLayersColorStyle, oddLayersColorStyle, 
                        oddLayersColorStyle, oddLayersColorStyle);
                }
            }
        }


        /// <summary>
        /// Voegt een TS toe.
        /// </summary>
        /// <param name="idx">De index van de toe te voegen TS.</param>
        /// <param name="suspend">Als true dan wordt lijst update 
        /// geblokkeerd/vrijgegeven, ander niet.</param>
        /// <returns>Nodeobject van net toegevoegde TS.</returns>
        /// <exception cref="ApplicationException">Indien er reeds 
        /// maximum aantal TS-es gedefinieerd is.</exception>
        public TciTsNode AddTs(int idx, bool suspend)
        {
            // Checked before any change, so at the limit of 14 rows nothing is suspended or added.
            if (this.treeListView1.Nodes.Count >= MaxNumTss)
                throw new ApplicationException("Maximum number of Tss reached");


            // Callers that already hold a suspension pass false, so that suspend and resume stay
            // paired.
            if (suspend)
                this.treeListView1.SuspendUpdate();

            TciTsNode node = new TciTsNode();


            // A negative index appends. The new row's TsId is its position, so the third row
            // appended gets TsId 2.
            if (idx < 0) // Zonder opgegeven index is op het einde toegevoegd.
            {
                this.treeListView1.Nodes.Add(node);
                node.TsId = this.treeListView1.Nodes.Count-1;
            }
            else
            {
                
                // After an insert, every row from idx on moves down by one. Inserting at 1 into
                // rows with TsId 0, 1, 2 renumbers the old 1 and 2 to 2 and 3, and gives the new
                // row 1.
                this.treeListView1.Nodes.Insert(idx, node);

                for (int i = idx; i < this.treeListView1.Nodes.Count; ++i)
	                ((TciTsNode) this.treeListView1.Nodes[i]).TsId = i;
            }

            // For an append, idx is still -1, which UpdateColors treats as the last row, so only
            // the new row is styled.
            this.UpdateColors(idx);

            // Edits inside the row are forwarded by OnTsParamChanged as this control's own
            // TsParamsChanged.
            node.TsParamsChanged += new System.EventHandler(this.OnTsParamChanged);

            if (suspend)
                this.treeListView1.ResumeUpdate();

            return node;
        }


        /// <summary>
        /// Voegt een TS toe.
        /// </summary>
        /// <param name="idx">De index van de toe te voegen TS.</param>
        /// <returns>Nodeobject van net toegevoegde TS.</returns>
        public TciTsNode AddTs(int idx)
        {
            // Suspends and resumes the list around the add.
            return this.AddTs(idx, true);
        }


        /// <summary>
        /// Verwijderd een TS.
        /// </summary>
        /// <param name="ts">Te verwijderen TS.</param>

        public void RemoveTs(TciConfigNode ts)
        {
            LidorSystems.IntegralUI.Lists.TreeListViewNode node;

            // The row to select afterwards is taken before removal: the next row, else the
            // previous one. It is null when the removed row was the only one.
            if ((node = ts.NextNode) == null)
                node = ts.PrevNode;

            this.treeListView1.SuspendUpdate();

            // The index is needed to renumber and restyle the rows that move up.
            int ix = this.treeListView1.Nodes.IndexOf(ts);

            this.treeListView1.Nodes.RemoveAt(ix);

            // Rows after the removed one move up by one. Removing index 1 from TsIds 0, 1, 2, 3
            // turns the old 2 and 3 into 1 and 2.
            for (int i = ix; i < this.treeListView1.Nodes.Count; ++i)
	            ((TciTsNode) this.treeListView1.Nodes[i]).TsId = i;

            this.UpdateColors(ix);

            this.treeListView1.ResumeUpdate();

            // Selection is set after ResumeUpdate, so EnsureVisible works on the list as it now
            // stands.
            this.treeListView1.SelectedNode = node;
            if (this.treeListView1.SelectedNode != null)
                this.treeListView1.SelectedNode.EnsureVisible();

            // The node is disposed only after it has left the list and is no longer needed here.
            if (ts != null)
                ts.Dispose();
        }

        #endregion Methods

        #region ContextMenu Support

        /// <summary>
        /// Context menu TS.
        /// </summary>
        private TciConfigNode ContextMenuTsNode {
            get {return contextMenuTsNode;}
            set {contextMenuTsNode = value;}
        }


        /// <summary>
        /// CreateContextMenu is een abstracte methode van <see 
        /// cref="TciBaseTlvControl"/> en wordt aangeroepen bij het openen van 
        /// het context menu. De toegevoegde ContextMenu Item worden ook 
        /// toegewezen aan het meegegeven ContextMenu.
        /// </summary>
        /// 
        /// <param name="contextMenuStrip">Het meegegeven ContextMenu.</param>
        /// 
        /// <param name="node">Geselecteerde node.</param>

        protected override void 
            CreateContextMenu(System.Windows.Forms.ContextMenuStrip contextMenuStrip, 
                              TciConfigNode node)
        {
            // Cleared first, so an old row is never acted on when the menu opens somewhere else.
            ContextMenuTsNode = null;

            // The menu is rebuilt from scratch on every opening, so its items always match the
            // current row count and node.
            contextMenuStrip.Items.Clear();

            // An exact type check, so the insert items appear only on a TciTsNode itself and only
            // while fewer than 14 rows exist.
            if (node != null && 
                node.GetType() == typeof(TciTsNode) &&
                this.treeListView1.Nodes.Count < MaxNumTss)
            {
                ToolStripMenuItem tmnInsertTsAbove = new ToolStripMenuItem();
                tmnInsertTsAbove.Text = "Insert TS above";
                tmnInsertTsAbove.Click += 
                    new System.EventHandler(this.OnInsertTsAboveClick);
                contextMenuStrip.Items.Add(tmnInsertTsAbove);

                ToolStripMenuItem tmnInsertTsBelow = new ToolStripMenuItem();
                tmnInsertTsBelow.Text = "Insert TS below";
                tmnInsertTsBelow.Click += 
                    new System.EventHandler(this.OnInsertTsBelowClick);
                contextMenuStrip.Items.Add(tmnInsertTsBelow);

            }
            else if (this.treeListView1.Nodes.Count < MaxNumTss)
            {
                // Reached when the node is null or is not a TS row and there is still room. The
                // click handler appends at the end.
                ToolStripMenuItem tmnAddTs = new ToolStripMenuItem();
                tmnAddTs.Text = "Add TS";
                tmnAddTs.Click += new System.EventHandler(this.OnAddTsClick);
                contextMenuStrip.Items.Add(tmnAddTs);
            }
                
            // Offered in every case, even with no rows. The handler asks for confirmation first.
            ToolStripMenuItem tmnClearTss = new ToolStripMenuItem();
            tmnClearTss.Text = "Remove all TS-es";
            tmnClearTss.Click += new System.EventHandler(this.OnClearTssClick);
            contextMenuStrip.Items.Add(tmnClearTss);

            if (node != null && node.GetType() == typeof(TciTsNode))
            {
                // Remembered only in this branch, which is what makes the Remove TS item and the
                // insert items act on this row.
                this.ContextMenuTsNode = node;

                ToolStripMenuItem tmnRemoveTs = new ToolStripMenuItem();
                tmnRemoveTs.Text = "Remove TS";
                tmnRemoveTs.Click += new System.EventHandler(this.OnRemoveTsClick);
                contextMenuStrip.Items.Add(tmnRemoveTs);
            }
        }


        /// <summary>
        /// Verwerkt de Keydown 
        /// </summary>

        protected override bool HandleKeyDown(TciConfigNode node, Keys key)
        {
            // Stays false only for keys not handled here, so the caller can tell whether the key
            // was consumed.
            bool retVal = false;

            if (key == Keys.Insert)
            {
                // With nothing selected, Insert appends a TS and opens its first cell, as the Add
                // TS menu item does.
                if (node == null)
                {
                    if (this.treeListView1.Nodes.Count < MaxNumTss)
                    {
                        TciConfigNode tsNode = this.AddTs(-1);
                        this.treeListView1.OpenSubItem(tsNode.SubItems[0], false);
                        tsNode.ExpandAll();
                        if (this.TsParamsChanged != null)
                            this.TsParamsChanged(this, EventArgs.Empty);
                    }
                }
                else if (node.GetType() == typeof(TciTsNode) &&
                         this.treeListView1.Nodes.Count < MaxNumTss)
                {
                    // The new TS is appended at the end, the same as with no node selected.
                    TciConfigNode tsNode = this.AddTs(-1);
                    this.treeListView1.OpenSubItem(tsNode.SubItems[0], false);
                    tsNode.ExpandAll();
                    if (this.TsParamsChanged != null)
                        this.TsParamsChanged(this, EventArgs.Empty);
                }
                // A TS holds at most three layers (A, B, C), as SetLayerConfigs takes no more.
                else if (node.GetType() == typeof(TciLayerCollectionNode) && node.Nodes.Count < 3)
                {
                    // A new layer is appended to the selected collection, and its first cell is
                    // opened for editing.
                    TciConfigNode layerNode = ((TciLayerCollectionNode) node).AddLayer(-1);
                    this.treeListView1.OpenSubItem(layerNode.SubItems[0], false);

                    if (this.TsParamsChanged != null)
                        this.TsParamsChanged(this, EventArgs.Empty);
                }
                else if (node.GetType() == typeof(TciLayerNode) && node.Parent.Nodes.Count < 3)
                {
                    // Insert on a layer row adds a sibling through the collection node that holds
                    // it.
                    TciLayerCollectionNode tmp = 
                        (TciLayerCollectionNode) node.Parent;

                    // The new layer is appended at the end of the parent collection.
                    TciConfigNode layerNode = tmp.AddLayer(-1);
                    this.treeListView1.OpenSubItem(layerNode.SubItems[0], false);

                    if (this.TsParamsChanged != null)
                        this.TsParamsChanged(this, EventArgs.Empty);
                }

                // The key counts as handled even when no branch added anything, for example at 14
                // rows.
                retVal = true;
            }
            else if (key == Keys.Delete)
            {
                // Delete removes TS rows and layer rows. Other node types are consumed without any
                // change.
                if (node != null)
                {
                    if (node.GetType() == typeof(TciTsNode))
                    {
                        this.RemoveTs((TciTsNode)node);
                        if (this.TsParamsChanged != null)
                            this.TsParamsChanged(this, EventArgs.Empty);
                    }
                    else if (node.GetType() == typeof(TciLayerNode))
                    {
                        ((TciLayerCollectionNode)node.Parent).RemoveLayer((TciLayerNode) node);

                        if (this.TsParamsChanged != null)
                            this.TsParamsChanged(this, EventArgs.Empty);
                    }
                }
                retVal = true;
            }
            else if (key == Keys.Add)
            {
                // Keys.Add, Subtract and Multiply are the numeric keypad plus, minus and star
                // keys. They expand, collapse and fully expand the node.
                if (node != null)
                    node.Expand();
                retVal = true;
            }
            else if (key == Keys.Subtract)
            {
                if (node != null)
                    node.Collapse();
                retVal = true;
            }
            else if (key == Keys.Multiply)
            {
                if (node != null)
                    node.ExpandAll();
                retVal = true;
            }

            // False is returned only for keys other than Insert, Delete and the three keypad keys.
            return retVal;
        }


        /// <summary>
        /// Re-raises a row's change with this control as the sender, keeping the row's event
        /// arguments.
        /// </summary>
        private void OnTsParamChanged(object sender, System.EventArgs e)
        {
            if (this.TsParamsChanged != null)
                this.TsParamsChanged(this, e);
        }


        /// <summary>
        /// Appends a TS, opens its TS cell and expands it, then reports the change.
        /// </summary>
        private void OnAddTsClick(object sender, System.EventArgs e)
        {
            TciConfigNode node = this.AddTs(-1);
            this.treeListView1.OpenSubItem(node.SubItems[0], false);
            node.ExpandAll();

            if (this.TsParamsChanged != null)
                this.TsParamsChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// AddTs at the remembered row's index puts the new row there and pushes the remembered row
        /// one place down.
        /// </summary>
        private void OnInsertTsAboveClick(object sender, System.EventArgs e)
        {
                TciConfigNode node;
                int idx = this.treeListView1.Nodes.IndexOf( this.ContextMenuTsNode );

                node = this.AddTs(idx);

                this.treeListView1.OpenSubItem(node.SubItems[0], false);
                node.ExpandAll();

                if (this.TsParamsChanged != null)
                    this.TsParamsChanged(this, EventArgs.Empty);
        }


        /// <summary>
        /// Inserting at one past the remembered row's index places the new row directly after it.
        /// </summary>
        private void OnInsertTsBelowClick(object sender, System.EventArgs e)
        {
                TciConfigNode node;
                int idx = this.treeListView1.Nodes.IndexOf( this.ContextMenuTsNode );

                node = this.AddTs(idx + 1);

                this.treeListView1.OpenSubItem(node.SubItems[0], false);
                node.ExpandAll();

                if (this.TsParamsChanged != null)
                    this.TsParamsChanged(this, EventArgs.Empty);
        }
        /// <summary>
        /// Acts on the row stored when the menu opened, not on the current selection.
        /// </summary>
        private void OnRemoveTsClick(object sender, System.EventArgs e)
        {
            this.RemoveTs(this.ContextMenuTsNode);

            if (this.TsParamsChanged != null)
                this.TsParamsChanged(this, EventArgs.Empty);
        }


        private void OnClearTssClick(object sender, System.EventArgs e)
        {
            // MessageBoxDefaultButton.Button2 makes No the default, so pressing Enter does not
            // clear the list.
            if (MessageBox.Show(
                "Are you sure you want to remove all items?",
                "Confirm Remove",
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button2) == DialogResult.Yes)
            {

                this.treeListView1.SuspendUpdate();

                // Same clearing loop as in SetTsConfig, with each removed row disposed. No rows
                // are added back afterwards.
                if (this.treeListView1.Nodes.Count > 0)
                {
                    LidorSystems.IntegralUI.Lists.TreeListViewNode node;

                    do
                    {
                        node = this.treeListView1.Nodes[0];
                        this.treeListView1.Nodes.RemoveAt(0);
                        if (node != null)
                            node.Dispose();
                    }
                    while (this.treeListView1.Nodes.Count > 0);
                }

                // Raised while updates are still suspended, before ResumeUpdate.
                if (this.TsParamsChanged != null)
                    this.TsParamsChanged(this, EventArgs.Empty);
                

                this.treeListView1.ResumeUpdate();

            }
        }

        #endregion ContextMenu Support

        #region Methods (active when user clicks on buttons)

        /// <summary>
        /// Als een user control in een window TciWindowForm wordt geladen dan kan
        /// die ook deze functies gebruiken om van TS toe te voegen, verwijderen, etc.
        /// </summary>

        public void AddItem()
        {
            // Uses the selected node, which may be null, a TS row or a child node. InsertItem
            // decides what to do.
            this.InsertItem(this.treeListView1.SelectedNode as TciConfigNode);
        }


        /// <summary>
        /// Only TS rows are removed here; any other node type is ignored. The button states are
        /// refreshed in every case.
        /// </summary>
        private void RemoveItem(TciConfigNode node)
        {
            if (node != null)
            {
                if (node.GetType() == typeof(TciTsNode))
                {
                    this.RemoveTs(node as TciTsNode);
                    if (this.TsParamsChanged != null)
                        this.TsParamsChanged(this, EventArgs.Empty);
                }
            }

            this.DetermineControlsToEnable();
        }


        /// <summary>
        /// Als een user control in een window TciWindowForm wordt geladen dan kan
        /// die ook deze functies gebruiken om van TS toe te voegen, verwijderen, etc.
        /// </summary>

        public void RemoveItem()
        {
            this.RemoveItem(this.treeListView1.SelectedNode as TciConfigNode);
        }

        #endregion Methods

        #region Methods (used by methods which are called when user clicks on buttons)

        private void MoveUpItem(TciConfigNode node)
        {
            // IndexOf searches only the top-level rows. For a child node or null it returns -1,
            // and nothing happens.
            int n = this.treeListView1.Nodes.IndexOf(node);

            // The first row cannot move up, so at least index 1 is required.
            if (n >= 1)
            {
                this.treeListView1.SuspendUpdate();

                TciConfigNode node2, node1;

                node1 = (TciConfigNode) this.treeListView1.Nodes[n];
                node2 = (TciConfigNode) this.treeListView1.Nodes[n-1];

                // The check states are read before the swap and written back after it, so each
                // node keeps its own state.
                bool b1 = node1.Checked;
                bool b2 = node2.Checked;

                // After the swap, node1 sits at n-1 and node2 at n. With n = 2, node2 at even
                // index 2 gets the Even styles and node1 at odd index 1 gets the Odd styles.
                if ((n % 2) == 0)
                {
                    node2.SetColorStyles(EvenNormalStyle, EvenHoverStyle, 
                                         EvenSelectedStyle, EvenFocusedStyle);
                    node1.SetColorStyles(OddNormalStyle, OddHoverStyle, 
                                         OddSelectedStyle, OddFocusedStyle);
                }
                else
                {
                    node1.SetColorStyles(EvenNormalStyle, EvenHoverStyle, 
                                         EvenSelectedStyle, EvenFocusedStyle);
                    node2.SetColorStyles(OddNormalStyle, OddHoverStyle, 
                                         OddSelectedStyle, OddFocusedStyle);
                }


                // The higher index is removed first so that n-1 still points at node2. With n = 3,
                // index 3 (node1) and then index 2 (node2) are removed, and they are reinserted as
                // node1 at 2 and node2 at 3.
                this.treeListView1.Nodes.RemoveAt(n);
                this.treeListView1.Nodes.RemoveAt(n-1);
                this.treeListView1.Nodes.Insert(n-1, node1);
                this.treeListView1.Nodes.Insert(n, node2);

                node1.Checked = b1;
                node2.Checked = b2;
                // The TsIds follow the new positions, as after AddTs and RemoveTs.
                ((TciTsNode) node1).TsId = n-1;
                ((TciTsNode) node2).TsId = n;

                this.treeListView1.Focus();
                this.treeListView1.ResumeUpdate();
                // The node that was passed in stays selected at its new position.
                this.treeListView1.SelectedNode = node;
                if (this.treeListView1.SelectedNode != null)
                    this.treeListView1.SelectedNode.EnsureVisible();
            }
        }


        /// <summary>
        /// Als een user control in een window TciWindowForm wordt geladen dan kan
        /// die ook deze functies gebruiken om van TS toe te voegen, verwijderen, etc.
        /// </summary>

        public void MoveUpItem()
        {
            this.MoveUpItem(this.treeListView1.SelectedNode as TciConfigNode);
        }


        private void MoveDownItem(TciConfigNode node)
        {
            // As with MoveUpItem, -1 from IndexOf means the node is not a top-level row.
            int n = this.treeListView1.Nodes.IndexOf(node);

            // The last row cannot move down.
            if (n >= 0 && n < (this.treeListView1.Nodes.Count-1))
            {
                this.treeListView1.SuspendUpdate();

                TciConfigNode node1, node2;

                // node1 is the row below and node2 the moved row. After the swap, node1 sits at n
                // and node2 at n+1.
                node1 = (TciConfigNode) this.treeListView1.Nodes[n+1];
                node2 = (TciConfigNode) this.treeListView1.Nodes[n];

                bool b1 = node1.Checked;
                bool b2 = node2.Checked;

                // With n even, node1 takes even index n and node2 takes odd index n+1. With n odd,
                // the styles are reversed.
                if ((n % 2) == 0)
                {
                    node1.SetColorStyles(EvenNormalStyle, EvenHoverStyle, 
                                         EvenSelectedStyle, EvenFocusedStyle);
                    node2.SetColorStyles(OddNormalStyle, OddHoverStyle, 
                                         OddSelectedStyle, OddFocusedStyle);
                }
                else
                {
                    node2.SetColorStyles(EvenNormalStyle, EvenHoverStyle, 
                                         EvenSelectedStyle, EvenFocusedStyle);
                    node1.SetColorStyles(OddNormalStyle, OddHoverStyle, 
                                         OddSelectedStyle, OddFocusedStyle);
                }

                // As in MoveUpItem, the higher index is removed first, so index n still holds
                // node2 when it is removed.
                this.treeListView1.Nodes.RemoveAt(n+1);
                this.treeListView1.Nodes.RemoveAt(n);
                this.treeListView1.Nodes.Insert(n, node1);
                this.treeListView1.Nodes.Insert(n+1, node2);

                node1.Checked = b1;
                node2.Checked = b2;
                ((TciTsNode) node1).TsId = n;
                ((TciTsNode) node2).TsId = n+1;

                this.treeListView1.Focus();
                this.treeListView1.ResumeUpdate();
                this.treeListView1.SelectedNode = node;
                if (this.treeListView1.SelectedNode != null)
                    this.treeListView1.SelectedNode.EnsureVisible();
            }
        }


        /// <summary>
        /// Als een user control in een window TciWindowForm wordt geladen dan kan
        /// die ook deze functies gebruiken om van TS toe te voegen, verwijderen, etc.
        /// </summary>

        public void MoveDownItem()
        {
            this.MoveDownItem(this.treeListView1.SelectedNode as TciConfigNode);
        }


        /// <summary>
        /// Als een user control in een window TciWindowForm wordt geladen dan kan
        /// die ook deze functies gebruiken om van TS toe te voegen, verwijderen, etc.
        /// </summary>

        public void SortItems()
        {
            this.SortTss(this.treeListView1.SelectedNode as TciConfigNode);
        }


        /// <summary>
        /// DetermineControlsToEnable is een overrided methode van 
        /// <see cref="TciBaseTlvControl"/>. Deze wordt aangeroepen als het 
        /// event SelectedItemsChanged is getriggered, zodat de user control 
        /// (DataForm) en ook DataForm daarvan op de hoogte is.
        /// </summary>

        protected override void DetermineControlsToEnable()
        {
            // The button states depend only on the current selection.
            TciConfigNode node = this.treeListView1.SelectedNode as TciConfigNode;
            bool moveDown, moveUp;
            bool remove;

			// Remove is enabled only for a TS row. Move up and move down are enabled only when
			// that row has a neighbour on that side. Insert and sort are always enabled.
			if (node != null && node.GetType() == typeof(TciTsNode))
            {
                remove = true;
				moveDown = node.NextNode != null;
				moveUp = node.PrevNode != null;
            }
            else
            {
				moveDown = false;
				moveUp = false;
				remove = false;
            }

            if (this.EnableControls != null)
				this.EnableControls(true,				// insertItem
                                    remove,				// removeItem
                                    moveUp,				// moveUpItem
                                    moveDown,			// moveDownItem
									true);				// sortItems
        }


        /// <summary>
        /// With a TS row selected, the new TS goes in at that row's index, above it. Otherwise,
        /// including a child node or no selection, it is appended at the end.
        /// </summary>
        private void InsertItem(TciConfigNode node)
		{
			TciConfigNode tsNode;

			if (node != null && node.GetType() == typeof(TciTsNode))
			{
                int n = this.treeListView1.Nodes.IndexOf(node);
                tsNode = this.AddTs(n);

                this.treeListView1.OpenSubItem(tsNode.SubItems[0], false);
                if (this.TsParamsChanged != null)
					this.TsParamsChanged(this, EventArgs.Empty);
			}
			else
			{
				tsNode = this.AddTs(-1);
				if (this.TsParamsChanged != null)
					this.TsParamsChanged(this, EventArgs.Empty);

                this.treeListView1.OpenSubItem(tsNode.SubItems[0], false);
			}

			// Refreshes the button states, since adding a row can give the selected row a
			// neighbour.
			this.DetermineControlsToEnable();
		}


		/// <summary>
		/// An adjacent-swap bubble sort over the top-level rows, ordered by CompareTo. With at most
		/// 14 rows, the quadratic cost stays small.
		/// </summary>
		private void SortTss(TciConfigNode node)
		{
                this.treeListView1.SuspendUpdate();

                // Each outer pass moves the largest row in 0..i to position i. For [C, A, B], pass
                // i=2 gives [A, C, B] and then [A, B, C], and pass i=1 makes no swap.
                for (int i = this.treeListView1.Nodes.Count-1; i >= 0; --i)
                {
                    for (int j = 1; j <= i; ++j)
                    {
			            TciConfigNode node1 = (TciConfigNode) this.treeListView1.Nodes[j];
                        TciConfigNode node2 = (TciConfigNode) this.treeListView1.Nodes[j-1];

                        bool b1 = node1.Checked;
                        bool b2 = node2.Checked;

                        // Only a strictly greater left neighbour is swapped, so rows that compare
                        // equal keep their order.
                        if (node2.CompareTo(node1) > 0)
                        {
                            // The same swap pattern as in MoveUpItem is used: the higher index is
                            // removed first, and the check states are restored afterwards.
                            this.treeListView1.Nodes.RemoveAt(j);
                            this.treeListView1.Nodes.RemoveAt(j-1);
                            this.treeListView1.Nodes.Insert(j-1, node1);
                            this.treeListView1.Nodes.Insert(j, node2);

                            node1.Checked = b1;
                            node2.Checked = b2;
                        }
                    }
                }

                // Kleuren updaten.

                this.UpdateColors(0);

                
                // The selection passed in is restored at its sorted position and scrolled into
                // view.
                this.treeListView1.Focus();
                this.treeListView1.ResumeUpdate();
                this.treeListView1.SelectedNode = node;
                if (this.treeListView1.SelectedNode != null)
                    this.treeListView1.SelectedNode.EnsureVisible();
		}

		#endregion Methods (used by methods which are called when user clicks on buttons)
    }
}
