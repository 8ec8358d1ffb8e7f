using XsIsdbTmm;

namespace TmmConfig
{
    public partial class TmmParsConverter
    {
        /// <summary>
        /// Copies the TS's fields and its layers A, B and C into the driver's struct.
        /// </summary>
        public static unsafe void TsParsToDtIsdbtPars(TIsdbtTs ts, Dtapi.DtIsdbtPars* pDtTs)
        {
            pDtTs->m_BType     = (int)ts.BcType;
            pDtTs->m_PartialRx = ts.Partial;
            pDtTs->m_Emergency = ts.Emergency;
            pDtTs->m_IipPid    = ts.IipPid;
            pDtTs->m_GuardItv  = (Dtapi.DtIsdbtGuardItv) ts.GuardItv;
            pDtTs->m_Mode      = (Dtapi.DtIsdbtMode) ts.Mode;
            LayerParsToDtLayerPars(ts.Layers[0], &pDtTs->m_LayerA);
            LayerParsToDtLayerPars(ts.Layers[1], &pDtTs->m_LayerB);
            LayerParsToDtLayerPars(ts.Layers[2], &pDtTs->m_LayerC);
        }

        /// <summary>
        /// Copies the driver's TS fields and layers into ts. A null pointer leaves ts untouched.
        /// </summary>
        public static unsafe void TsParsFromDtIsdbtPars(TIsdbtTs ts, Dtapi.DtIsdbtPars* pDtTs)
        {
            if (pDtTs == null) return; // silently ignore
            ts.BcType    = (tIsdbtBroadcastType) pDtTs->m_BType;
            ts.Partial   = pDtTs->m_PartialRx;
            ts.Emergency = pDtTs->m_Emergency;
            ts.IipPid    = pDtTs->m_IipPid;
            ts.GuardItv  = (tGuardItv) pDtTs->m_GuardItv;
            ts.Mode      = (tIsdbtMode) pDtTs->m_Mode;
            LayerParsFromDtLayerPars(ts.Layers[0], &pDtTs->m_LayerA);
            LayerParsFromDtLayerPars(ts.Layers[1], &pDtTs->m_LayerB);
            LayerParsFromDtLayerPars(ts.Layers[2], &pDtTs->m_LayerC);
        }
    }
}
