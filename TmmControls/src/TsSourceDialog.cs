/*
 * Edits one TS's source in a modal form. SetTsParams loads a copy of the TS and shows its
 * settings. FillList scans the chosen file with TsFileScan and merges the layers' PIDs into the A,
 * B and C check columns. GetTsParams writes the form's values and the checked PIDs back into the
 * copy, so it needs SetTsParams to have run first. Picking a file, leaving the file box with a new
 * name, or changing the rate rescans the file, carrying over the PIDs checked so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using TmmConfig;
using TsUtils;

namespace TmmControls
{
    /// <summary>
    /// Picks a TS's source file, its rate and TMCC, and gives the file's PIDs to layers A, B and C.
    /// </summary>
    public class TsSourceDialog : Form
    {
        private Label fileLabel;
        private TextBox fileTextBox;
        private Button browseButton;
        private Label rateLabel;
        private NumericUpDown rateUpDown;
        private CheckBox hasTmccCheckBox;
        private CheckBox useTmccCheckBox;
        private LayerSelection layerSelection;
        private Button addButton;
        private Button moveUpButton;
        private Button moveDownButton;
        private Button sortButton;
        private Button okButton;
        private Button cancelButton;

        /// <summary>
        /// Null until SetTsParams has made its copy; OnRateChanged rescans only when this is set.
        /// </summary>
        private TIsdbtTs m_Ts;
        /// <summary>
        /// The file name FillList last used, kept even when its scan failed, so OnFileLeave does
        /// not rescan or repeat the error while the name is unchanged.
        /// </summary>
        private string m_ScannedFile = "";

        public TsSourceDialog(string title)
        {
            InitializeComponent();
            Text = title;
            layerSelection.EnableControls = OnEnableControls;
        }

        /// <summary>
        /// Keeps a copy of the TS, with layers of its own, and lists its file's PIDs and those
        /// that its layers hold, each layer's in the column of its letter.
        /// </summary>
        public void SetTsParams(TIsdbtTs ts)
        {
            // Cleared first so that setting rateUpDown.Value below, which raises ValueChanged,
            // does not start a scan with the old copy's checked PIDs.
            m_Ts = null;
            // The cast throws InvalidCastException if the source is not a TTsInFile.
            fileTextBox.Text = ((TTsInFile)ts.Source).TsFile;
            rateUpDown.Value = ts.Source.TsRate;
            hasTmccCheckBox.Checked = ts.Source.HasTmcc;
            useTmccCheckBox.Checked = ts.UseTmcc;
            m_Ts = new TIsdbtTs(ts);
            List<int>[] pids = { new List<int>(), new List<int>(), new List<int>() };
            for (int i = 0; i < m_Ts.Layers.Length; i++)
            {
                // Each layer in the copy is replaced by a new TLayerParams of the same layer,
                // filled from the original layer by op_Assign.
                m_Ts.Layers[i] = new TLayerParams(ts.Layers[i].Layer);
                m_Ts.Layers[i].op_Assign(ts.Layers[i]);
                // The layer's value picks the list, and FillList reads lists 0, 1 and 2 as the A,
                // B and C columns.
                pids[(int)ts.Layers[i].Layer].AddRange(ts.Layers[i].Pids);
            }
            FillList(pids);
        }

        /// <summary>
        /// The copy with the chosen source, TMCC use and each layer's checked PIDs.
        /// </summary>
        public TIsdbtTs GetTsParams()
        {
            // Throws NullReferenceException on the next line if SetTsParams never ran.
            List<int>[] pids = CheckedPids();
            m_Ts.Source = new TTsInFile(fileTextBox.Text, (int)rateUpDown.Value, hasTmccCheckBox.Checked);
            m_Ts.UseTmcc = useTmccCheckBox.Checked;
            for (int i = 0; i < m_Ts.Layers.Length; i++)
                m_Ts.Layers[i].Pids = pids[(int)m_Ts.Layers[i].Layer];
            return m_Ts;
        }

        private List<int>[] CheckedPids()
        {
            List<int>[] pids = new List<int>[] { new List<int>(), new List<int>(), new List<int>() };
            foreach (LayerSelInfo row in layerSelection.GetLayerSelection())
            {
                // Rows with a negative PID, which are the service rows from TsFileScan, are
                // skipped; a PID that appears on several rows is added once per layer.
                bool[] layers = { row.A, row.B, row.C };
                for (int i = 0; i < 3; i++)
                    if (row.Pid >= 0 && layers[i] && !pids[i].Contains(row.Pid))
                        pids[i].Add(row.Pid);
            }
            return pids;
        }

        private void FillList(List<int>[] pids)
        {
            List<LayerSelInfo> rows = new List<LayerSelInfo>();
            m_ScannedFile = fileTextBox.Text;
            if (m_ScannedFile != "")
            {
                try
                {
                    rows = TsFileScan.Scan(m_ScannedFile, (int)rateUpDown.Value);
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
                {
                    // Only I/O, access and argument errors are shown here, and the list then holds
                    // just the layers' PIDs; other exceptions propagate.
                    MessageBox.Show(this, "Can't read " + m_ScannedFile + ":\n" + ex.Message, "Source Selection",
                                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            List<int> listed = new List<int>();
            foreach (LayerSelInfo row in rows)
            {
                row.A = pids[0].Contains(row.Pid);
                row.B = pids[1].Contains(row.Pid);
                row.C = pids[2].Contains(row.Pid);
                listed.Add(row.Pid);
            }
            // PIDs held by a layer but not found in the file still get a row, and only one row
            // even if several layers hold them: PID 300 held only by B and C gives one row with B
            // and C checked.
            foreach (List<int> layerPids in pids)
            {
                foreach (int pid in layerPids)
                {
                    if (listed.Contains(pid))
                        continue;
                    LayerSelInfo row = new LayerSelInfo();
                    row.Pid = pid;
                    row.A = pids[0].Contains(pid);
                    row.B = pids[1].Contains(pid);
                    row.C = pids[2].Contains(pid);
                    rows.Add(row);
                    listed.Add(pid);
                }
            }
            layerSelection.SetLayerSelection(rows);
        }

        private void OnEnableControls(bool insertItem, bool removeItem, bool moveUpItem, bool moveDownItem, bool sortItems)
        {
            addButton.Enabled = insertItem;
            moveUpButton.Enabled = moveUpItem;
            moveDownButton.Enabled = moveDownItem;
            sortButton.Enabled = sortItems;
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "TS files (*.ts)|*.ts|All files (*.*)|*.*";
                dialog.FileName = fileTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    fileTextBox.Text = dialog.FileName;
                    // Rescanning with the PIDs checked now keeps the user's choices: PIDs the new
                    // file also has stay checked, and the rest appear as extra rows.
                    FillList(CheckedPids());
                }
            }
        }

        private void OnFileLeave(object sender, EventArgs e)
        {
            // Only a changed name triggers a rescan, so tabbing through the box does not reread
            // the file.
            if (fileTextBox.Text != m_ScannedFile)
                FillList(CheckedPids());
        }

        private void OnRateChanged(object sender, EventArgs e)
        {
            // The rates in the list depend on the TS rate, so a new rate triggers a rescan.
            if (m_Ts != null)
                FillList(CheckedPids());
        }

        /// <summary>
        /// The rate box allows values from 0 to int.MaxValue, so the (int) casts of its value
        /// always fit; OK and Cancel close the form through their DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileLabel = new Label();
            this.fileTextBox = new TextBox();
            this.browseButton = new Button();
            this.rateLabel = new Label();
            this.rateUpDown = new NumericUpDown();
            this.hasTmccCheckBox = new CheckBox();
            this.useTmccCheckBox = new CheckBox();
            this.layerSelection = new LayerSelection();
            this.addButton = new Button();
            this.moveUpButton = new Button();
            this.moveDownButton = new Button();
            this.sortButton = new Button();
            this.okButton = new Button();
            this.cancelButton = new Button();
            ((System.ComponentModel.ISupportInitialize)(this.rateUpDown)).BeginInit();
            this.SuspendLayout();
            //
            // fileLabel
            //
            this.fileLabel.Location = new System.Drawing.Point(12, 15);
            this.fileLabel.Size = new System.Drawing.Size(90, 20);
            this.fileLabel.Text = "TS file:";
            //
            // fileTextBox
            //
            this.fileTextBox.Name = "fileTextBox";
            this.fileTextBox.Location = new System.Drawing.Point(108, 12);
            this.fileTextBox.Size = new System.Drawing.Size(430, 20);
            this.fileTextBox.Leave += new EventHandler(this.OnFileLeave);
            //
            // browseButton
            //
            this.browseButton.Location = new System.Drawing.Point(546, 10);
            this.browseButton.Size = new System.Drawing.Size(90, 23);
            this.browseButton.Text = "Browse...";
            this.browseButton.Click += new EventHandler(this.OnBrowseClick);
            //
            // rateLabel
            //
            this.rateLabel.Location = new System.Drawing.Point(12, 45);
            this.rateLabel.Size = new System.Drawing.Size(90, 20);
            this.rateLabel.Text = "TS rate (bps):";
            //
            // rateUpDown
            //
            this.rateUpDown.Name = "rateUpDown";
            this.rateUpDown.Location = new System.Drawing.Point(108, 42);
            this.rateUpDown.Size = new System.Drawing.Size(130, 20);
            this.rateUpDown.Maximum = int.MaxValue;
            this.rateUpDown.ThousandsSeparator = true;
            this.rateUpDown.ValueChanged += new EventHandler(this.OnRateChanged);
            //
            // hasTmccCheckBox
            //
            this.hasTmccCheckBox.Name = "hasTmccCheckBox";
            this.hasTmccCheckBox.Location = new System.Drawing.Point(260, 42);
            this.hasTmccCheckBox.Size = new System.Drawing.Size(100, 22);
            this.hasTmccCheckBox.Text = "Has TMCC";
            //
            // useTmccCheckBox
            //
            this.useTmccCheckBox.Name = "useTmccCheckBox";
            this.useTmccCheckBox.Location = new System.Drawing.Point(370, 42);
            this.useTmccCheckBox.Size = new System.Drawing.Size(100, 22);
            this.useTmccCheckBox.Text = "Use TMCC";
            //
            // layerSelection
            //
            this.layerSelection.Name = "layerSelection";
            this.layerSelection.Location = new System.Drawing.Point(12, 75);
            this.layerSelection.Size = new System.Drawing.Size(526, 340);
            //
            // addButton, moveUpButton, moveDownButton, sortButton
            //
            this.addButton.Location = new System.Drawing.Point(546, 75);
            this.addButton.Size = new System.Drawing.Size(90, 23);
            this.addButton.Text = "Add";
            this.addButton.Click += (sender, e) => this.layerSelection.AddItem();
            this.moveUpButton.Location = new System.Drawing.Point(546, 104);
            this.moveUpButton.Size = new System.Drawing.Size(90, 23);
            this.moveUpButton.Text = "Move up";
            this.moveUpButton.Enabled = false;
            this.moveUpButton.Click += (sender, e) => this.layerSelection.MoveUpItem();
            this.moveDownButton.Location = new System.Drawing.Point(546, 133);
            this.moveDownButton.Size = new System.Drawing.Size(90, 23);
            this.moveDownButton.Text = "Move down";
            this.moveDownButton.Enabled = false;
            this.moveDownButton.Click += (sender, e) => this.layerSelection.MoveDownItem();
            this.sortButton.Location = new System.Drawing.Point(546, 162);
            this.sortButton.Size = new System.Drawing.Size(90, 23);
            this.sortButton.Text = "Sort";
            this.sortButton.Click += (sender, e) => this.layerSelection.SortItems();
            //
            // okButton
            //
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(450, 426);
            this.okButton.Size = new System.Drawing.Size(90, 23);
            this.okButton.Text = "OK";
            //
            // cancelButton
            //
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Location = new System.Drawing.Point(546, 426);
            this.cancelButton.Size = new System.Drawing.Size(90, 23);
            this.cancelButton.Text = "Cancel";
            //
            // TsSourceDialog
            //
            this.AcceptButton = this.okButton;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(648, 461);
            this.Controls.AddRange(new Control[] {
                this.fileLabel, this.fileTextBox, this.browseButton, this.rateLabel, this.rateUpDown,
                this.hasTmccCheckBox, this.useTmccCheckBox, this.layerSelection, this.addButton,
                this.moveUpButton, this.moveDownButton, this.sortButton, this.okButton, this.cancelButton });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            ((System.ComponentModel.ISupportInitialize)(this.rateUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
