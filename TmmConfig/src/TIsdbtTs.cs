using System;
using XsIsdbTmm;

namespace TmmConfig
{
	/// <summary>
	/// One transport stream, made with three layers, A, B and C, at indices 0, 1 and 2.
	/// GetNumSegments indexes them directly.
	/// </summary>
	public class TIsdbtTs
	{
		private int m_iTsId;
		private tIsdbtBroadcastType m_eBcType;
		private bool m_bPartial;
		private bool m_bEmergency;
		private int m_iIipPid;
		private bool m_bUseTmcc;
		private tGuardItv m_eGuardItv;
		private tIsdbtMode m_eMode;
		private tIsdbtLayer m_eLayerOther;
		//The TMM3x00, TMM4x00 and TMM5x00 support only three hierarchical layers A, B and C
		private TLayerParams[] m_Layers;

		private TTsSource m_Source;

		//public methods
		public int TsId
		{
			get
			{
				return m_iTsId;
			}
			set
			{
				this.m_iTsId = value;
			}
		}

		public tIsdbtBroadcastType BcType
		{
			get
			{
				return m_eBcType;
			}
			set
			{
				this.m_eBcType = value;
			}
		}

		public bool Partial
		{
			get
			{
				return m_bPartial;
			}
			set
			{
				this.m_bPartial = value;
			}
		}

		public bool Emergency
		{
			get
			{
				return m_bEmergency;
			}
			set
			{
				this.m_bEmergency = value;
			}
		}

		public int IipPid
		{
			get
			{
				return m_iIipPid;
			}
			set
			{
				this.m_iIipPid = value;
			}
		}

		public bool UseTmcc
		{
			get
			{
				return m_bUseTmcc;
			}
			set
			{
				this.m_bUseTmcc = value;
			}
		}

		public tGuardItv GuardItv
		{
			get
			{
				return m_eGuardItv;
			}
			set
			{
				this.m_eGuardItv = value;
			}
		}

		public tIsdbtMode Mode
		{
			get
			{
				return m_eMode;
			}
			set
			{
				this.m_eMode = value;
			}
		}

		public tIsdbtLayer LayerOther
		{
			get
			{
				return m_eLayerOther;
			}
		}

		public TLayerParams[] Layers
		{
			get
			{
				return m_Layers;
			}
			set
			{
				this.m_Layers = value;
			}
		}

		public TTsSource Source
		{
			get
			{
				return m_Source;
			}
			set
			{
				this.m_Source = value;
			}
		}

		//Public methods

