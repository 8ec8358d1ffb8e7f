using System;

using XsIsdbTmm;

namespace TmmConfig
{
    /// <summary>
    /// A wrapper class that holds input TS file parameters.
    /// </summary>
    public class TTsInFile : TTsSource
    {
        /// <summary>
        /// Name of TS file.
        /// </summary>
        private string m_sTsFile;

        /// <summary>
        /// TS rate in bits per sec.
        /// </summary>
        private int m_TsRate;

        /// <summary>
        /// Modulator inserts synthesized TMCC.
        /// </summary>
        private bool m_HasTmcc;

        /// <summary>
        /// Name of TS file.
        /// </summary>
        public string TsFile
        {
            set { m_sTsFile = value; }
            get { return m_sTsFile; }
        }

        /// <summary>
        /// TS rate in bits per sec.
        /// </summary>
        private int TsRate_rw
        {
            // Private pass-through to m_TsRate. The public virtual TsRate reaches the field only
            // through this property.
            set { m_TsRate = value; }
            get { return m_TsRate; }
        }
        /// <summary>
        /// TS rate in bits per sec.
        /// </summary>
        public virtual int TsRate
        {
            set { TsRate_rw = value; }
            get { return TsRate_rw; }
        }

        /// <summary>
        /// Modulator inserts synthesized TMCC.
        /// </summary>
        private bool HasTmcc_rw
        {
            set { m_HasTmcc = value; }
            get { return m_HasTmcc; }
        }
        /// <summary>
        /// Modulator inserts synthesized TMCC.
        /// </summary>
        public virtual bool HasTmcc
        {
            set { HasTmcc_rw = value; }
            get { return HasTmcc_rw; }
        }

        // Constructor
        /// <summary>
        /// Initialization constructor
        /// </summary>
        /// <param name="file">Path of the TS file</param>
        /// <param name="rate">TS rate</param>
        public TTsInFile(string file, int rate, bool hasTmcc)
        {
            m_sTsFile = file;
            // TsRate and HasTmcc are virtual, so a derived override runs here before the derived
            // constructor body has run.
            TsRate = rate;
            HasTmcc = hasTmcc;
        }

        /// <summary>
        /// Make a copy of myself, to cache the values during the VerifySettings.
        /// </summary>
        /// <returns>The created clone</returns>
        public virtual TTsSource MyClone()
        {
            // Reads the virtual getters, so the clone holds the values an override reports. The
            // clone is always a plain TTsInFile.
            return new TTsInFile(m_sTsFile, TsRate, HasTmcc);
        }

        // Comparison
        /// <summary>
        /// Returns TRUE if current object contents matches the content of the parameter object.
        /// </summary>
        /// <param name="config">Object to be compared with.</param>
        /// <returns>TRUE if comparison succeeded.</returns>
        public virtual bool Equals(TTsSource config)
        {
            // Exact type match: an instance of a class derived from TTsInFile is never equal, not
            // even to itself. A null argument throws NullReferenceException.
            if (config.GetType() != typeof(TTsInFile))
                return false;

            TTsInFile fconfig = (TTsInFile)config;
            // String != compares contents, but null and the empty string still differ.
            if (m_sTsFile != fconfig.m_sTsFile) { return false; }
            if (TsRate != fconfig.TsRate) { return false; }
            if (HasTmcc != fconfig.HasTmcc) { return false; }
            return true;
        }

        // Assignment operator
        /// <summary>
        /// Configuration object assignment operator
        /// </summary>
        /// <param name="infile">Assignment tartget object</param>
        /// <returns>Returns self</returns>
        public TTsInFile op_Assign(TTsInFile infile)
        {
            if (this == infile)	// Checking self assignment
                return this;
            m_sTsFile = infile.m_sTsFile;
            // Copies through the virtual properties, so overrides of TsRate and HasTmcc take part
            // in the copy.
            TsRate = infile.TsRate;
            HasTmcc = infile.HasTmcc;
            return this;
        }
    }
}
