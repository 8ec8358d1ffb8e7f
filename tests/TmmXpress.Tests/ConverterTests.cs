/*
 * Checks TmmParsConverter, which writes a TIsdbTmmParams plus an IQ output setting into the device
 * struct Dtapi.DtIsdbTmmPars through a pointer, and reads a configuration back from it. The struct
 * lives on the test's stack and is passed by address, which is why the class is unsafe. Its per-TS
 * array m_Tspars is unmanaged memory that each test frees in finally. The tests cover a full round
 * trip, the shared guard interval and mode, each IQ format and a null pointer.
 */
using System;
using System.Runtime.InteropServices;
using TmmConfig;
using XsIsdbTmm;
using Xunit;

namespace TmmXpress.Tests
{
    public unsafe class ConverterTests
    {
        /// <summary>
        /// Starts from defaults and builds a 6 MHz, sub-channel 9, guard 1/8, mode 2 configuration
        /// with two TSs. Each TS's own guard and mode match the shared ones, so a round trip can
        /// compare equal.
        /// </summary>
        static TIsdbTmmParams TwoTss()
        {
            TIsdbTmmParams config = new TIsdbTmmParams();
            config.SetDefault();
            config.Bandwidth = tBandwidth._6MHz;
            config.SubChannel = 9;
            config.GuardItv = tGuardItv._8;
            config.Mode = tIsdbtMode.e2;
            TIsdbtTs ts0 = (TIsdbtTs)config.Tss[0];
            ts0.Layers[0].NumSegments = 1;
            ts0.Layers[1].NumSegments = 12;
            ts0.Layers[1].Modulation = tIsdbtModulation.qam64;
            ts0.Layers[1].CodeRate = tIsdbtCodeRate.code_rate_7_8;
            ts0.Layers[1].TimeInterleaving = tIsdbtTimeInterleaving.eI3;
            ts0.GuardItv = tGuardItv._8;
            ts0.Mode = tIsdbtMode.e2;
            TIsdbtTs ts1 = new TIsdbtTs(1);
            ts1.BcType = tIsdbtBroadcastType.b2;
            ts1.Partial = true;
            ts1.Emergency = true;
            ts1.IipPid = 300;
            ts1.Layers[2].NumSegments = 3;
            ts1.Layers[2].Modulation = tIsdbtModulation.qam16;
            ts1.GuardItv = tGuardItv._8;
            ts1.Mode = tIsdbtMode.e2;
            config.Tss.Add(ts1);
            return config;
        }

        /// <summary>
        /// Format and gain are set on the XML parameter object and loaded back, which gives an
        /// output with gain 1234.5.
        /// </summary>
        static TIqOutput IqOutput(tIqFormat format)
        {
            ModulationParametersIqOutput ext = new TIqOutput().ToXmlParams();
            ext.iq_format = format;
            ext.gain = 1234.5;
            TIqOutput iqOut = new TIqOutput();
            iqOut.FromXmlParams(ext);
            return iqOut;
        }

        [Fact]
        public void ConfigurationGoesToTheDeviceStructAndBack()
        {
            TIsdbTmmParams config = TwoTss();
            ((TIsdbtTs)config.Tss[0]).Layers[0].Pids.Add(256);
            Dtapi.DtIsdbTmmPars pars = new Dtapi.DtIsdbTmmPars();
            try
            {
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, IqOutput(tIqFormat.IF), &pars);
                // Both TSs reach the struct, with layer B of the first as 64QAM and the second's
                // IIP PID 300.
                Assert.Equal(2, pars.m_Tss);
                Assert.Equal(Dtapi.DtIsdbtModulation.Qam64, pars.m_Tspars[0].m_LayerB.m_Modulation);
                Assert.Equal(300, pars.m_Tspars[1].m_IipPid);

                TIsdbTmmParams back = new TIsdbTmmParams();
                TmmParsConverter.TmmParsFromDtIsdbTmmPars(back, &pars);

                ((TIsdbtTs)config.Tss[0]).Layers[0].Pids.Clear();
                // The read-back configuration has no PIDs, so the one added above is cleared
                // before the comparison.
                Assert.True(back.Equals(config));
            }
            finally
            {
                // The converter leaves unmanaged memory in m_Tspars, and FreeHGlobal releases it
                // even when an assertion fails.
                Marshal.FreeHGlobal((IntPtr)pars.m_Tspars);
            }
        }

