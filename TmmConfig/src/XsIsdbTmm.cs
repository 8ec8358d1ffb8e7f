/*
 * Defines the object model that XmlSerializer maps to and from the modulation parameters file. The
 * ModulationParameters root holds three parts: the ISDB-TMM settings (general values plus a list
 * of transport streams, each with layers and their PIDs), a list of channel models with transmit
 * paths and noise, and the IQ output settings. Fields with no attribute become child elements of
 * the same name. Lists marked XmlElement are written as repeated elements with no wrapper. Each
 * enum value is written as the text in its XmlEnum attribute. Two members are created the first
 * time their property is read, and two IQ output values are written only once they are set.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XsIsdbTmm
{
    /// <summary>
    /// The configuration file's XML classes, read and written with XmlSerializer. Lists are never
    /// null on a new object.
    /// </summary>
    [XmlRoot("ModulationParameters")]
    public class ModulationParameters
    {
        /// <summary>
        /// Null when the element is absent; the IsdbTmm property creates it when read.
        /// </summary>
        [XmlElement("IsdbTmm")]
        public ModulationParametersIsdbTmm _IsdbTmm;

        /// <summary>
        /// Code should go through this property. Reading it on a loaded file that had no IsdbTmm
        /// element stores a new empty object in _IsdbTmm, and that object is then written on the
        /// next save.
        /// </summary>
        [XmlIgnore]
        public ModulationParametersIsdbTmm IsdbTmm
        {
            get { return _IsdbTmm ?? (_IsdbTmm = new ModulationParametersIsdbTmm()); }
            set { _IsdbTmm = value; }
        }

        /// <summary>
        /// Each model is a ChannelModelling element directly under the root; an empty list writes
        /// none.
        /// </summary>
        [XmlElement("ChannelModelling")]
        public List<ModulationParametersChannelModelling> ChannelModelling = new List<ModulationParametersChannelModelling>();

        /// <summary>
        /// The serializer builds the root with its constructor, so when the file has no IqOutput
        /// element this keeps its new object with default values.
        /// </summary>
        public ModulationParametersIqOutput IqOutput = new ModulationParametersIqOutput();
    }

    public class ModulationParametersIsdbTmm
    {
        public ModulationParametersIsdbTmmGeneral General = new ModulationParametersIsdbTmmGeneral();

        /// <summary>
        /// Each transport stream is a repeated Ts element inside IsdbTmm.
        /// </summary>
        [XmlElement("Ts")]
        public List<ModulationParametersIsdbTmmTS> Ts = new List<ModulationParametersIsdbTmmTS>();
    }

    public class ModulationParametersIsdbTmmGeneral
    {
        public tBandwidth bandwidth;
        public tGuardItv guard_interval;
        public tIsdbtMode mode;
        public int sub_channel;
    }

    public class ModulationParametersIsdbTmmTS
    {
        public int id;
        public tIsdbtBroadcastType broadcast_type;
        public bool partial;
        public bool emergency;
        public int iip_pid;
        public bool use_tmcc;
        public tIsdbtLayer layer_other;
        /// <summary>
        /// The source file's name; null (absent) when there is none.
        /// </summary>
        public string in_file;
        /// <summary>
        /// Bits per second, the unit that TTsSource.TsRate uses.
        /// </summary>
        public int ts_rate;
        public bool has_tmcc;

        [XmlElement("Layer")]
        public List<ModulationParametersIsdbTmmTSLayer> Layer = new List<ModulationParametersIsdbTmmTSLayer>();
    }

    public class ModulationParametersIsdbTmmTSLayer
    {
        public tIsdbtLayer layer;
        public int num_segments;
        public tIsdbtModulation modulation;
        public tIsdbtCodeRate code_rate;
        public tIsdbtTimeInterleaving time_interleaving;

        [XmlElement("Pid")]
        public List<ModulationParametersIsdbTmmTSLayerPid> Pid = new List<ModulationParametersIsdbTmmTSLayerPid>();
    }

    public class ModulationParametersIsdbTmmTSLayerPid
    {
        /// <summary>
        /// Written as a pid attribute on its Pid element rather than as a child element.
        /// </summary>
        [XmlAttribute]
        public int pid;
    }

    public class ModulationParametersChannelModelling
    {
        public bool enable;
        public bool paths_enable;

        [XmlElement("TxmitPath")]
        public List<ModulationParametersChannelModellingTxmitPath> TxmitPath = new List<ModulationParametersChannelModellingTxmitPath>();

        /// <summary>
        /// Null when the element is absent; the Noise property creates it when read.
        /// </summary>
        [XmlElement("Noise")]
        public ModulationParametersChannelModellingNoise _Noise;

        /// <summary>
        /// Works like IsdbTmm on the root: reading it when no Noise element was loaded stores a new
        /// object with snr_db 0, and that object is written from then on.
        /// </summary>
        [XmlIgnore]
        public ModulationParametersChannelModellingNoise Noise
        {
            get { return _Noise ?? (_Noise = new ModulationParametersChannelModellingNoise()); }
            set { _Noise = value; }
        }
    }

    public class ModulationParametersChannelModellingTxmitPath
    {
        public double atten_db;
        public double delay_us;
        public double phase_deg;
        public double speed_kmph;
        public tCmType type;
    }

    public class ModulationParametersChannelModellingNoise
    {
        public double snr_db;
    }

    public class ModulationParametersIqOutput
    {
        private bool m_AppendFiles;
        private int m_NumFrames;

        public string basename;

        /// <summary>
        /// Setting it marks it specified, so that it is written.
        /// </summary>
        public bool append_files
        {
            get { return m_AppendFiles; }
            set { m_AppendFiles = value; append_filesSpecified = true; }
        }

        /// <summary>
        /// Under XmlSerializer's Specified convention, false leaves append_files out of the written
        /// file, and the serializer sets this to true when it reads the element; a new object
        /// starts with false.
        /// </summary>
        [XmlIgnore]
        public bool append_filesSpecified;

        public tIqFormat iq_format;

        /// <summary>
        /// Setting it marks it specified, so that it is written.
        /// </summary>
        public int num_frames
        {
            get { return m_NumFrames; }
            set { m_NumFrames = value; num_framesSpecified = true; }
        }

        /// <summary>
        /// Same convention for num_frames: only a value that was set or loaded is written.
        /// </summary>
        [XmlIgnore]
        public bool num_framesSpecified;

        public double gain;
        public long outp_serial;
        public int outp_port;
        public double outp_rf_channel;
        public double outp_rf_level;
    }

    /// <summary>
    /// The file holds the XmlEnum texts, not the member names, so renaming a member keeps existing
    /// files readable but changing a text does not.
    /// </summary>
    public enum tBandwidth
    {
        /// <summary>
        /// The leading underscore is needed because a C# identifier can't start with a digit; the
        /// file holds the text 6MHz.
        /// </summary>
        [XmlEnum("6MHz")] _6MHz,
        [XmlEnum("7MHz")] _7MHz,
        [XmlEnum("8MHz")] _8MHz,
    }

    public enum tGuardItv
    {
        /// <summary>
        /// Each member stands for the guard fraction in its text, so _4 is written as 1/4 and _32
        /// as 1/32.
        /// </summary>
        [XmlEnum("1/4")] _4,
        [XmlEnum("1/8")] _8,
        [XmlEnum("1/16")] _16,
        [XmlEnum("1/32")] _32,
    }

    public enum tIsdbtMode
    {
        [XmlEnum("mode1")] e1,
        [XmlEnum("mode2")] e2,
        [XmlEnum("mode3")] e3,
    }

    public enum tIsdbtLayer
    {
        [XmlEnum("A")] eA,
        [XmlEnum("B")] eB,
        [XmlEnum("C")] eC,
    }

    public enum tIsdbtModulation
    {
        [XmlEnum("DQPSK")] dqpsk,
        [XmlEnum("QPSK")] qpsk,
        [XmlEnum("16QAM")] qam16,
        [XmlEnum("64QAM")] qam64,
    }

    public enum tIsdbtCodeRate
    {
        [XmlEnum("1/2")] code_rate_1_2,
        [XmlEnum("2/3")] code_rate_2_3,
        [XmlEnum("3/4")] code_rate_3_4,
        [XmlEnum("5/6")] code_rate_5_6,
        [XmlEnum("7/8")] code_rate_7_8,
    }

    /// <summary>
    /// Time interleaving length I; its value in symbols depends on the mode.
    /// </summary>
    public enum tIsdbtTimeInterleaving
    {
        [XmlEnum("I0")] eI0,
        [XmlEnum("I1")] eI1,
        [XmlEnum("I2")] eI2,
        [XmlEnum("I3")] eI3,
    }

    public enum tIsdbtBroadcastType
    {
        [XmlEnum("TV")] b0,
        [XmlEnum("Sound")] b1,
        [XmlEnum("Multimedia")] b2,
    }

    public enum tIqFormat
    {
        [XmlEnum("IF")] IF,
        /// <summary>
        /// Written as IQ, although the member is named I_Q.
        /// </summary>
        [XmlEnum("IQ")] I_Q,
        [XmlEnum("complex")] complex,
        [XmlEnum("disable")] disable,
        [XmlEnum("sax")] sax,
    }

    public enum tCmType
    {
        [XmlEnum("constant_delay")] constant_delay,
        [XmlEnum("constant_doppler")] constant_doppler,
        [XmlEnum("rayleigh_jakes")] rayleigh_jakes,
        [XmlEnum("rayleigh_gaussian")] rayleigh_gaussian,
    }
}
