/*
 * Drives the TS table, the layer-selection list and the source dialog the way a user would, then
 * checks what each one hands back. Most tests build a TsParams from the two-TS fixture and take
 * its TreeListViewControl before loading the configuration. They click cells and press keys
 * through the Ui helpers, then compare GetTsConfig, cell texts and counted TsParamsChanged events.
 * TsFileScan and TsSourceDialog read a small transport stream written to the temp folder, so the
 * scan rows and rates can be worked out packet by packet. Private members are reached by
 * reflection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LidorSystems.IntegralUI.Lists.TreeListView;
using TmmConfig;
using TmmControls;
using TsUtils;
using XsIsdbTmm;
using Xunit;

namespace TmmXpress.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Each test runs under the invariant culture, so numbers in cells use comma group
        /// separators and a point as the decimal mark, as in "8,176" and "214.345 MHz".
        /// </summary>
        public ControlsTests()
        {
            Ui.InvariantCulture();
        }

        /// <summary>
        /// Fixture of two TSs. The first has a one-segment layer A with PID 257 and interleaving
        /// eI2, a twelve-segment 64QAM layer B and IIP PID 100. The second reads from a file and
        /// carries the emergency flag. Each call builds new objects, so a test may change them
        /// freely.
        /// </summary>
        static ArrayList TwoTss()
        {
            TIsdbtTs ts0 = new TIsdbtTs(0);
            ts0.Layers[0].NumSegments = 1;
            ts0.Layers[0].TimeInterleaving = tIsdbtTimeInterleaving.eI2;
            ts0.Layers[0].Pids.Add(257);
            ts0.Layers[1].NumSegments = 12;
            ts0.Layers[1].Modulation = tIsdbtModulation.qam64;
            ts0.IipPid = 100;
            TIsdbtTs ts1 = new TIsdbtTs(1);
            ts1.Source = new TTsInFile("/data/two.ts", 1000000, true);
            ts1.Emergency = true;
            return new ArrayList { ts0, ts1 };
        }

        /// <summary>
        /// The list is fetched before SetTsConfig, and this is the control the test later clicks
        /// and reads.
        /// </summary>
        static TsParams NewTable(ArrayList tss, out TreeListViewControl list)
        {
            TsParams table = new TsParams();
            list = Ui.List(table);
            table.SetTsConfig(tss);
            return table;
        }

        [Fact]
        public void TsConfigReadsBackAsSet()
        {
            ArrayList tss = TwoTss();
            TreeListViewControl list;
            TsParams table = NewTable(tss, out list);

            ArrayList back = table.GetTsConfig();

            Assert.Equal(2, back.Count);
            Assert.True(((TIsdbtTs)back[0]).Equals((TIsdbtTs)tss[0]));
            Assert.True(((TIsdbtTs)back[1]).Equals((TIsdbtTs)tss[1]));
            // Column 8 of the second row shows only the file name, without the folder.
            Assert.Equal("two.ts", list.Nodes[1].SubItems[8].Text);
        }

        [Fact]
        public void AddingInsertingAndRemovingRenumberTsIdsUpToFourteen()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);
            int changes = 0;
            table.TsParamsChanged += (sender, e) => changes++;

            // Starting from two TSs, this appends one, adds one with index 0 and then removes the
            // third row, which leaves three. The check on tss[1] shows that the original first TS
            // now sits second with TsId 1, so ids follow list order after each change.
            table.AddTs(-1);
            table.AddTs(0);
            table.RemoveTs((TciTsNode)list.Nodes[2]);

            ArrayList tss = table.GetTsConfig();
            Assert.Equal(3, tss.Count);
            for (int i = 0; i < tss.Count; i++)
                Assert.Equal(i, ((TIsdbtTs)tss[i]).TsId);
            Assert.True(((TIsdbtTs)tss[1]).Equals(Renumbered((TIsdbtTs)TwoTss()[0], 1)));

            // Fourteen TSs is the limit. A fifteenth AddTs throws ApplicationException, while the
            // Insert key at the limit leaves the count at 14 and no exception escapes.
            while (list.Nodes.Count < 14)
                table.AddTs(-1);
            Assert.Throws<ApplicationException>(() => table.AddTs(-1));
            list.SelectedNode = list.Nodes[3];
            Ui.Key(list, Keys.Insert);
            Assert.Equal(14, list.Nodes.Count);
            // None of the programmatic calls, and not the refused Insert key either, raised
            // TsParamsChanged.
            Assert.Equal(0, changes);
        }

        /// <summary>
        /// Sets the id on the object it is given and returns that object; the caller passes a fresh
        /// fixture TS, not one the table holds.
        /// </summary>
        static TIsdbtTs Renumbered(TIsdbtTs ts, int id)
        {
            ts.TsId = id;
            return ts;
        }

        [Fact]
        public void InsertAndDeleteKeysAddAndRemoveTssAndLayers()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);
            int changes = 0;
            table.TsParamsChanged += (sender, e) => changes++;

            // Clicking a cell selects its row, so the Delete key then removes the second TS.
            Ui.Click(list, list.Nodes[1], 3);
            Ui.Key(list, Keys.Delete);
            Assert.Single(list.Nodes);

            Ui.Key(list, Keys.Insert);
            Assert.Equal(2, list.Nodes.Count);
            // The TS added by Insert gets id 1, matching its position in the list.
            Assert.Equal(1, ((TIsdbtTs)table.GetTsConfig()[1]).TsId);

            TciTsNode ts0 = (TciTsNode)list.Nodes[0];
            // Layer rows live under each TS node's LayersNode. Deleting the third one leaves two
            // layers, and Insert on the LayersNode row itself adds one back.
            Ui.Click(list, ts0.LayersNode.Nodes[2], 1);
            Ui.Key(list, Keys.Delete);
            Assert.Equal(2, ((TIsdbtTs)table.GetTsConfig()[0]).Layers.Length);
            Ui.Click(list, ts0.LayersNode, 0);
            Ui.Key(list, Keys.Insert);
            Assert.Equal(3, ((TIsdbtTs)table.GetTsConfig()[0]).Layers.Length);
            // One TsParamsChanged per key edit: two deletes and two inserts.
            Assert.Equal(4, changes);
        }

        [Fact]
        public void TsWithALayerRemovedGoesThroughTheSourceDialogAndBack()
        {
            ArrayList tss = TwoTss();
            ((TIsdbtTs)tss[0]).Layers[2].Pids.Add(999);
            TreeListViewControl list;
            TsParams table = NewTable(tss, out list);
            // Layer C of the first TS got PID 999. Deleting layer B leaves A and C, and layer A is
            // then set to two segments through its spin editor.
            TciLayerCollectionNode layers0 = ((TciTsNode)list.Nodes[0]).LayersNode;
            Ui.Click(list, layers0.Nodes[1], 1);
            Ui.Key(list, Keys.Delete);
            Ui.Click(list, layers0.Nodes[0], 1);
            ((NumericUpDown)layers0.Nodes[0].SubItems[1].Control).Value = 2;

            TIsdbtTs back;
            using (TsSourceDialog dialog = new TsSourceDialog("Source Selection"))
            {
                // The dialog builds its rows from the edited TS, and PID 999 stays checked under
                // layer C, not B.
                dialog.SetTsParams((TIsdbtTs)table.GetTsConfig()[0]);
                List<LayerSelInfo> rows = ((LayerSelection)dialog.Controls.Find("layerSelection", false)[0]).GetLayerSelection();
                LayerSelInfo pid999 = rows.Find(row => row.Pid == 999);
                Assert.True(pid999.C && !pid999.B);
                back = dialog.GetTsParams();
            }
            // The TS comes back with layers A and C only, and the second layer entry holds PID
            // 999.
            Assert.Equal(new[] { tIsdbtLayer.eA, tIsdbtLayer.eC }, Array.ConvertAll(back.Layers, layer => layer.Layer));
            Assert.Equal(new[] { 999 }, back.Layers[1].Pids);

            // Loading that TS back gives two layer rows, and layer A keeps its two segments.
            table.SetTsConfig(new ArrayList { back, tss[1] });
            TIsdbtTs ts0 = (TIsdbtTs)table.GetTsConfig()[0];
            Assert.Equal(2, ts0.Layers.Length);
            Assert.Equal(2, ts0.Layers[0].NumSegments);

            TciLayerCollectionNode layers1 = ((TciTsNode)list.Nodes[1]).LayersNode;
            // The second TS still has all three layers, so Insert on one of its layer rows leaves
            // the count at three.
            Ui.Click(list, layers1.Nodes[0], 1);
            Ui.Key(list, Keys.Insert);
            Assert.Equal(3, layers1.Nodes.Count);
        }

        [Fact]
        public void PartialFlipsOnClickUnlessTmccIsUsed()
        {
            ArrayList tss = TwoTss();
            ((TIsdbtTs)tss[1]).UseTmcc = true;
            TreeListViewControl list;
            TsParams table = NewTable(tss, out list);

            // Clicking the Partial cell flips the flag on the first TS. The second TS uses TMCC,
            // so the same click changes neither its flag nor its check box in column 6.
            Ui.Click(list, list.Nodes[0], (int)TColumns.cPartial);
            Ui.Click(list, list.Nodes[1], (int)TColumns.cPartial);

            Assert.True(((TIsdbtTs)table.GetTsConfig()[0]).Partial);
            Assert.True(list.Nodes[0].SubItems[6].Checked);
            Assert.False(((TIsdbtTs)table.GetTsConfig()[1]).Partial);
            Assert.False(list.Nodes[1].SubItems[6].Checked);
        }

        [Fact]
        public void IipPidTakesUpTo8190AndGoesBackWhenRefused()
        {
            ArrayList tss = TwoTss();
            ((TIsdbtTs)tss[1]).UseTmcc = true;
            TreeListViewControl list;
            TsParams table = NewTable(tss, out list);

            Ui.Click(list, list.Nodes[0], 3);
            // Clicking column 3 shows a spin editor over the IIP PID cell, and changing its value
            // updates the configuration at once.
            NumericUpDown editor = (NumericUpDown)list.Nodes[0].SubItems[3].Control;
            Assert.True(editor.Visible);
            editor.Value = 8190;
            Assert.Equal(8190, ((TIsdbtTs)table.GetTsConfig()[0]).IipPid);
            // Text above 8190 is not taken, so both the editor and the stored PID stay at 8190.
            editor.Text = "8191";
            Assert.Equal(8190m, editor.Value);
            Assert.Equal(8190, ((TIsdbtTs)table.GetTsConfig()[0]).IipPid);

            // While TMCC is used the edit is not accepted and the cell shows the old PID.
            Ui.Click(list, list.Nodes[1], 3);
            editor = (NumericUpDown)list.Nodes[1].SubItems[3].Control;
            editor.Value = 42;
            Assert.Equal(8176, ((TIsdbtTs)table.GetTsConfig()[1]).IipPid);
            Assert.Equal(8176m, editor.Value);
            Assert.Equal("8,176", list.Nodes[1].SubItems[3].Text);
        }

        [Fact]
        public void LayerEditsReachTheConfiguration()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);
            int changes = 0;
            table.TsParamsChanged += (sender, e) => changes++;
            // Third layer row of the second TS. Column 1 edits its segment count and column 2 its
            // modulation.
            TciLayerNode layer = (TciLayerNode)((TciTsNode)list.Nodes[1]).LayersNode.Nodes[2];

            Ui.Click(list, layer, 1);
            ((NumericUpDown)layer.SubItems[1].Control).Value = 5;
            Ui.Click(list, layer, 2);
            ((ComboBox)layer.SubItems[2].Control).SelectedIndex = 2;

            // Combo index 2 maps to qam16, shown as "16QAM", and each of the two edits raised one
            // change event.
            TLayerParams layerC = ((TIsdbtTs)table.GetTsConfig()[1]).Layers[2];
            Assert.Equal(5, layerC.NumSegments);
            Assert.Equal(tIsdbtModulation.qam16, layerC.Modulation);
            Assert.Equal("16QAM", layer.SubItems[2].Text);
            Assert.Equal(2, changes);
        }

        [Fact]
        public void NumberTypedIntoACellIsKeptWhenTheTableTakesTheFocus()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);
            TciLayerNode layer = (TciLayerNode)((TciTsNode)list.Nodes[0]).LayersNode.Nodes[2];
            // The table sits on a shown form so that list.Focus can really take focus away from
            // the cell editor.
            using (Form form = new Form())
            {
                form.Controls.Add(table);
                form.Show();
                Ui.Click(list, layer, 1);
                layer.SubItems[1].Control.Text = "4";

                // Moving focus to the list ends the edit. The editor hides, and the typed "4"
                // reaches both the cell and the configuration.
                list.Focus();

                Assert.False(layer.SubItems[1].Control.Visible);
                Assert.Equal("4", layer.SubItems[1].Text);
                Assert.Equal(4, ((TIsdbtTs)table.GetTsConfig()[0]).Layers[2].NumSegments);
            }
        }

        [Fact]
        public void SetModeRelabelsTimeInterleaving()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);
            TciLayerNode layerA = (TciLayerNode)((TciTsNode)list.Nodes[0]).LayersNode.Nodes[0];
            // The stored value eI2 shows as "I = 8" before any mode is set.
            Assert.Equal("I = 8", layerA.SubItems[4].Text);

            // After SetMode(e3) the same stored eI2 reads "I = 2". Only the label changes; the
            // configuration value does not.
            table.SetMode(tIsdbtMode.e3);

            Assert.Equal("I = 2", layerA.SubItems[4].Text);
            Assert.Equal(tIsdbtTimeInterleaving.eI2, ((TIsdbtTs)table.GetTsConfig()[0]).Layers[0].TimeInterleaving);
        }

        [Fact]
        public void TuningInfoIsShown()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);
            // Info for the first TS is full (13 segments) and for the second is one-segment on
            // sub-channel 5. Only layer A of the first has a bitrate.
            TIsdbTmmTsInfo full = new TIsdbTmmTsInfo();
            full.NumSegments = 13;
            full.SubChannel = 5;
            full.TuningFreqMHz = 214.345;
            full.Layers[0].Bitrate = 12345678;
            TIsdbTmmTsInfo part = new TIsdbTmmTsInfo();
            part.NumSegments = 1;
            part.SubChannel = 5;
            part.TuningFreqMHz = 214.345;

            table.SetTuningInfo(new[] { full, part });

            // The 13-segment TS shows only its frequency, while the one-segment TS adds its
            // sub-channel on a second line. A layer whose bitrate was never set shows "n.a.".
            Assert.Equal("214.345 MHz", list.Nodes[0].SubItems[5].Text);
            Assert.Equal("214.345 MHz\n(Sc=5)", list.Nodes[1].SubItems[5].Text);
            TciLayerCollectionNode layers = ((TciTsNode)list.Nodes[0]).LayersNode;
            Assert.Equal("12,345,678", layers.Nodes[0].SubItems[5].Text);
            Assert.Equal("n.a.", layers.Nodes[1].SubItems[5].Text);
            // One default info for two TSs resets the first TS's frequency cell to "n.a.".
            table.SetTuningInfo(new[] { new TIsdbTmmTsInfo() });
            Assert.Equal("n.a.", list.Nodes[0].SubItems[5].Text);

            // After layer C of the first TS is deleted, the same call throws ApplicationException.
            Ui.Click(list, layers.Nodes[2], 1);
            Ui.Key(list, Keys.Delete);
            Assert.Throws<ApplicationException>(() => table.SetTuningInfo(new[] { new TIsdbTmmTsInfo() }));
        }

        [Fact]
        public void ContextMenuInsertsBelowTheClickedTs()
        {
            TreeListViewControl list;
            TsParams table = NewTable(TwoTss(), out list);

            // A right-click on the first TS row opens the context menu. contextMenuStrip1 is a
            // private field of TciBaseTlvControl, so it is read by reflection.
            Ui.Click(list, list.Nodes[0], 1, MouseButtons.Right);
            ContextMenuStrip menu = (ContextMenuStrip)typeof(TciBaseTlvControl)
                .GetField("contextMenuStrip1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table);
            menu.Items[1].PerformClick();

            Assert.Equal("Insert TS below", menu.Items[1].Text);
            // The new TS goes below the clicked first row, so the file-sourced TS moves to index 2
            // and is renumbered to 2.
            Assert.Equal(3, list.Nodes.Count);
            Assert.Equal("/data/two.ts", ((TTsInFile)((TIsdbtTs)table.GetTsConfig()[2]).Source).TsFile);
            Assert.Equal(2, ((TIsdbtTs)table.GetTsConfig()[2]).TsId);
        }

        /// <summary>
        /// Builds selection rows for the given PIDs. A negative PID makes a service row, and PID
        /// 257 starts checked in layer B.
        /// </summary>
        static List<LayerSelInfo> Rows(params int[] pids)
        {
            List<LayerSelInfo> rows = new List<LayerSelInfo>();
            foreach (int pid in pids)
            {
                LayerSelInfo row = new LayerSelInfo();
                row.Pid = pid;
                row.SvcCompName = "pid " + pid;
                row.B = pid == 257;
                row.IsSvc = pid < 0;
                rows.Add(row);
            }
            return rows;
        }

        [Fact]
        public void LayerSelectionKeepsRowsAndFlipsLayerBoxes()
        {
            LayerSelection selection = new LayerSelection();
            TreeListViewControl list = Ui.List(selection);
            selection.SetLayerSelection(Rows(-1, 256, 257));
            int changes = 0;
            selection.LayerSelectionChanged += (sender, e) => changes++;

            // Column 3 is the layer A box. Clicking it on the PID 256 row sets A there and raises
            // one change, while PID 257 keeps B and does not get A.
            Ui.Click(list, list.Nodes[1], 3);

            List<LayerSelInfo> back = selection.GetLayerSelection();
            Assert.Equal(3, back.Count);
            Assert.True(back[1].A);
            Assert.True(back[2].B);
            Assert.False(back[2].A);
            Assert.Equal("pid 257", back[2].SvcCompName);
            // The service row (PID -1) has no visible box in column 3.
            Assert.False(list.Nodes[0].SubItems[3].CheckBoxVisible);
            Assert.Equal(1, changes);

            // With no row selected, MoveDownItem leaves the order as it was.
            list.SelectedNode = null;
            selection.MoveDownItem();
            Assert.Equal("pid 257", selection.GetLayerSelection()[2].SvcCompName);
        }

        /// <summary>
        /// Builds one 188-byte transport packet with sync byte 0x47 and the PID split over bytes 1
        /// and 2. A start packet also gets the payload-unit-start bit, a zero pointer field in byte
        /// 4 and the section from byte 5. All other payload bytes are 0xFF.
        /// </summary>
        static byte[] Packet(int pid, bool start, params byte[] section)
        {
            byte[] packet = new byte[188];
            packet[0] = 0x47;
            packet[1] = (byte)((start ? 0x40 : 0) | (pid >> 8));
            packet[2] = (byte)pid;
            packet[3] = 0x10;
            for (int i = 5; i < 188; i++)
                packet[i] = 0xFF;
            if (start)
            {
                packet[4] = 0;
                section.CopyTo(packet, 5);
            }
            return packet;
        }

        /// <summary>
        /// Writes eight packets to a fixed temp file, replacing it on each call: PAT, PMT, four
        /// packets on 0x101, one on 0x102 and one on 0x1FFF. At 8,000,000 bit/s, four of eight
        /// packets give PID 257 a rate of 4,000,000, and one of eight gives PID 8191 a rate of
        /// 1,000,000.
        /// </summary>
        static string SmallTsFile()
        {
            string file = Path.Combine(Path.GetTempPath(), "tmm-scan-test.ts");
            using (FileStream stream = File.Create(file))
            {
                // PAT: program 1 in PMT PID 0x100; PMT: H.264 video in 0x101, AAC audio in 0x102.
                stream.Write(Packet(0, true, 0x00, 0xB0, 13, 0, 1, 0xC1, 0, 0, 0, 1, 0xE1, 0x00, 0, 0, 0, 0), 0, 188);
                stream.Write(Packet(0x100, true, 0x02, 0xB0, 23, 0, 1, 0xC1, 0, 0, 0xE1, 0x01, 0xF0, 0,
                                    0x1B, 0xE1, 0x01, 0xF0, 0, 0x0F, 0xE1, 0x02, 0xF0, 0, 0, 0, 0, 0), 0, 188);
                // This single extra byte means the packets after it no longer start at a multiple
                // of 188 bytes. The scan test still expects all of them to be counted.
                stream.WriteByte(0);
                for (int i = 0; i < 4; i++)
                    stream.Write(Packet(0x101, false), 0, 188);
                stream.Write(Packet(0x102, false), 0, 188);
                stream.Write(Packet(0x1FFF, false), 0, 188);
            }
            return file;
        }

        [Fact]
        public void ScanListsServicesComponentsAndOtherPids()
        {
            // Rows come out as the service row, then its components by PID, then the other PIDs 0,
            // 256 and 8191.
            List<LayerSelInfo> rows = TsFileScan.Scan(SmallTsFile(), 8000000);

            Assert.Equal(new[] { -1, 257, 258, 0, 256, 8191 }, rows.ConvertAll(row => row.Pid).ToArray());
            Assert.True(rows[0].IsSvc);
            Assert.Equal("Service 1", rows[0].SvcCompName);
            Assert.True(rows[1].IsSvcComp);
            Assert.Equal("H.264 video", rows[1].SvcCompName);
            Assert.Equal("AAC audio", rows[2].SvcCompName);
            Assert.Equal(4000000, rows[1].Rate);
            Assert.Equal(1000000, rows[5].Rate);
            Assert.Equal("PMT", rows[4].SvcCompName);
        }

        [Fact]
        public void SourceDialogGivesTheFileAndCheckedPidsBack()
        {
            TIsdbtTs ts = new TIsdbtTs(3);
            ts.Layers[0].Pids.Add(257);
            ts.Layers[2].Pids.Add(999);
            ts.UseTmcc = true;
            using (TsSourceDialog dialog = new TsSourceDialog("Source Selection"))
            {
                dialog.SetTsParams(ts);
                LayerSelection selection = (LayerSelection)dialog.Controls.Find("layerSelection", false)[0];
                // OnFileLeave is private, so it is invoked by reflection with the file box as
                // sender, which makes the dialog scan the new file.
                TextBox file = (TextBox)dialog.Controls.Find("fileTextBox", false)[0];
                file.Text = SmallTsFile();
                typeof(TsSourceDialog).GetMethod("OnFileLeave", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(dialog, new object[] { file, EventArgs.Empty });
                ((NumericUpDown)dialog.Controls.Find("rateUpDown", false)[0]).Value = 8000000;
                ((CheckBox)dialog.Controls.Find("hasTmccCheckBox", false)[0]).Checked = true;
                TreeListViewControl list = (TreeListViewControl)selection.Controls[0];
                // Seven rows: the six that the scan of this file gives, plus one more.
                Assert.Equal(7, list.Nodes.Count);
                // Clicking column 4, the layer B box, on row 2 is what puts PID 258 into layer B.
                Ui.Click(list, list.Nodes[2], 4);

                TIsdbtTs back = dialog.GetTsParams();

                Assert.Equal(file.Text, ((TTsInFile)back.Source).TsFile);
                Assert.Equal(8000000, back.Source.TsRate);
                Assert.True(back.Source.HasTmcc);
                Assert.True(back.UseTmcc);
                Assert.Equal(new[] { 257 }, back.Layers[0].Pids);
                Assert.Equal(new[] { 258 }, back.Layers[1].Pids);
                Assert.Equal(new[] { 999 }, back.Layers[2].Pids);
                // The TS that was passed to SetTsParams keeps an empty layer B.
                Assert.Empty(ts.Layers[1].Pids);
            }
        }
    }
}
