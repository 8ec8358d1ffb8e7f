/*
 * A Windows Forms window that edits one ISDB-Tmm configuration: a mode and a guard interval in two
 * combo boxes, plus a TS table held by a TsParams control, read from and written to XML.
 * m_ModParams is the shared state. SetDefaults or OpenFile replaces it, ShowConfig pushes it into
 * the controls, and the change handlers write edits back into it before recomputing each TS's
 * tuning info. m_FileName decides whether Save asks for a name and what the title shows.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using TmmConfig;
using TmmControls;
using XsIsdbTmm;

namespace TmmXpress
{
    /// <summary>
    /// The main window: the ISDB-Tmm settings and the TS table of one configuration, kept in an
    /// XML file.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        private MenuStrip menuStrip1;
        private ToolStripMenuItem fileMenuItem;
        private ToolStripMenuItem openMenuItem;
        private ToolStripMenuItem saveMenuItem;
        private ToolStripMenuItem saveAsMenuItem;
        private ToolStripMenuItem exitMenuItem;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripMenuItem aboutMenuItem;
        private Panel settingsPanel;
        private Label modeLabel;
        private ComboBox modeComboBox;
        private Label guardLabel;
        private ComboBox guardComboBox;
        private Panel buttonPanel;
        private Button insertButton;
        private Button removeButton;
        private Button moveUpButton;
        private Button moveDownButton;
        private Button sortButton;
        private TsParams tsParams;
        private AboutDialog aboutDialog;

        /// <summary>
        /// Built once for the type and shared by OpenFile and SaveFile.
        /// </summary>
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(ModulationParameters));

        /// <summary>
        /// Never null after the constructor, because SetDefaults runs before any file is read.
        /// </summary>
        private TModParams m_ModParams;
        /// <summary>
        /// An empty name means no file yet: Save then goes through Save As, and the title shows the
        /// bare program name.
        /// </summary>
        private string m_FileName = "";
        /// <summary>
        /// Set while ShowConfig fills the combo boxes, so the SelectedIndexChanged handlers return
        /// instead of writing the values back.
        /// </summary>
        private bool m_Showing;

        public MainForm(string configFile)
        {
            InitializeComponent();
            tsParams.EnableControls = OnEnableControls;
            // Defaults come first, so a file that fails to open still leaves a complete
            // configuration for ShowConfig to show.
            SetDefaults();
            if (!string.IsNullOrEmpty(configFile))
                OpenFile(configFile);
            ShowConfig();
        }

        private void SetDefaults()
        {
            m_ModParams = new TModParams();
            m_ModParams.IsdbTmmParams = new TIsdbTmmParams();
            m_ModParams.IsdbTmmParams.SetDefault();
            m_FileName = "";
        }

        /// <summary>
        /// Reads the file; one that can't be read shows an error, leaves the configuration as it
        /// was and gives false.
        /// </summary>
        private bool OpenFile(string fileName)
        {
            try
            {
                // The file is parsed into a new object, so a failure part way leaves m_ModParams
                // and m_FileName as they were.
                TModParams modParams = new TModParams();
                using (StreamReader reader = new StreamReader(fileName))
                    modParams.FromXmlParams((ModulationParameters)Serializer.Deserialize(reader));
                // ShowConfig and UpdateTuningInfo read IsdbTmmParams without a null check, so a
                // file without it gets defaults.
                if (modParams.IsdbTmmParams == null)
                {
                    modParams.IsdbTmmParams = new TIsdbTmmParams();
                    modParams.IsdbTmmParams.SetDefault();
                }
                m_ModParams = modParams;
                m_FileName = fileName;
                return true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException ||
                                       ex is InvalidOperationException || ex is ArgumentException)
            {
                // XmlSerializer wraps parse errors in an InvalidOperationException, so the inner
                // message carries the actual cause.
                MessageBox.Show(this, "Can't read " + fileName + ":\n" + (ex.InnerException ?? ex).Message, "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private void SaveFile(string fileName)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(fileName))
                    Serializer.Serialize(writer, m_ModParams.ToXmlParams());
                // The name is kept only after the write succeeded, so a failed Save As leaves the
                // old name and title.
                m_FileName = fileName;
                ShowTitle();
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                MessageBox.Show(this, "Can't write " + fileName + ":\n" + ex.Message, "Error",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ShowConfig()
        {
            TIsdbTmmParams isdbTmm = m_ModParams.IsdbTmmParams;
            m_Showing = true;
            // The enum value is used as the item index, so the enum order must match the items
            // added in InitializeComponent.
            modeComboBox.SelectedIndex = (int)isdbTmm.Mode;
            guardComboBox.SelectedIndex = (int)isdbTmm.GuardItv;
            m_Showing = false;
            try
            {
                // On an error the message is shown and the rest still runs, so the mode, tuning
                // info and title are shown anyway.
                tsParams.SetTsConfig(isdbTmm.Tss);
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This runs after SetTsConfig, so the rows just made also get the mode.
            tsParams.SetMode(isdbTmm.Mode);
            UpdateTuningInfo();
            ShowTitle();
        }

        private void ShowTitle()
        {
            Text = m_FileName == "" ? "TmmXpress" : "TmmXpress - " + Path.GetFileName(m_FileName);
        }

        /// <summary>
        /// The frequency, sub channel and layer bit rates of each TS, from the configuration.
        /// </summary>
        private void UpdateTuningInfo()
        {
            TIsdbTmmParams isdbTmm = m_ModParams.IsdbTmmParams;
            // An enum value of 0 gives 6 MHz, 1 gives 7 and 2 gives 8.
            double bandwidth = 6 + (int)isdbTmm.Bandwidth;
            // Index 0 gives 1/4, 1 gives 1/8, 2 gives 1/16 and 3 gives 1/32, the same order as the
            // guard combo box.
            double guard = 1.0 / (4 << (int)isdbTmm.GuardItv);
            // Indexed by the layer's modulation value and its code rate value respectively.
            int[] bitsPerCarrier = { 2, 2, 4, 6 };
            double[] codeRates = { 1.0 / 2, 2.0 / 3, 3.0 / 4, 5.0 / 6, 7.0 / 8 };
            int total = 0;
            foreach (TIsdbtTs ts in isdbTmm.Tss)
                total += NumSegments(ts);
            int before = 0;

            TIsdbTmmTsInfo[] tsInfo = new TIsdbTmmTsInfo[isdbTmm.Tss.Count];
            for (int i = 0; i < tsInfo.Length; i++)
            {
                TIsdbtTs ts = (TIsdbtTs)isdbTmm.Tss[i];
                TIsdbTmmTsInfo info = new TIsdbTmmTsInfo();
                info.NumSegments = NumSegments(ts);
                // Layer rows can be removed and added, so there may be fewer or more than three.
                info.Layers = new TIsdbTmmLayerInfo[Math.Min(ts.Layers.Length, info.Layers.Length)];
                // This is the centre of this TS relative to the centre of all TSs, in segments.
                // For TSs of 13 and 1 segments the total is 14, so the first gets 0 + 6.5 - 7 =
                // -0.5 and the second gets 13 + 0.5 - 7 = 6.5.
                double offset = before + info.NumSegments / 2.0 - total / 2.0;
                // Each segment is bandwidth/14 MHz wide, so at 6 MHz an offset of -0.5 moves the
                // frequency by about -0.214.
                info.TuningFreqMHz = m_ModParams.IqOutput.OutpRfChannel + offset * bandwidth / 14;
                // This allows three sub channels per segment. Math.Round rounds halves to even, so
                // -1.5 gives -2 and 19.5 gives 20.
                info.SubChannel = (int)Math.Round(isdbTmm.SubChannel + 3 * offset);
                for (int j = 0; j < info.Layers.Length; j++)
                {
                    TLayerParams layer = ts.Layers[j];
                    // The data bits per symbol (segments × 96 × bits per carrier × code rate) are
                    // scaled by 188/204. They are then divided by the symbol time, which is 252 µs
                    // scaled by 6/bandwidth and stretched by the guard interval. For example, 13
                    // segments of 64-QAM at 3/4 with guard 1/8 at 6 MHz give 5616 × 188/204 ≈
                    // 5175.5 bits over 283.5 µs, about 18.26 Mbit/s.
                    info.Layers[j].Bitrate = (int)Math.Round(layer.NumSegments * 96 * bitsPerCarrier[(int)layer.Modulation] *
                        codeRates[(int)layer.CodeRate] * 188 / 204 / (252e-6 * 6 / bandwidth * (1 + guard)));
                }
                before += info.NumSegments;
                tsInfo[i] = info;
            }
            tsParams.SetTuningInfo(tsInfo);
        }

        /// <summary>
        /// Every layer row counts, including any beyond three.
        /// </summary>
        private static int NumSegments(TIsdbtTs ts)
        {
            int numSegments = 0;
            foreach (TLayerParams layer in ts.Layers)
                numSegments += layer.NumSegments;
            return numSegments;
        }

        private void OnTsParamsChanged(object sender, EventArgs e)
        {
            m_ModParams.IsdbTmmParams.Tss = tsParams.GetTsConfig();
            // Rows made since the mode was chosen get its time interleaving labels too.
            tsParams.SetMode(m_ModParams.IsdbTmmParams.Mode);
            UpdateTuningInfo();
        }

        private void OnModeChanged(object sender, EventArgs e)
        {
            if (m_Showing)
                return;
            // The item index is cast straight to the enum, which relies on the same order as in
            // ShowConfig.
            m_ModParams.IsdbTmmParams.Mode = (tIsdbtMode)modeComboBox.SelectedIndex;
            tsParams.SetMode(m_ModParams.IsdbTmmParams.Mode);
        }

        private void OnGuardChanged(object sender, EventArgs e)
        {
            if (m_Showing)
                return;
            m_ModParams.IsdbTmmParams.GuardItv = (tGuardItv)guardComboBox.SelectedIndex;
            // The guard interval changes the symbol time, so the bit rates are recomputed.
            UpdateTuningInfo();
        }

        /// <summary>
        /// TsParams calls this with the states its current selection allows.
        /// </summary>
        private void OnEnableControls(bool insertItem, bool removeItem, bool moveUpItem, bool moveDownItem, bool sortItems)
        {
            insertButton.Enabled = insertItem;
            removeButton.Enabled = removeItem;
            moveUpButton.Enabled = moveUpItem;
            moveDownButton.Enabled = moveDownItem;
            sortButton.Enabled = sortItems;
        }

        /// <summary>
        /// Runs one of the TS table's button calls, then takes its TSs over.
        /// </summary>
        private void OnTsButton(Action action)
        {
            try
            {
                action();
            }
            catch (ApplicationException ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // This runs even after an error, so the configuration takes over whatever the table
            // holds after a partly done action.
            OnTsParamsChanged(this, EventArgs.Empty);
        }

        private void OnOpenClick(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                // ShowConfig runs only when the read succeeded, so a bad file leaves the shown
                // configuration in place.
                if (dialog.ShowDialog(this) == DialogResult.OK && OpenFile(dialog.FileName))
                    ShowConfig();
            }
        }

        private void OnSaveClick(object sender, EventArgs e)
        {
            if (m_FileName == "")
                OnSaveAsClick(sender, e);
            else
                SaveFile(m_FileName);
        }

        private void OnSaveAsClick(object sender, EventArgs e)
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "XML files (*.xml)|*.xml|All files (*.*)|*.*";
                // The current name is used as the starting value, so Save As starts from the open
                // file.
                dialog.FileName = m_FileName;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    SaveFile(dialog.FileName);
            }
        }

        private void OnAboutClick(object sender, EventArgs e)
        {
            // Its OK button hides it, so the one dialog is shown again each time.
            if (aboutDialog == null)
            {
                Assembly assembly = Assembly.GetExecutingAssembly();
                aboutDialog = new AboutDialog();
                // The year shown comes from the write time of the program's own file.
                aboutDialog.SetAboutInfo("TmmXpress", "TmmXpress ISDB-Tmm Modulator Configuration", "",
                                         "Version: " + assembly.GetName().Version,
                                         File.GetLastWriteTime(assembly.Location).Year.ToString());
            }
            // The dialog is modeless with this form as its owner. Activate brings it to the front
            // if it is already open.
            aboutDialog.Show(this);
            aboutDialog.Activate();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Remove, Move up and Move down start disabled until the table's callback enables them.
        /// The loop names each button from its text without spaces and stacks the buttons 30 pixels
        /// apart in the order added. tsParams is added first so it is docked last and fills the
        /// room the docked panels and menu leave.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new MenuStrip();
            this.fileMenuItem = new ToolStripMenuItem();
            this.openMenuItem = new ToolStripMenuItem();
            this.saveMenuItem = new ToolStripMenuItem();
            this.saveAsMenuItem = new ToolStripMenuItem();
            this.exitMenuItem = new ToolStripMenuItem();
            this.helpMenuItem = new ToolStripMenuItem();
            this.aboutMenuItem = new ToolStripMenuItem();
            this.settingsPanel = new Panel();
            this.modeLabel = new Label();
            this.modeComboBox = new ComboBox();
            this.guardLabel = new Label();
            this.guardComboBox = new ComboBox();
            this.buttonPanel = new Panel();
            this.insertButton = new Button();
            this.removeButton = new Button();
            this.moveUpButton = new Button();
            this.moveDownButton = new Button();
            this.sortButton = new Button();
            this.tsParams = new TsParams();
            this.menuStrip1.SuspendLayout();
            this.settingsPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // menuStrip1
            //
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.fileMenuItem, this.helpMenuItem });
            this.fileMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.openMenuItem, this.saveMenuItem, this.saveAsMenuItem, new ToolStripSeparator(), this.exitMenuItem });
            this.fileMenuItem.Text = "&File";
            this.openMenuItem.Text = "&Open...";
            this.openMenuItem.Click += new EventHandler(this.OnOpenClick);
            this.saveMenuItem.Text = "&Save";
            this.saveMenuItem.Click += new EventHandler(this.OnSaveClick);
            this.saveAsMenuItem.Text = "Save &As...";
            this.saveAsMenuItem.Click += new EventHandler(this.OnSaveAsClick);
            this.exitMenuItem.Text = "E&xit";
            this.exitMenuItem.Click += (sender, e) => this.Close();
            this.helpMenuItem.DropDownItems.Add(this.aboutMenuItem);
            this.helpMenuItem.Text = "&Help";
            this.aboutMenuItem.Text = "&About...";
            this.aboutMenuItem.Click += new EventHandler(this.OnAboutClick);
            //
            // settingsPanel: the ISDB-Tmm settings
            //
            this.settingsPanel.Dock = DockStyle.Top;
            this.settingsPanel.Height = 36;
            this.settingsPanel.Controls.AddRange(new Control[] { this.modeLabel, this.modeComboBox, this.guardLabel, this.guardComboBox });
            this.modeLabel.Location = new System.Drawing.Point(12, 10);
            this.modeLabel.Size = new System.Drawing.Size(45, 20);
            this.modeLabel.Text = "Mode:";
            this.modeComboBox.Name = "modeComboBox";
            this.modeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.modeComboBox.Items.AddRange(new object[] { "Mode 1", "Mode 2", "Mode 3" });
            this.modeComboBox.Location = new System.Drawing.Point(60, 7);
            this.modeComboBox.Size = new System.Drawing.Size(90, 21);
            this.modeComboBox.SelectedIndexChanged += new EventHandler(this.OnModeChanged);
            this.guardLabel.Location = new System.Drawing.Point(170, 10);
            this.guardLabel.Size = new System.Drawing.Size(90, 20);
            this.guardLabel.Text = "Guard interval:";
            this.guardComboBox.Name = "guardComboBox";
            this.guardComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.guardComboBox.Items.AddRange(new object[] { "1/4", "1/8", "1/16", "1/32" });
            this.guardComboBox.Location = new System.Drawing.Point(262, 7);
            this.guardComboBox.Size = new System.Drawing.Size(70, 21);
            this.guardComboBox.SelectedIndexChanged += new EventHandler(this.OnGuardChanged);
            //
            // buttonPanel: the TS table's buttons
            //
            this.buttonPanel.Dock = DockStyle.Right;
            this.buttonPanel.Width = 100;
            this.buttonPanel.Controls.AddRange(new Control[] {
                this.insertButton, this.removeButton, this.moveUpButton, this.moveDownButton, this.sortButton });
            this.insertButton.Text = "Insert";
            this.insertButton.Click += (sender, e) => OnTsButton(this.tsParams.AddItem);
            this.removeButton.Text = "Remove";
            this.removeButton.Enabled = false;
            this.removeButton.Click += (sender, e) => OnTsButton(this.tsParams.RemoveItem);
            this.moveUpButton.Text = "Move up";
            this.moveUpButton.Enabled = false;
            this.moveUpButton.Click += (sender, e) => OnTsButton(this.tsParams.MoveUpItem);
            this.moveDownButton.Text = "Move down";
            this.moveDownButton.Enabled = false;
            this.moveDownButton.Click += (sender, e) => OnTsButton(this.tsParams.MoveDownItem);
            this.sortButton.Text = "Sort";
            this.sortButton.Click += (sender, e) => OnTsButton(this.tsParams.SortItems);
            for (int i = 0; i < this.buttonPanel.Controls.Count; i++)
            {
                this.buttonPanel.Controls[i].Name = this.buttonPanel.Controls[i].Text.Replace(" ", "") + "Button";
                this.buttonPanel.Controls[i].Location = new System.Drawing.Point(10, 10 + 30 * i);
                this.buttonPanel.Controls[i].Size = new System.Drawing.Size(80, 23);
            }
            //
            // tsParams
            //
            this.tsParams.Name = "tsParams";
            this.tsParams.Dock = DockStyle.Fill;
            this.tsParams.TsParamsChanged += new EventHandler(this.OnTsParamsChanged);
            //
            // MainForm
            //
            this.ClientSize = new System.Drawing.Size(1060, 560);
            this.Controls.Add(this.tsParams);
            this.Controls.Add(this.buttonPanel);
            this.Controls.Add(this.settingsPanel);
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "TmmXpress";
            this.menuStrip1.ResumeLayout(false);
            this.settingsPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
