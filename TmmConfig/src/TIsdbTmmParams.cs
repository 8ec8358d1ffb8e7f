/*
 * Holds the general ISDB-Tmm settings (bandwidth, guard interval, mode and sub channel) and an
 * ordered list of TIsdbtTs transport streams. The constructor runs Init, which sets the defaults
 * and an empty stream list; SetDefault then adds one default stream. FromXmlParams and ToXmlParams
 * convert to and from ModulationParametersIsdbTmm and delegate each stream to TIsdbtTs. When
 * reading, the general guard interval and mode are pushed down into every stream. op_Assign copies
 * another instance, and Equals compares two of them, both stream by stream.
 */
using System;
using System.Collections;
using XsIsdbTmm;

namespace TmmConfig
{
	public class TIsdbTmmParams
	{
		private tBandwidth m_eBandwidth;
		private tGuardItv m_eGuardItv;
		private tIsdbtMode m_eIsdbtMode;
		private int m_iSubChannel;
		//Liste von TIsdbtTs für Transportstreams
		private ArrayList m_Tss;  // list of TIsdbtTs objects

		//public methods

		public tBandwidth Bandwidth
		{
			get
			{
				return m_eBandwidth;
			}
			set
			{
				this.m_eBandwidth = value;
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
				return m_eIsdbtMode;
			}
			set
			{
				this.m_eIsdbtMode = value;
			}
		}


		public int SubChannel
		{
			get
			{
				return m_iSubChannel;
			}
			set
			{
				this.m_iSubChannel = value;
			}
		}

		public ArrayList Tss
		{
			get
			{
				return m_Tss;
			}
			set
			{
				this.m_Tss = value;
			}
		}


		//assignment operator
		public TIsdbTmmParams op_Assign(TIsdbTmmParams isdbTmmParams)
		{
			if (this == isdbTmmParams)
			{
				return this;
			}

			//copy fields
			m_eBandwidth = isdbTmmParams.m_eBandwidth;
			m_eGuardItv = isdbTmmParams.m_eGuardItv;
			m_eIsdbtMode = isdbTmmParams.m_eIsdbtMode;
			m_iSubChannel = isdbTmmParams.m_iSubChannel;

			//remove old entries from list
			this.m_Tss = new ArrayList();
			for (int i = 0; i < isdbTmmParams.m_Tss.Count; i++)
			{
				// Each stream is copied through TIsdbtTs.op_Assign, which shares the source and
				// the layer objects with the original, so changing a layer of the copy also
				// changes it in isdbTmmParams.
				TIsdbtTs ts = new TIsdbtTs(0);
				ts.op_Assign((TIsdbtTs)isdbTmmParams.m_Tss[i]);
				m_Tss.Add(ts);
			}

			return this;
		}

		public bool Equals(TIsdbTmmParams config)
		{
			if (m_eBandwidth != config.m_eBandwidth)
			{
				return false;
			}
			if (m_eGuardItv != config.m_eGuardItv)
			{
				return false;
			}
			if (m_eIsdbtMode != config.m_eIsdbtMode)
			{
				return false;
			}
			if (m_iSubChannel != config.m_iSubChannel)
			{
				return false;
			}

			if (m_Tss.Count != config.m_Tss.Count)
			{
				return false;
			}
			// Streams are compared by position; TIsdbtTs.Equals checks guard interval and mode
			// only when a stream uses TMCC.
			for (int i = 0; i < m_Tss.Count; i++)
			{
				if (!((TIsdbtTs)m_Tss[i]).Equals((TIsdbtTs)config.m_Tss[i]))
				{
					return false;
				}
			}

			return true;
		}

		public TIsdbTmmParams()
		{
			this.Init();
		}

		//Get_Num_Segments
		public int GetNumSegments()
		{
			// Sums the segments of all layers of all streams. For example, one stream with layers
			// of 1, 12 and 0 segments gives 13, and an empty list gives 0.
			int numSegments = 0;

			for (int i = 0; i < m_Tss.Count; i++)
			{
				numSegments = ((TIsdbtTs)m_Tss[i]).GetNumSegments() + numSegments;
			}
			return numSegments;
		}

		public void Init()
		{
			// bandwidth
			this.m_eBandwidth = tBandwidth._8MHz;

			//Guard interval
			m_eGuardItv = tGuardItv._32;

			//ISDB-Tmm
			m_eIsdbtMode = tIsdbtMode.e1;

			//Subchannel
			m_iSubChannel = 22;

			// Init replaces the stream list with a new empty one, so SetDefault ends with exactly
			// one stream.
			m_Tss = new ArrayList();

		}


		public void SetDefault()
		{
			//Init default values from TIsdbTmmParams
			Init();

			TIsdbtTs ts = new TIsdbtTs(0);
			ts.SetDefault(0);
			m_Tss.Add(ts);
		}

		public void FromXmlParams(ModulationParametersIsdbTmm extParams)
		{
			this.m_eBandwidth = extParams.General.bandwidth;
			this.m_eGuardItv = extParams.General.guard_interval;
			this.m_eIsdbtMode = extParams.General.mode;
			this.m_iSubChannel = extParams.General.sub_channel;

			m_Tss = new ArrayList();

			//TS Liste erstellen
			for (int i = 0; i < extParams.Ts.Count; i++)
			{
				// TIsdbtTs.FromXmlParams does not read guard interval or mode, so they are set
				// here from the general values after it returns.
				TIsdbtTs ts = new TIsdbtTs(0);
				ts.FromXmlParams(extParams.Ts[i]);

				//only change Guard Interval and Mode via Isdb Settings
				ts.GuardItv = m_eGuardItv;
				ts.Mode = m_eIsdbtMode;
				m_Tss.Add(ts);
			}
		}

		public ModulationParametersIsdbTmm ToXmlParams()
		{
			ModulationParametersIsdbTmm extParams = new ModulationParametersIsdbTmm();
			extParams.General.bandwidth = m_eBandwidth;
			extParams.General.guard_interval = m_eGuardItv;
			extParams.General.mode = m_eIsdbtMode;
			extParams.General.sub_channel = m_iSubChannel;

			// TIsdbtTs.ToXmlParams writes no guard interval or mode, so in the XML they are held
			// only in General.
			for (int i = 0; i < m_Tss.Count; i++)
			{
				extParams.Ts.Add(((TIsdbtTs)m_Tss[i]).ToXmlParams());
			}
			return extParams;
		}
	}
}
