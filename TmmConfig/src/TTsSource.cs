namespace TmmConfig
{
    /// <summary>
    /// The source of a transport stream (TTsInFile), with the members that are used through it.
    /// </summary>
    public interface TTsSource
    {
        /// <summary>
        /// Modulator inserts synthesized TMCC.
        /// </summary>
        bool HasTmcc { get; }

        /// <summary>
        /// TS rate in bits per sec.
        /// </summary>
        int TsRate { get; }

        /// <summary>
        /// Returns TRUE if the contents of both sources match.
        /// </summary>
        bool Equals(TTsSource config);
    }
}
