using System;
using XsIsdbTmm;

namespace TmmConfig
{
    /// <summary>
    /// A wrapper class that contains channel model output parameters.
    /// </summary>
    public class TChModPathParams
    {
        /// <summary>
        /// Type of channel model
        /// </summary>
        private tCmType m_Type;

        /// <summary>
        /// Received signal power attenuation relative to (redundant) maximum input level
        /// </summary>
        private double m_dAttenDb;

        /// <summary>
        /// Time difference between the received symbols (-16,000 +16,000) microseconds
        /// </summary>
        private double m_dDelayUs; // Microseconds

        /// <summary>
        /// Phase shift difference (-180,000 - 180,000) degrees
        /// </summary>
        private double m_dPhaseDeg; // Degrees

        /// <summary>
        /// Speed of receiver, 1 -> km/h
        /// </summary>
        private double m_dSpeedKmph; // km/h

        /// <summary>
        /// Type of channel model
        /// </summary>
        public tCmType Type
        {
            // There is no setter; the type changes only through the constructor, op_Assign or
            // FromXmlParams.
            get { return m_Type; }
        }

        /// <summary>
        /// Received signal power attenuation relative to (redundant) maximum input level
        /// </summary>
        public double AttenDb
        {
            set { m_dAttenDb = value; }
            get { return m_dAttenDb; }
        }

        /// <summary>
        /// Time difference between the received symbols (-16,000 +16,000) microseconds
        /// </summary>
        public double DelayUs
        {
            set { m_dDelayUs = value; }
            get { return m_dDelayUs; }
        }

        /// <summary>
        /// Phase shift difference (-180,000 - 180,000) degrees
        /// </summary>
        public double PhaseDeg
        {
            set { m_dPhaseDeg = value; }
            get { return m_dPhaseDeg; }
        }

        /// <summary>
        /// Speed of receiver, 1 -> km/h
        /// </summary>
        public double SpeedKmph
        {
            set { m_dSpeedKmph = value; }
            get { return m_dSpeedKmph; }
        }

        // Comparison
        /// <summary>
        /// Returns TRUE if current object contents matches the content of the parameter object.
        /// </summary>
        /// <param name="config">Object to be compared with.</param>
        /// <returns>TRUE if comparison succeeded.</returns>
        public bool Equals(TChModPathParams config)
        {
            // Doubles are compared exactly, so values that differ only by rounding count as
            // different. A null argument throws NullReferenceException.
            if (m_dAttenDb != config.m_dAttenDb) { return false; }
            if (m_dDelayUs != config.m_dDelayUs) { return false; }
            if (m_dPhaseDeg != config.m_dPhaseDeg) { return false; }
            if (m_dSpeedKmph != config.m_dSpeedKmph) { return false; }
            if (m_Type != config.m_Type) { return false; }
            return true;
        }

        // Constructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public TChModPathParams()
        {
            // Type starts as a constant delay and attenuation at 20 dB; delay, phase and speed
            // start at zero.
            m_Type = tCmType.constant_delay;
            m_dAttenDb = 20.0;
            m_dDelayUs = 0.0;
            m_dPhaseDeg = 0.0;
            m_dSpeedKmph = 0.0;
        }

        // Assignment operator

        /// <summary>
        /// Configuration object assignment operator
        /// </summary>
        /// <param name="chMod">Assignment tartget object</param>
        /// <returns>Returns self</returns>
        public TChModPathParams op_Assign(TChModPathParams chMod)
        {
            // This is a reference check, so assigning an object to itself returns it untouched. A
            // new field must be copied here and also compared in Equals and mapped in both
            // conversions.
            if (this == chMod)	// Checking self assignment
                return this;
            m_Type = chMod.m_Type;
            m_dAttenDb = chMod.m_dAttenDb;
            m_dDelayUs = chMod.m_dDelayUs;
            m_dPhaseDeg = chMod.m_dPhaseDeg;
            m_dSpeedKmph = chMod.m_dSpeedKmph;
            return this;
        }

        // Conversion to generic type
        public void FromXmlParams(ModulationParametersChannelModellingTxmitPath extEp)
        {
            // Every field is overwritten as read, with no Specified flags checked, so nothing from
            // the previous state survives.
            m_dAttenDb = extEp.atten_db;
            m_dDelayUs = extEp.delay_us;
            m_dPhaseDeg = extEp.phase_deg;
            m_dSpeedKmph = extEp.speed_kmph;
            m_Type = extEp.type;
        }

        /// <summary>
        /// Builds a new object on each call, so later changes to this instance do not reach it.
        /// </summary>
        public ModulationParametersChannelModellingTxmitPath ToXmlParams()
        {
            ModulationParametersChannelModellingTxmitPath extEp = new ModulationParametersChannelModellingTxmitPath();

            extEp.atten_db = m_dAttenDb;
            extEp.delay_us = m_dDelayUs;
            extEp.phase_deg = m_dPhaseDeg;
            extEp.speed_kmph = m_dSpeedKmph;
            extEp.type = m_Type;

            return extEp;
        }

    }
}
