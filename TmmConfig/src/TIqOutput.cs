using System;
using XsIsdbTmm;

namespace TmmConfig
{
    /// <summary>
    /// A wrapper class that contains I/Q file recording configurations.
    /// </summary>
    public class TIqOutput
    {
        /// <summary>
        /// Basename for saving I/Q files.
        /// </summary> 
        private string m_sBasename;

        /// <summary>
        /// Should output files be overwritten (False) or continued (True).
        /// </summary>
        private bool m_bAppendFiles;

        /// <summary>
        /// Number of I/Q frames to be recorded in one output I/Q file.
        /// </summary>
        private int m_nNumFrames;

        /// <summary>
        /// Format of I/Q data.
        /// </summary>
        private XsIsdbTmm.tIqFormat m_IqFormat;

        /// <summary>
        /// Output gain.
        /// </summary>
        private double m_dGain;

        /// <summary>
        /// Serial number of target I/Q board.
        /// </summary>
        private long m_lOutpSerial;

        /// <summary>
        /// Output port number of target I/Q board.
        /// </summary>
        private int m_nOutpPort;

        /// <summary>
        /// RF channel number.
        /// </summary>
        private double m_dOutpRfChannel;

        /// <summary>
        /// RF output level.
        /// </summary>
        private double m_dOutpRfLevel;

        /// <summary>
        /// Base filename for saving I/Q files.
        /// </summary> 
        public string Basename
        {
            set { m_sBasename = value; }
            get { return m_sBasename; }
        }

        /// <summary>
        /// Should output files be overwritten (False) or continued (True).
        /// </summary>
        public bool AppendFiles
        {
            set { m_bAppendFiles = value; }
            get { return m_bAppendFiles; }
        }

        /// <summary>
        /// Number of I/Q frames to be recorded in one output I/Q file.
        /// </summary>
        public int NumFrames
        {
            set { m_nNumFrames = value; }
            get { return m_nNumFrames; }
        }

        /// <summary>
        /// Format of I/Q data.
        /// </summary>
        public XsIsdbTmm.tIqFormat IqFormat
        {
            // Read-only: the format changes only through the constructor, op_Assign or
            // FromXmlParams.
            get { return m_IqFormat; }
        }

        /// <summary>
        /// Digital I/Q data level. (If output port is selected as I/Q, not RF, then this value is used.)
        /// </summary>
        public double Gain
        {
            set { m_dGain = value; }
            get { return m_dGain; }
        }

        /// <summary>
        /// Serial number of target I/Q board.
        /// </summary>
        public long OutpSerial
        {
            set { m_lOutpSerial = value; }
            get { return m_lOutpSerial; }
        }

        /// <summary>
        /// Output port number of target I/Q board.
        /// </summary>
        public int OutpPort
        {
            set { m_nOutpPort = value; }
            get { return m_nOutpPort; }
        }

        /// <summary>
        /// RF channel number.
        /// </summary>
        public double OutpRfChannel
        {
            set { m_dOutpRfChannel = value; }
            get { return m_dOutpRfChannel; }
        }

        /// <summary>
        /// RF output level.
        /// </summary>
        public double OutpRfLevel
        {
            set { m_dOutpRfLevel = value; }
            get { return m_dOutpRfLevel; }
        }

        // Comparison
        /// <summary>
        /// Returns TRUE if current object contents matches the content of the parameter object.
        /// </summary>
        /// <param name="config">Object to be compared with.</param>
        /// <returns>TRUE if comparison succeeded.</returns>
        public bool Equals(TIqOutput config)
        {
            // != on strings compares contents, but null and the empty string still count as
            // different.
            if (m_sBasename != config.m_sBasename) { return false; }
            if (m_bAppendFiles != config.m_bAppendFiles) { return false; }
            if (m_nNumFrames != config.m_nNumFrames) { return false; }
            if (m_IqFormat != config.m_IqFormat) { return false; }
            if (m_dGain != config.m_dGain) { return false; }
            if (m_lOutpSerial != config.m_lOutpSerial) { return false; }
            if (m_nOutpPort != config.m_nOutpPort) { return false; }
            if (m_dOutpRfChannel != config.m_dOutpRfChannel) { return false; }
            if (m_dOutpRfLevel != config.m_dOutpRfLevel) { return false; }
            return true;
        }

        // Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public TIqOutput()
        {
            // An empty basename is what ToXmlParams leaves unset. Serial and port start at -1 and
            // are written out as -1 unless set first.
            m_sBasename = "";
            m_bAppendFiles = false;
            m_nNumFrames = 1;
            m_IqFormat = tIqFormat.sax;
            m_dGain = 5000.0;
            m_lOutpSerial = -1;
            m_nOutpPort = -1;
            m_dOutpRfChannel = 214.714285;
            m_dOutpRfLevel = -27.0;
        }

        // Assignment operator

        /// <summary>
        /// Configuration object assignment operator
        /// </summary>
        /// <param name="iqOut">Assignment tartget object</param>
        /// <returns>Returns self</returns>
        public TIqOutput op_Assign(TIqOutput iqOut)
        {
            // Reference check, so a self copy returns at once. A new field must be copied here and
            // also compared in Equals and mapped in both conversions.
            if (this == iqOut)	// Checking self assignment
                return this;
            m_sBasename = iqOut.m_sBasename;
            m_bAppendFiles = iqOut.m_bAppendFiles;
            m_nNumFrames = iqOut.m_nNumFrames;
            m_IqFormat = iqOut.m_IqFormat;
            m_dGain = iqOut.m_dGain;
            m_lOutpSerial = iqOut.m_lOutpSerial;
            m_nOutpPort = iqOut.m_nOutpPort;
            m_dOutpRfChannel = iqOut.m_dOutpRfChannel;
            m_dOutpRfLevel = iqOut.m_dOutpRfLevel;
            return this;
        }

        // Conversion to generic type
        public void FromXmlParams(ModulationParametersIqOutput extIqOut)
        {
            // Reset first so that input without a basename clears the earlier name instead of
            // keeping it. After this call the basename is never null.
            m_sBasename = "";
            if (extIqOut.basename != null)
                m_sBasename = extIqOut.basename;
            // append_files and num_frames are taken only when their Specified flags are set.
            // Otherwise the values already held stay, and these need not be the constructor
            // defaults when the object is reused.
            if (extIqOut.append_filesSpecified)
                m_bAppendFiles = extIqOut.append_files;
            m_IqFormat = extIqOut.iq_format;
            if (extIqOut.num_framesSpecified)
                m_nNumFrames = extIqOut.num_frames;
            m_dGain = extIqOut.gain;
            m_lOutpSerial = extIqOut.outp_serial;
            m_nOutpPort = extIqOut.outp_port;
            m_dOutpRfChannel = extIqOut.outp_rf_channel;
            m_dOutpRfLevel = extIqOut.outp_rf_level;
        }

        public ModulationParametersIqOutput ToXmlParams()
        {
            ModulationParametersIqOutput extIqOut = new ModulationParametersIqOutput();

            // An empty basename is left null, and FromXmlParams reads a null basename back as an
            // empty string. A null basename also passes this test, so null is written as well.
            if (m_sBasename != "")
                extIqOut.basename = m_sBasename;
            extIqOut.append_files = m_bAppendFiles;
            extIqOut.iq_format = m_IqFormat;
            extIqOut.num_frames = m_nNumFrames;
            extIqOut.gain = m_dGain;
            extIqOut.outp_serial = m_lOutpSerial;
            extIqOut.outp_port = m_nOutpPort;
            extIqOut.outp_rf_channel = m_dOutpRfChannel;
            extIqOut.outp_rf_level = m_dOutpRfLevel;

            return extIqOut;
        }

    }
}