		public bool Equals(TIsdbtTs config)
		{
			if (m_iTsId != config.m_iTsId)
			{
				return false;
			}
			if (m_eBcType != config.m_eBcType)
			{
				return false;
			}
			if (m_bPartial != config.m_bPartial)
			{
				return false;
			}
			if (m_bEmergency != config.m_bEmergency)
			{
				return false;
			}
			if (m_iIipPid != config.m_iIipPid)
			{
				return false;
			}

			//special handling
			if (m_bUseTmcc != config.m_bUseTmcc)
			{
				return false;
			}
			else if (m_bUseTmcc)
			{
				// Guard interval and mode only count when TMCC is used; otherwise differences in
				// them are ignored.
				if (m_eGuardItv != config.m_eGuardItv)
				{
					return false;
				}
				if (m_eMode != config.m_eMode)
				{
					return false;
				}
			}

			if (m_eLayerOther != config.m_eLayerOther)
			{
				return false;
			}

			if (!m_Source.Equals(config.m_Source))
			{
				return false;
			}

			//Arrays vergleichen
			// Layers are compared by index, so the order A, B, C matters.
			if (m_Layers.Length != config.m_Layers.Length)
			{
				return false;
			}
			for (int i = 0; i < m_Layers.Length; i++)
			{
				if (!m_Layers[i].Equals(config.m_Layers[i]))
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Create a TIsdbtTs and assign
		/// current object to the given Parameters by reference.
		/// </summary>
		/// <param name="isdbTs">Parameters.</param>
		public TIsdbtTs(TIsdbtTs isdbTs)
		{
			op_Assign(isdbTs);
		}

		/// <summary>
		/// Create a TIsdbtTs with default values.
		/// </summary>
		/// <param name="id">The stream id.</param>
		public TIsdbtTs(int id)
		{
			Init(id);
		}

		/// <summary>
		/// The init.
		/// </summary>
		/// <param name="id">The id.</param>
		protected void Init(int id)
		{
			// stream id (or network id)
			m_iTsId = id;            // use as a counter

			//Broadcast type (TV)
			m_eBcType = tIsdbtBroadcastType.b0;	// TV

			m_bPartial = false;        // full TS
			m_bEmergency = false;      // normal operation

			// 8304 - 128 = 8176.
			m_iIipPid = 8304 - 128;

			//initialize
			m_bUseTmcc = false;
			m_eGuardItv = tGuardItv._32;
			m_eMode = tIsdbtMode.e1;
			m_eLayerOther = default(tIsdbtLayer);

			//Zunaechst Source als Datei
			m_Source = new TTsInFile("", 0, false);

			//erstellt Layer A, B und C
			m_Layers = new TLayerParams[3];

			// Order must match the indices used elsewhere: A at 0, B at 1, C at 2.
			m_Layers[0] = new TLayerParams(tIsdbtLayer.eA); // layer A
			m_Layers[1] = new TLayerParams(tIsdbtLayer.eB); // layer B
			m_Layers[2] = new TLayerParams(tIsdbtLayer.eC); // layer C
		}
		//Methode um Default wert zu setzen

		public void SetDefault(int id)
		{
			Init(id);
		}

		/// <summary>
		/// Total segments over the three layers, e.g. 1 + 12 + 0 = 13.
		/// </summary>
		public int GetNumSegments()
		{
			return m_Layers[0].NumSegments + m_Layers[1].NumSegments + m_Layers[2].NumSegments;
		}

		//assignment operator
		public TIsdbtTs op_Assign(TIsdbtTs isdbTs)
		{
			//selbstzuweisung vermeiden
			if (this == isdbTs)
			{
				return this;
			}

			//object vars kopieren
			m_iTsId = isdbTs.m_iTsId;
			m_eBcType = isdbTs.m_eBcType;
			m_bPartial = isdbTs.m_bPartial;
			m_bEmergency = isdbTs.m_bEmergency;
			m_iIipPid = isdbTs.m_iIipPid;
			m_bUseTmcc = isdbTs.m_bUseTmcc;
			m_eGuardItv = isdbTs.m_eGuardItv;
			m_eMode = isdbTs.m_eMode;
			m_eLayerOther = isdbTs.m_eLayerOther;
			// The source and the layer objects are taken over by reference, so both streams
			// share them; a change to a layer shows in both.
			m_Source = isdbTs.m_Source;

			//Arrays kopieren
			m_Layers = (TLayerParams[])isdbTs.m_Layers.Clone();

			return this;
		}

		/// <summary>
		/// Guard interval and mode are not read here: TIsdbTmmParams sets them from its own. New
		/// layer objects are made, so layers shared through op_Assign are not changed.
		/// </summary>
		public void FromXmlParams(ModulationParametersIsdbTmmTS extTs)
		{
			m_iTsId = extTs.id;
			m_eBcType = extTs.broadcast_type;
			m_bPartial = extTs.partial;
			m_bEmergency = extTs.emergency;
			m_iIipPid = extTs.iip_pid;
			m_bUseTmcc = extTs.use_tmcc;
			m_eLayerOther = extTs.layer_other;
			m_Source = new TTsInFile(extTs.in_file ?? "", extTs.ts_rate, extTs.has_tmcc);

			// Layers are taken in XML order: A, B, C.
			for (int i = 0; i < m_Layers.Length && i < extTs.Layer.Count; i++)
			{
				m_Layers[i] = new TLayerParams(extTs.Layer[i].layer);
				m_Layers[i].FromXmlParams(extTs.Layer[i]);
			}
		}

		public ModulationParametersIsdbTmmTS ToXmlParams()
		{
			ModulationParametersIsdbTmmTS extTs = new ModulationParametersIsdbTmmTS();
			extTs.id = m_iTsId;
			extTs.broadcast_type = m_eBcType;
			extTs.partial = m_bPartial;
			extTs.emergency = m_bEmergency;
			extTs.iip_pid = m_iIipPid;
			extTs.use_tmcc = m_bUseTmcc;
			extTs.layer_other = m_eLayerOther;
			// An empty file name is left out, and FromXmlParams reads it back as "".
			TTsInFile inFile = m_Source as TTsInFile;
			if (inFile != null && inFile.TsFile != "")
				extTs.in_file = inFile.TsFile;
			extTs.ts_rate = m_Source.TsRate;
			extTs.has_tmcc = m_Source.HasTmcc;

			for (int i = 0; i < m_Layers.Length; i++)
			{
				extTs.Layer.Add(m_Layers[i].ToXmlParams());
			}
			return extTs;
		}
	}
}
