/*
 * Describes one layer of a transport stream: its segment count, modulation, code rate, time
 * interleaving and an ordered list of PIDs. Init gives the defaults used by both the constructor
 * and SetDefault. FromXmlParams and ToXmlParams map these fields one to one onto
 * ModulationParametersIsdbTmmTSLayer, with each PID wrapped in its own Pid element. op_Assign
 * copies another layer into this one, and Equals compares two layers field by field.
 */
using System;
using System.Collections.Generic;
using XsIsdbTmm;


namespace TmmConfig
{

	/// <summary>
	/// Settings of one hierarchical layer and its PIDs. The layer has no setter here and changes
	/// only through Init, op_Assign or FromXmlParams.
	/// </summary>
	public class TLayerParams
	{
		private tIsdbtLayer m_eLayer;
		private int m_iSegNum;
		private tIsdbtModulation m_eModulation;
		private tIsdbtCodeRate m_eCodeRate ;
		private tIsdbtTimeInterleaving m_eTimeInterleaving;

		// Liste von PIDs
		private List<int> m_PidList;

		//Get_Methoden
		public tIsdbtLayer Layer
		{
			get
			{
				return m_eLayer;
			}
		}

		public int NumSegments
		{
			get
			{
				return m_iSegNum;
			}
			set
			{
				this.m_iSegNum = value;
			}
		}

		public tIsdbtModulation Modulation
		{
			get
			{
				return m_eModulation;
			}
			set
			{
				this.m_eModulation = value;
			}
		}


		public tIsdbtCodeRate CodeRate
		{
			get
			{
				return m_eCodeRate;
			}
			set
			{
				this.m_eCodeRate = value;
			}
		}

		public tIsdbtTimeInterleaving TimeInterleaving
		{
			get
			{
				return m_eTimeInterleaving;
			}
			set
			{
				this.m_eTimeInterleaving = value;
			}
		}

		/// <summary>
		/// Returns the live list, not a copy; changes made through it show up in Equals and
		/// ToXmlParams.
		/// </summary>
		public List<int> Pids
		{
			get
			{
				return m_PidList;
			}
			set
			{
				this.m_PidList = value;
			}
		}

		//Public methods
		public bool Equals(TLayerParams config)
		{
			if (m_eLayer != config.m_eLayer)
			{
				return false;
			}
			if (m_iSegNum != config.m_iSegNum)
			{
				return false;
			}
			if (m_eModulation != config.m_eModulation)
			{
				return false;
			}
			if (m_eCodeRate!= config.m_eCodeRate)
			{
				return false;
			}
			if (m_eTimeInterleaving != config.m_eTimeInterleaving)
			{
				return false;
			}

			//PID-Listen Vergleichen
			if (m_PidList.Count != config.m_PidList.Count)
			{
				return false;
			}
			// PIDs are compared by position, so [100, 200] and [200, 100] are different.
			for (int i = 0; i < m_PidList.Count; i++)
			{
				if (m_PidList[i] != config.m_PidList[i])
				{
					return false;
				}
			}

			return true;
		}

		public TLayerParams(tIsdbtLayer layer)
		{
			this.Init(layer);
		}

		/// <summary>
		/// Defaults are no segments, DQPSK, code rate 3/4, time interleaving eI0 and an empty PID
		/// list, so TIsdbtTs.GetNumSegments gives 0 for a freshly made stream.
		/// </summary>
		private void Init(tIsdbtLayer layer)
		{
			// the A, B or C layer
			this.m_eLayer = layer;

			// number of segments for this layer
			this.m_iSegNum = 0;

			// modulation 
			this.m_eModulation = tIsdbtModulation.dqpsk;

			// code rate
			this.m_eCodeRate = tIsdbtCodeRate.code_rate_3_4;

			// time interleaving
			this.m_eTimeInterleaving = tIsdbtTimeInterleaving.eI0;

			//Liste der PIDs
			this.m_PidList = new List<int>();
		}

		//Methode um defaultwerte zu setzten
		public void SetDefault(tIsdbtLayer layer)
		{
			Init(layer);
		}
       
        //assignment operator
		public TLayerParams op_Assign(TLayerParams layerParams)
		{
			//selbstzuweisung vermeiden
			if (this == layerParams)
			{
				return this;
			}

			//felder kopieren
			this.m_eLayer = layerParams.m_eLayer;
			this.m_iSegNum = layerParams.m_iSegNum;
			this.m_eModulation = layerParams.m_eModulation;
			this.m_eCodeRate = layerParams.m_eCodeRate;
			this.m_eTimeInterleaving = layerParams.m_eTimeInterleaving;

			//Liste kopieren
			this.m_PidList = new List<int>();
			// The PIDs go into a new list, so, unlike the layer objects in TIsdbtTs.op_Assign, the
			// two layers do not share their PID list.
			for (int i = 0; i < layerParams.m_PidList.Count; i++)
			{
				this.m_PidList.Add(layerParams.m_PidList[i]);
			}

			return this;
		}



		public void FromXmlParams(ModulationParametersIsdbTmmTSLayer extLayer)
		{
			m_eLayer = extLayer.layer;
			m_iSegNum = extLayer.num_segments;
			m_eModulation = extLayer.modulation;
			m_eCodeRate = extLayer.code_rate;
			m_eTimeInterleaving = extLayer.time_interleaving;
			// PIDs are appended to the current list, which is not cleared first;
			// TIsdbtTs.FromXmlParams calls this on a newly made layer, whose list is empty.
			for (int i = 0; i < extLayer.Pid.Count; i++)
			{
				this.m_PidList.Add(extLayer.Pid[i].pid);
			}
		}

		public ModulationParametersIsdbTmmTSLayer ToXmlParams()
		{
			ModulationParametersIsdbTmmTSLayer extLayer = new ModulationParametersIsdbTmmTSLayer();
			extLayer.layer = m_eLayer;
			extLayer.num_segments = m_iSegNum;
			extLayer.modulation = m_eModulation;
			extLayer.code_rate = m_eCodeRate ;
			extLayer.time_interleaving = m_eTimeInterleaving;
			// One Pid element is made per list entry, in list order, so an empty list writes no
			// Pid elements.
			for (int i = 0; i < m_PidList.Count; i++)
			{
				ModulationParametersIsdbTmmTSLayerPid pid = new ModulationParametersIsdbTmmTSLayerPid();
				pid.pid = m_PidList[i];
				extLayer.Pid.Add(pid);
			}

			return extLayer;
		}
	}
}
