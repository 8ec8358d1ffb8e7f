using System;

namespace TmmConfig
{
    /// <summary>
    /// Information of one layer of a Transport Stream.
    /// </summary>
    public struct TIsdbTmmLayerInfo
    {
        /// <summary>
        /// Bit rate in bits per sec; negative when unknown.
        /// </summary>
        public int Bitrate;
    }

    /// <summary>
    /// Object class for passing Transport Stream information.
    /// </summary>
    public class TIsdbTmmTsInfo
    {
        /// <summary>
        /// Number of segments, including BST, if ISDB-T or ISDB-TSB modulation is selected.
        /// </summary>
        public int NumSegments;

        /// <summary>
        /// Reserved for future use.
        /// </summary>
        public int SubChannel;

        /// <summary>
        /// Tuning frequency is MHz.
        /// </summary>
        public double TuningFreqMHz;

        public TIsdbTmmLayerInfo[] Layers;

        // Default constructor
        public TIsdbTmmTsInfo()
        {
            // Bitrate is written straight into the new elements, which requires TIsdbTmmLayerInfo
            // to be a struct; for a class type each element would still be null here.
            Layers = new TIsdbTmmLayerInfo[3];
            Layers[0].Bitrate = -1;
            Layers[1].Bitrate = -1;
            Layers[2].Bitrate = -1;
            SubChannel = -1;
            NumSegments = -1;
            TuningFreqMHz = -1.0;
        }
    }
}
