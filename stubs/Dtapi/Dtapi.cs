// Stand-in for the modulator device's API: only the structs and enums that TmmParsConverter fills
// and reads. No device is driven; the enums keep the order of XsIsdbTmm's, since the converter
// casts between them by value.
namespace Dtapi
{
    public enum DtIsdbtModulation { Dqpsk, Qpsk, Qam16, Qam64 }

    public enum DtIsdbtCodeRate { Rate1_2, Rate2_3, Rate3_4, Rate5_6, Rate7_8 }

    public enum DtIsdbtTimeInterleaving { I0, I1, I2, I3 }

    public enum DtIsdbtGuardItv { Guard1_4, Guard1_8, Guard1_16, Guard1_32 }

    public enum DtIsdbtMode { Mode1, Mode2, Mode3 }

    public struct DtIsdbtLayerPars
    {
        public int m_NumSegments;
        public DtIsdbtModulation m_Modulation;
        public DtIsdbtCodeRate m_CodeRate;
        public DtIsdbtTimeInterleaving m_TimeInterleaving;
    }

    /// <summary>
    /// One transport stream with its layers A, B and C.
    /// </summary>
    public struct DtIsdbtPars
    {
        public int m_BType;
        public bool m_PartialRx;
        public bool m_Emergency;
        public int m_IipPid;
        public DtIsdbtGuardItv m_GuardItv;
        public DtIsdbtMode m_Mode;
        public int m_Fft;
        public DtIsdbtLayerPars m_LayerA;
        public DtIsdbtLayerPars m_LayerB;
        public DtIsdbtLayerPars m_LayerC;
    }

    /// <summary>
    /// The ISDB-Tmm parameters: m_Tss transport streams in m_Tspars, and the I/Q output.
    /// </summary>
    public unsafe struct DtIsdbTmmPars
    {
        public int m_Bandwidth;
        public int m_SubChannel;
        public int m_Tss;
        public DtIsdbtPars* m_Tspars;
        public int m_OutputIqFormat;
        public int m_OutputIqType;
        public double m_OutputIqGain;
    }
}