        [Fact]
        public void SharedGuardIntervalAndModeReplaceEachTssOwn()
        {
            TIsdbTmmParams config = TwoTss();
            ((TIsdbtTs)config.Tss[1]).GuardItv = tGuardItv._32;
            ((TIsdbtTs)config.Tss[1]).Mode = tIsdbtMode.e3;
            Dtapi.DtIsdbTmmPars pars = new Dtapi.DtIsdbTmmPars();
            try
            {
                // The second TS's own guard 1/32 and mode 3 are dropped, and the struct gets the
                // shared 1/8 and mode 2 instead.
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, new TIqOutput(), &pars);

                Assert.Equal(Dtapi.DtIsdbtGuardItv.Guard1_8, pars.m_Tspars[1].m_GuardItv);
                Assert.Equal(Dtapi.DtIsdbtMode.Mode2, pars.m_Tspars[1].m_Mode);
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)pars.m_Tspars);
            }
        }

        [Fact]
        public void IqFormatsSetTheOutputFields()
        {
            Dtapi.DtIsdbTmmPars pars = new Dtapi.DtIsdbTmmPars();
            TIsdbTmmParams config = new TIsdbTmmParams();
            try
            {
                // The same struct is reused across calls, so each check also shows which fields a
                // call leaves as they were.
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, IqOutput(tIqFormat.IF), &pars);
                Assert.Equal(new object[] { 1, 1, 1234.5 }, new object[] { pars.m_OutputIqFormat, pars.m_OutputIqType, pars.m_OutputIqGain });
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, IqOutput(tIqFormat.I_Q), &pars);
                Assert.Equal(new object[] { 1, 0 }, new object[] { pars.m_OutputIqFormat, pars.m_OutputIqType });
                // Type is set back to 1 first, so the complex format is seen to reset it to 0.
                pars.m_OutputIqType = 1;
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, IqOutput(tIqFormat.complex), &pars);
                Assert.Equal(new object[] { 1, 0 }, new object[] { pars.m_OutputIqFormat, pars.m_OutputIqType });

                pars.m_OutputIqType = 1;
                // Disable sets the format to 0 and leaves type and gain as they were.
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, IqOutput(tIqFormat.disable), &pars);
                Assert.Equal(new object[] { 0, 1, 1234.5 }, new object[] { pars.m_OutputIqFormat, pars.m_OutputIqType, pars.m_OutputIqGain });

                // A default TIqOutput changes none of the three output fields, so the planted 7
                // survives.
                pars.m_OutputIqFormat = 7;
                TmmParsConverter.TmmParsToDtIsdbTmmPars(config, new TIqOutput(), &pars);
                Assert.Equal(new object[] { 7, 1, 1234.5 }, new object[] { pars.m_OutputIqFormat, pars.m_OutputIqType, pars.m_OutputIqGain });
            }
            finally
            {
                Marshal.FreeHGlobal((IntPtr)pars.m_Tspars);
            }
        }

        [Fact]
        public void NullPointerChangesNothing()
        {
            TIsdbTmmParams config = TwoTss();
            TIsdbTmmParams before = new TIsdbTmmParams();
            before.op_Assign(config);

            // With a null struct pointer neither direction changes the configuration.
            TmmParsConverter.TmmParsToDtIsdbTmmPars(config, new TIqOutput(), null);
            TmmParsConverter.TmmParsFromDtIsdbTmmPars(config, null);

            Assert.True(config.Equals(before));
        }
    }
}
