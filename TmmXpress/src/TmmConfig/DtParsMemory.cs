using System.Runtime.InteropServices;

namespace TmmConfig
{
    public static class DtParsMemory
    {
        /// <summary>
        /// The most TSs there can be: the TS list holds at most 14.
        /// </summary>
        private const int MaxNumTss = 14;

        /// <summary>
        /// Gives m_Tspars zeroed room for the most TSs when it has none. The caller frees it with
        /// Marshal.FreeHGlobal.
        /// </summary>
        public static unsafe void AllocTsPars(Dtapi.DtIsdbTmmPars* pDtPars)
        {
            if (pDtPars->m_Tspars != null)
                return;
            pDtPars->m_Tspars = (Dtapi.DtIsdbtPars*)Marshal.AllocHGlobal(MaxNumTss * sizeof(Dtapi.DtIsdbtPars));
            for (int i = 0; i < MaxNumTss; i++)
                pDtPars->m_Tspars[i] = default(Dtapi.DtIsdbtPars);
        }
    }
}
