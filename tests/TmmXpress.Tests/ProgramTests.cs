/*
 * Runs the main window against example.xml in the working folder and checks start-up parsing,
 * saving, tuning info, TS reordering, mode labels and the About dialog. Controls are found by name
 * through Controls.Find, and menu entries by position through Menu. Tests that need focus or
 * enabled buttons show the window first. Saved files are checked by reading them back through the
 * XML model with Read.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using LidorSystems.IntegralUI.Lists.TreeListView;
using TmmConfig;
using TmmControls;
using XsIsdbTmm;
using Xunit;

namespace TmmXpress.Tests
{
    public class ProgramTests
    {
        const string Example = "example.xml";

        public ProgramTests()
        {
            Ui.InvariantCulture();
        }

        /// <summary>
        /// Deserializes the file as ModulationParameters and loads it into a new TModParams.
        /// </summary>
        static TModParams Read(string file)
        {
            TModParams config = new TModParams();
            using (StreamReader reader = new StreamReader(file))
                config.FromXmlParams((ModulationParameters)new XmlSerializer(typeof(ModulationParameters)).Deserialize(reader));
            return config;
        }

        /// <summary>
        /// Takes the menu position, then the item position, in the main menu strip. 0,1 saves the
        /// file and 1,0 opens the About dialog.
        /// </summary>
        static ToolStripMenuItem Menu(MainForm window, int menu, int item)
        {
            return (ToolStripMenuItem)((ToolStripMenuItem)window.MainMenuStrip.Items[menu]).DropDownItems[item];
        }

        [Fact]
        public void StartsWithTheConfigFileOfMinusF()
        {
            // -f takes the next argument as the configuration file.
            Assert.True(StartupParams.ParseStartUpParams(new[] { "-f", Example }));
            Assert.Equal(Example, StartupParams.ConfigFile);

            using (MainForm window = new MainForm(StartupParams.ConfigFile))
            {
                System.Collections.ArrayList tss = ((TsParams)window.Controls.Find("tsParams", true)[0]).GetTsConfig();
                Assert.Equal(2, tss.Count);
                Assert.Equal(new[] { 257 }, ((TIsdbtTs)tss[0]).Layers[0].Pids);
                Assert.Equal(12, ((TIsdbtTs)tss[0]).Layers[1].NumSegments);
                // The window title shows the name of the loaded file.
                Assert.Equal("TmmXpress - example.xml", window.Text);
            }
        }

        [Fact]
        public void SaveWritesWhatReadsBackEqual()
        {
            // Works on a temp copy, so example.xml stays unchanged for the other tests.
            string file = Path.Combine(Path.GetTempPath(), "tmm-save-test.xml");
            File.Copy(Example, file, true);
            using (MainForm window = new MainForm(file))
            {
                TreeListViewControl list = Ui.List((TsParams)window.Controls.Find("tsParams", true)[0]);
                // Flips emergency on the second TS, then saves through the menu while the window
                // is still open.
                Ui.Click(list, list.Nodes[1], (int)TColumns.cEmergency);
                Menu(window, 0, 1).PerformClick();
            }

            TModParams expected = Read(Example);
            ((TIsdbtTs)expected.IsdbTmmParams.Tss[1]).Emergency = true;
            Assert.True(Read(file).Equals(expected));
            // The saved file equals the example with that one flag set, so it no longer equals the
            // example itself.
            Assert.False(Read(file).Equals(Read(Example)));
        }

        [Fact]
        public void TuningInfoFollowsTheConfiguration()
        {
            using (MainForm window = new MainForm(Example))
            {
                TreeListViewControl list = Ui.List((TsParams)window.Controls.Find("tsParams", true)[0]);
                TciLayerCollectionNode layers0 = ((TciTsNode)list.Nodes[0]).LayersNode;

                // Tuning info appears as soon as the file is loaded, and the second TS shows its
                // sub-channel 42 on a second line.
                Assert.Equal("214.429 MHz", list.Nodes[0].SubItems[5].Text);
                Assert.Equal("218.429 MHz\n(Sc=42)", list.Nodes[1].SubItems[5].Text);
                Assert.Equal("605,218", layers0.Nodes[0].SubItems[5].Text);
                Assert.Equal("24,511,332", layers0.Nodes[1].SubItems[5].Text);
                Assert.Equal("0", layers0.Nodes[2].SubItems[5].Text);
                Assert.Equal("453,914", ((TciTsNode)list.Nodes[1]).LayersNode.Nodes[0].SubItems[5].Text);

                ((ComboBox)window.Controls.Find("guardComboBox", true)[0]).SelectedIndex = 0;

                // Choosing guard interval index 0 changes layer A's bitrate from 605,218 to
                // 499,305.
                Assert.Equal("499,305", layers0.Nodes[0].SubItems[5].Text);
            }
        }

        [Fact]
        public void MoveDownButtonReordersTssAndTheirTuning()
        {
            using (MainForm window = new MainForm(Example))
            {
                TsParams table = (TsParams)window.Controls.Find("tsParams", true)[0];
                TreeListViewControl list = Ui.List(table);
                Button moveDown = (Button)window.Controls.Find("MovedownButton", true)[0];
                // The window is shown before the click, so selecting the first TS can enable
                // move-down.
                window.Show();
                Ui.Click(list, list.Nodes[0], 1);
                Assert.True(moveDown.Enabled);

                moveDown.PerformClick();

                // After the move the one-segment TS is first, its tuning text has moved with it,
                // and move-down is turned off.
                Assert.Equal(1, ((TIsdbtTs)table.GetTsConfig()[0]).GetNumSegments());
                Assert.Equal("211.000 MHz\n(Sc=2)", list.Nodes[0].SubItems[5].Text);
                Assert.False(moveDown.Enabled);
            }
        }

        [Fact]
        public void ModeChoiceRelabelsTimeInterleaving()
        {
            using (MainForm window = new MainForm(Example))
            {
                TreeListViewControl list = Ui.List((TsParams)window.Controls.Find("tsParams", true)[0]);
                TciLayerNode layerA = (TciLayerNode)((TciTsNode)list.Nodes[0]).LayersNode.Nodes[0];
                Assert.Equal("I = 8", layerA.SubItems[4].Text);

                ((ComboBox)window.Controls.Find("modeComboBox", true)[0]).SelectedIndex = 2;

                // Mode index 2 relabels layer A's stored interleaving from "I = 8" to "I = 2".
                Assert.Equal("I = 2", layerA.SubItems[4].Text);
                window.Show();
                ((Button)window.Controls.Find("InsertButton", true)[0]).PerformClick();
                // InsertButton adds a third TS, and its layer A combo lists "I = 1" as entry 1
                // under the mode chosen above.
                TciLayerNode added = (TciLayerNode)((TciTsNode)list.Nodes[2]).LayersNode.Nodes[0];
                Assert.Equal("I = 1", ((ComboBox)added.SubItems[4].Control).Items[1]);
            }
        }

        [Fact]
        public void HelpAboutShowsTheDialogAndOkHidesIt()
        {
            using (MainForm window = new MainForm(""))
            {
                window.Show();
                Menu(window, 1, 0).PerformClick();
                // The About dialog opens as a form owned by the main window, and it is the first
                // owned form.
                AboutDialog about = (AboutDialog)window.OwnedForms[0];

                Assert.True(about.Visible);
                Assert.Equal("About TmmXpress", about.Text);
                Assert.Contains("Version: 1.0.0", about.Controls.Find("VersionInfoLabel", false)[0].Text);
                Assert.NotNull(((PictureBox)about.Controls.Find("pictureBox1", false)[0]).Image);

                ((Button)about.Controls.Find("OKButton", false)[0]).PerformClick();
                Assert.False(about.Visible);
            }
        }
    }
}
