/*
 * xUnit tests for the modulation configuration classes, covering the XML round trip, equality,
 * copying, defaults and segment counting. The round-trip tests build a TModParams and convert it
 * with ToXmlParams. They serialize and parse it with an XmlSerializer for ModulationParameters,
 * then load the result into a fresh object with FromXmlParams. Equals compares the whole result
 * with the input, and direct asserts pin individual values. The other tests drive TIsdbtTs,
 * TLayerParams and TIsdbTmmParams directly, with no XML step.
 */
using System.IO;
using System.Xml.Serialization;
using TmmConfig;
using XsIsdbTmm;
using Xunit;

namespace TmmXpress.Tests
{
    public class ConfigTests
    {
        /// <summary>
        /// Runs a full save and load through an XML string in memory, so any value that
        /// ToXmlParams, the serializer or FromXmlParams loses shows up as a mismatch in the caller.
        /// </summary>
        static TModParams RoundTrip(TModParams config)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(ModulationParameters));
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, config.ToXmlParams());
            ModulationParameters ext = (ModulationParameters)serializer.Deserialize(new StringReader(writer.ToString()));
            TModParams back = new TModParams();
            back.FromXmlParams(ext);
            return back;
        }

        [Fact]
        public void SavedConfigurationReadsBackEqual()
        {
            TModParams config = new TModParams();
            config.IsdbTmmParams = new TIsdbTmmParams();
            config.IsdbTmmParams.SetDefault();
            config.IsdbTmmParams.GuardItv = tGuardItv._8;
            config.IsdbTmmParams.Mode = tIsdbtMode.e3;
            TIsdbtTs ts0 = (TIsdbtTs)config.IsdbTmmParams.Tss[0];
            ts0.GuardItv = tGuardItv._8;
            ts0.Mode = tIsdbtMode.e3;
            ts0.UseTmcc = true;
            ts0.Layers[0].NumSegments = 1;
            ts0.Layers[0].Modulation = tIsdbtModulation.qpsk;
            ts0.Layers[0].Pids.Add(256);
            ts0.Layers[1].NumSegments = 12;
            ts0.Layers[1].Modulation = tIsdbtModulation.qam64;
            ts0.Layers[1].CodeRate = tIsdbtCodeRate.code_rate_7_8;
            ts0.Layers[1].TimeInterleaving = tIsdbtTimeInterleaving.eI2;
            ts0.Layers[1].Pids.AddRange(new[] { 257, 258 });
            ts0.Source = new TTsInFile("/data/one.ts", 19000000, true);
            TIsdbtTs ts1 = new TIsdbtTs(1);
            ts1.BcType = tIsdbtBroadcastType.b1;
            ts1.IipPid = 100;
            ts1.Partial = true;
            ts1.Layers[0].NumSegments = 3;
            config.IsdbTmmParams.Tss.Add(ts1);

            config.ChanModParams0 = new TChanModParams();
            config.ChanModParams0.Enabled = true;
            config.ChanModParams0.SnrDbEnabled = true;
            config.ChanModParams0.SnrDb = 21.5;
            config.ChanModParams0.PathsEnabled = true;
            TChModPathParams path = new TChModPathParams();
            path.DelayUs = 3.5;
            config.ChanModParams0.TxmitPaths.Add(path);
            config.ChanModParams0.TxmitPaths.Add(new TChModPathParams());
            config.IqOutput.AppendFiles = true;
            config.IqOutput.NumFrames = 7;

            TModParams back = RoundTrip(config);

            // Equals checks the whole configuration, while the asserts after it read single values
            // straight from the result, so each stands on its own whatever Equals compares.
            Assert.True(back.Equals(config));
            Assert.Equal(new[] { 257, 258 }, ((TIsdbtTs)back.IsdbTmmParams.Tss[0]).Layers[1].Pids);
            Assert.Equal("/data/one.ts", ((TTsInFile)((TIsdbtTs)back.IsdbTmmParams.Tss[0]).Source).TsFile);
            Assert.Equal(21.5, back.ChanModParams0.SnrDb);
            Assert.Equal(7, back.IqOutput.NumFrames);
            Assert.True(back.IqOutput.AppendFiles);
        }

        [Fact]
        public void AbsentNoiseAndIsdbTmmReadBackAbsent()
        {
            TModParams config = new TModParams();
            config.ChanModParams0 = new TChanModParams();
            config.ChanModParams0.SnrDb = 30;

            TModParams back = RoundTrip(config);

            // With IsdbTmmParams left null, it stays null after the round trip. An SnrDb of 30
            // with SnrDbEnabled left false reads back as 0.0, so a disabled noise value is not
            // carried through.
            Assert.Null(back.IsdbTmmParams);
            Assert.False(back.ChanModParams0.SnrDbEnabled);
            Assert.Equal(0.0, back.ChanModParams0.SnrDb);
        }

        [Fact]
        public void EmptySourceFileReadsBackEmpty()
        {
            // The converted TIsdbtTs(3) is loaded into TIsdbtTs(0), so the TsId of 3 must come
            // from the XML. The default source file name reads back as an empty string rather than
            // null.
            TIsdbtTs back = new TIsdbtTs(0);
            back.FromXmlParams(new TIsdbtTs(3).ToXmlParams());
            Assert.Equal("", ((TTsInFile)back.Source).TsFile);
            Assert.Equal(3, back.TsId);
            Assert.True(back.Equals(new TIsdbtTs(3)));
        }

        [Fact]
        public void AssignSharesLayersAndSourceButCopiesPids()
        {
            TIsdbtTs ts = new TIsdbtTs(2);
            TIsdbtTs copy = new TIsdbtTs(0);
            copy.op_Assign(ts);
            // op_Assign on a TIsdbtTs shares the layer and source objects (same references), yet
            // the copy still compares equal.
            Assert.Same(ts.Layers[1], copy.Layers[1]);
            Assert.Same(ts.Source, copy.Source);
            Assert.True(copy.Equals(ts));

            TLayerParams layer = new TLayerParams(tIsdbtLayer.eB);
            layer.op_Assign(ts.Layers[0]);
            // The layer's op_Assign copies the Pids list, since adding 33 to the copy leaves the
            // original layer's list empty.
            layer.Pids.Add(33);
            Assert.Empty(ts.Layers[0].Pids);
            Assert.False(layer.Equals(ts.Layers[0]));
        }

        [Fact]
        public void GuardIntervalAndModeCountOnlyWithTmcc()
        {
            TIsdbtTs a = new TIsdbtTs(0);
            TIsdbtTs b = new TIsdbtTs(0);
            b.Mode = tIsdbtMode.e2;
            b.GuardItv = tGuardItv._4;
            // Mode and GuardItv are set differently, yet the two transport streams compare equal
            // while UseTmcc is false. Once both use TMCC, the same difference makes them unequal.
            Assert.True(a.Equals(b));
            a.UseTmcc = true;
            b.UseTmcc = true;
            Assert.False(a.Equals(b));

            TIsdbtTs c = new TIsdbtTs(0);
            c.Source = new TTsInFile("", 0, true);
            // A source built as TTsInFile("", 0, true) does not equal the source of a freshly made
            // TIsdbtTs(0).
            Assert.False(c.Equals(new TIsdbtTs(0)));
        }

        [Fact]
        public void DefaultsAndSegmentCounts()
        {
            TIsdbTmmParams config = new TIsdbTmmParams();
            // Before SetDefault there are no transport streams, so the segment count is 0.
            Assert.Equal(0, config.GetNumSegments());
            config.SetDefault();
            TIsdbtTs ts = (TIsdbtTs)config.Tss[0];
            Assert.Single(config.Tss);
            Assert.Equal(tBandwidth._8MHz, config.Bandwidth);
            Assert.Equal(8176, ts.IipPid);
            Assert.Equal(tIsdbtLayer.eC, ts.Layers[2].Layer);
            Assert.Equal(tIsdbtCodeRate.code_rate_3_4, ts.Layers[0].CodeRate);

            ts.Layers[0].NumSegments = 1;
            ts.Layers[1].NumSegments = 12;
            TIsdbtTs ts2 = new TIsdbtTs(1);
            ts2.Layers[2].NumSegments = 5;
            config.Tss.Add(ts2);
            // The stream count is 1 + 12 from layers A and B. The config total of 18 adds ts2's 5
            // segments in layer C, so ts2's other layers contribute 0.
            Assert.Equal(13, ts.GetNumSegments());
            Assert.Equal(18, config.GetNumSegments());
        }
    }
}
