/*
 * Copies ISDB-Tmm settings in both directions between managed parameter objects and unmanaged
 * Dtapi structures reached through pointers. The whole-multiplex methods hand each transport
 * stream to per-TS converters, and the layer methods cover one layer. Enums are cast across the
 * two sides, so their numeric values must line up. Guard interval and mode are held once on the
 * managed side but per TS in the Dtapi structure.
 */
using System.Collections.Generic;
using XsIsdbTmm;

namespace TmmConfig
{
    public partial class TmmParsConverter
    {
        public static unsafe void LayerParsFromDtLayerPars(TLayerParams layerPars, Dtapi.DtIsdbtLayerPars* pDtLayer)
        {
            if (pDtLayer == null) return; // silently ignore
            layerPars.NumSegments     = pDtLayer->m_NumSegments;
            layerPars.Modulation      = (tIsdbtModulation)   pDtLayer->m_Modulation;
            layerPars.CodeRate        = (tIsdbtCodeRate)     pDtLayer->m_CodeRate;
            layerPars.TimeInterleaving= (tIsdbtTimeInterleaving)   pDtLayer->m_TimeInterleaving;
            // Pids is replaced with an empty list, so any PIDs already on layerPars are dropped.
            layerPars.Pids = new List<int>();
        }

        public static unsafe void LayerParsToDtLayerPars(TLayerParams layerPars, Dtapi.DtIsdbtLayerPars* pDtLayer)
        {
            // Unlike the reverse method this has no null check, so pDtLayer must point to a valid
            // structure.
            pDtLayer->m_NumSegments = layerPars.NumSegments;
            pDtLayer->m_Modulation  = (Dtapi.DtIsdbtModulation) layerPars.Modulation;
            pDtLayer->m_CodeRate    = (Dtapi.DtIsdbtCodeRate) layerPars.CodeRate;
            pDtLayer->m_TimeInterleaving = (Dtapi.DtIsdbtTimeInterleaving) layerPars.TimeInterleaving;
        }

        public static unsafe void TmmParsFromDtIsdbTmmPars(TIsdbTmmParams @params, Dtapi.DtIsdbTmmPars *pDtPars)
        {
            if (pDtPars == null) return; // silently ignore
            @params.Bandwidth    = (tBandwidth)  pDtPars->m_Bandwidth;
            @params.SubChannel   = pDtPars->m_SubChannel;
            // With zero TSs, GuardItv and Mode keep whatever values @params already had.
            if (pDtPars->m_Tss > 0)
            {
                // If there is at least one TS present, take these parameters from the first one:
                @params.GuardItv = (tGuardItv) pDtPars->m_Tspars[0].m_GuardItv;
                @params.Mode     = (tIsdbtMode) pDtPars->m_Tspars[0].m_Mode;
            }

            // Tss is rebuilt from scratch, and each TIsdbtTs gets its index i and is filled from
            // entry i of m_Tspars.
            @params.Tss = new System.Collections.ArrayList();
            for (int i = 0; i < pDtPars->m_Tss; i++) // for all Ts
            {
                TIsdbtTs ts = new TIsdbtTs(i);
                Dtapi.DtIsdbtPars* pTsPars = &(pDtPars->m_Tspars[i]);
                // fill the ts params with data from the given pars. TsParsFromDtIsdbtPars contains the necessary knowledge to do this
                TmmConfig.TmmParsConverter.TsParsFromDtIsdbtPars(ts, pTsPars);
                @params.Tss.Add(ts);
            }
        }

        public static unsafe void TmmParsToDtIsdbTmmPars(TIsdbTmmParams @params, TIqOutput iqOut, Dtapi.DtIsdbTmmPars *pDtPars)
        {
            if (pDtPars == null) return;    // silently ignore
            // This is called before any field of pDtPars is written.
            DtParsMemory.AllocTsPars(pDtPars);
            pDtPars->m_Bandwidth  = (int)@params.Bandwidth;
            pDtPars->m_SubChannel = @params.SubChannel;
            pDtPars->m_Tss        = @params.Tss.Count;
            for (int i=0; i<@params.Tss.Count; i++) // for all Ts
            {
                Dtapi.DtIsdbtPars* pTsPars = &(pDtPars->m_Tspars[i]);
                // fill the ts params with the given data  from the ts
                TmmConfig.TmmParsConverter.TsParsToDtIsdbtPars((TIsdbtTs)@params.Tss[i], pTsPars);
                // These are written after the per-TS conversion, so every entry ends up with the
                // single managed guard interval and mode, the reverse of reading them from entry
                // 0.
                pDtPars->m_Tspars[i].m_GuardItv  = (Dtapi.DtIsdbtGuardItv) @params.GuardItv;
                pDtPars->m_Tspars[i].m_Mode       = (Dtapi.DtIsdbtMode)     @params.Mode;
                // Because & binds tighter than |, bits 4 to 7 of m_Fft are cleared and then the
                // bandwidth value is ORed in; e.g. m_Fft 0x35 with bandwidth 0x10 gives 0x05 |
                // 0x10 = 0x15.
                pDtPars->m_Tspars[i].m_Fft        = pDtPars->m_Tspars[i].m_Fft  & ~0xF0 | pDtPars->m_Bandwidth; // just to be sure it is overruled
            }

            // IF sets IQ type 1, while I_Q and complex both give format 1 and type 0; disable sets
            // only the format to 0, leaving type and gain as before, and any other value changes
            // none of the three.
            switch (iqOut.IqFormat)
            {
                case tIqFormat.IF:
                    pDtPars->m_OutputIqFormat = 1;
                    pDtPars->m_OutputIqType   = 1;
                    pDtPars->m_OutputIqGain   = iqOut.Gain;
                    break;
                case tIqFormat.I_Q:
                    pDtPars->m_OutputIqFormat = 1;
                    pDtPars->m_OutputIqType   = 0;
                    pDtPars->m_OutputIqGain   = iqOut.Gain;
                    break;
                case tIqFormat.complex:
                    pDtPars->m_OutputIqFormat = 1;
                    pDtPars->m_OutputIqType   = 0;
                    pDtPars->m_OutputIqGain   = iqOut.Gain;
                    break;
                case tIqFormat.disable:
                    pDtPars->m_OutputIqFormat = 0;
                    break;
                default:
                    // silently ignore
                    break;
            }
        }
    }
}
