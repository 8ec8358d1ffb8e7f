/*
 * Holds the channel-modelling settings of a modulation: an on/off flag, a signal-to-noise ratio in
 * dB with its own flag, a paths flag and an ordered list of TChModPathParams. FromXmlParams and
 * ToXmlParams convert to and from XsIsdbTmm.ModulationParametersChannelModelling, handing each
 * path entry to TChModPathParams for its own conversion. op_Assign copies another instance into
 * this one, and Equals compares two of them field by field and then path by path.
 */
using System;
using System.Collections;

namespace TmmConfig
{

	public class TChanModParams
	{
		private bool m_bEnabled;
		private double m_dSnrDb;
		private bool m_bSnrEnabled;
		private bool m_bPathsEnabled;
		//Liste von TChModPathParams für die verschiedenen Pfade
		private ArrayList m_TxmitPaths;

		//Public methods
		public bool Enabled
		{
			get
			{
				return m_bEnabled;
			}
			set
			{
				this.m_bEnabled = value;
			}
		}


		public double SnrDb
		{
			get
			{
				return m_dSnrDb;
			}
			set
			{
				this.m_dSnrDb = value;
			}
		}


		public bool SnrDbEnabled
		{
			get
			{
				return m_bSnrEnabled;
			}
			set
			{
				this.m_bSnrEnabled = value;
			}
		}


		public bool PathsEnabled
		{
			get
			{
				return m_bPathsEnabled;
			}
			set
			{
				this.m_bPathsEnabled = value;
			}
		}
		/// <summary>
		/// Entries must be TChModPathParams: Equals, op_Assign and ToXmlParams cast each one and
		/// throw InvalidCastException on anything else.
		/// </summary>
		public ArrayList TxmitPaths
		{
			get
			{
				return m_TxmitPaths;
			}
			set
			{
				this.m_TxmitPaths = value;
			}
		}

		//public methods

		public bool Equals(TChanModParams config)
		{
			//boolsche werte vergleichen
			if (m_bEnabled != config.m_bEnabled)
			{
				return false;
			}
			// The SNR value is compared even when SnrDbEnabled is false, so two settings that
			// differ only in an unused SNR count as different.
			if (m_dSnrDb != config.m_dSnrDb)
			{
				return false;
			}
			if (m_bSnrEnabled != config.m_bSnrEnabled)
			{
				return false;
			}
			if (m_bPathsEnabled != config.m_bPathsEnabled)
			{
				return false;
			}

			//Listen vergleichen
			if (m_TxmitPaths.Count != config.m_TxmitPaths.Count)
			{
				return false;
			}

			// Paths are compared by position, so the same paths in another order make the result
			// false.
			for (int i = 0; i < m_TxmitPaths.Count; i++)
			{
				if (!((TChModPathParams)m_TxmitPaths[i]).Equals((TChModPathParams)config.m_TxmitPaths[i]))
				{
					return false;
				}
			}

			return true;
		}

		public TChanModParams()
		{
			this.m_bEnabled = false;
			this.m_dSnrDb = 0D;
			this.m_bSnrEnabled = false;
			this.m_bPathsEnabled = false;
			this.m_TxmitPaths = new ArrayList();
		}

		//assignment operator
		public TChanModParams op_Assign(TChanModParams chMod)
		{
			if (this == chMod)
			{
				return this;
			}

			this.m_bEnabled = chMod.m_bEnabled;
			this.m_dSnrDb = chMod.m_dSnrDb;
			this.m_bSnrEnabled = chMod.m_bSnrEnabled;
			this.m_bPathsEnabled = chMod.m_bPathsEnabled;

			//remove old entries from list
			this.m_TxmitPaths = new ArrayList();
			// A new TChModPathParams is made for each entry and filled through its op_Assign, so
			// the two instances share neither the list nor the path objects.
			for (int i = 0; i < chMod.m_TxmitPaths.Count; i++)
			{
				TChModPathParams chModPath = new TChModPathParams();
				chModPath.op_Assign((TChModPathParams)chMod.m_TxmitPaths[i]);
				m_TxmitPaths.Add(chModPath);
			}

			return this;
		}

		public void FromXmlParams(XsIsdbTmm.ModulationParametersChannelModelling extCm)
		{
			m_bEnabled = extCm.enable;
			// SNR counts as enabled only when the Noise element is present; otherwise m_dSnrDb
			// keeps whatever value it had before.
			m_bSnrEnabled = extCm._Noise != null;
			if (m_bSnrEnabled)
			{
				this.m_dSnrDb = extCm.Noise.snr_db;
			}
			this.m_bPathsEnabled = extCm.paths_enable;

			//remove old entries from list
			m_TxmitPaths = new ArrayList();
			for (int i = 0; i < extCm.TxmitPath.Count; i++)
			{
				TChModPathParams chModPath = new TChModPathParams();
				chModPath.FromXmlParams(extCm.TxmitPath[i]);
				m_TxmitPaths.Add(chModPath);
			}
		}

		public XsIsdbTmm.ModulationParametersChannelModelling ToXmlParams()
		{
			XsIsdbTmm.ModulationParametersChannelModelling xmlCm = new XsIsdbTmm.ModulationParametersChannelModelling();
			xmlCm.enable = m_bEnabled;
			// When SNR is disabled nothing is assigned to Noise, so the stored m_dSnrDb is not
			// carried into the XML.
			if (m_bSnrEnabled)
			{
				xmlCm.Noise.snr_db = m_dSnrDb;
			}
			xmlCm.paths_enable = m_bPathsEnabled;						

			for (int i = 0; i < m_TxmitPaths.Count; i++)
			{
				xmlCm.TxmitPath.Add(((TChModPathParams)m_TxmitPaths[i]).ToXmlParams());
			}
                
			return xmlCm;
		}
	}

}
