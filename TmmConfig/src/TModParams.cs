/*
 * Groups the modulation settings: optional ISDB-Tmm parameters, an optional channel model and the
 * IQ output settings, which the constructor always creates. FromXmlParams and ToXmlParams convert
 * the group to and from ModulationParameters by handing each part to its own class. op_Assign and
 * Equals work the same way for copying and comparing. A null optional part is copied as null by
 * op_Assign and is not written by ToXmlParams.
 */
using System;
using XsIsdbTmm;

namespace TmmConfig
{

	public class TModParams
	{
		private TIsdbTmmParams m_IsdbTmmParams;
		private TChanModParams m_ChanModParams0;
		private TIqOutput m_IqOutput;

		//Public methods

		public TIsdbTmmParams IsdbTmmParams
		{
			get
			{
				return m_IsdbTmmParams;
			}
			set
			{
				this.m_IsdbTmmParams = value;
			}
		}

		public TChanModParams ChanModParams0
		{
			get
			{
				return m_ChanModParams0;
			}
			set
			{
				this.m_ChanModParams0 = value;
			}
		}

		public TIqOutput IqOutput
		{
			get
			{
				return m_IqOutput;
			}
			set
			{
				this.m_IqOutput = value;
			}
		}

		//assignment operator
		public TModParams op_Assign(TModParams tModParams)
		{
			if (this == tModParams)
			{
				return this;
			}

			//erst ISDBTMM params kopieren
			m_IsdbTmmParams = null;
			// A new TIsdbTmmParams is filled through op_Assign, so the two objects do not share
			// it; the layers of its streams are still shared, because TIsdbtTs.op_Assign takes
			// them by reference.
			if (tModParams.m_IsdbTmmParams != null)
			{
				m_IsdbTmmParams = new TIsdbTmmParams();
				m_IsdbTmmParams.op_Assign(tModParams.m_IsdbTmmParams);
			}

			//ChanModParams kopieren
			m_ChanModParams0 = null;
			if (tModParams.m_ChanModParams0 != null)
			{
				m_ChanModParams0 = new TChanModParams();
				m_ChanModParams0.op_Assign(tModParams.m_ChanModParams0);
			}

			//IqOutputKopieren
			m_IqOutput = new TIqOutput();
			// tModParams.m_IqOutput is passed on as is, and this instance always ends with its own
			// new TIqOutput.
			m_IqOutput.op_Assign(tModParams.m_IqOutput);

			return this;
		}

		//Alle Unterparameter Vergleichen
		public bool Equals(TModParams config)
		{

			//ISDB-TMM params vergleichen
			if (this.m_IsdbTmmParams != config.m_IsdbTmmParams)
			{
                // Reached only when the references differ. If exactly one is null the settings
                // count as different; if both are null or both are the same object, the check
                // passes.
                if (this.m_IsdbTmmParams == null)
                {
                    return false;
                }
                if (config.m_IsdbTmmParams == null)
                {
                    return false;
                }
                if (!this.m_IsdbTmmParams.Equals(config.m_IsdbTmmParams))
                {
                    return false;
                }
			}

			//ChannelModel PARAMS vergleichen
			if (this.m_ChanModParams0 != config.m_ChanModParams0)
			{
				if (this.m_ChanModParams0 == null)
				{
					return false;
				}
				if (config.m_ChanModParams0 == null)
				{
					return false;
				}
                if (!this.m_ChanModParams0.Equals(config.m_ChanModParams0))
                {
                    return false;
                }
            }

			// IqOutput is compared last and without a null check.
			return this.m_IqOutput.Equals(config.m_IqOutput);
		}


		//Konstruktoren

		public TModParams()
		{
			this.m_IsdbTmmParams = null;
			this.m_ChanModParams0 = null;
			this.m_IqOutput = new TIqOutput();
		}

		public void FromXmlParams(ModulationParameters extParams)
		{
			m_IsdbTmmParams = null;
			if (extParams._IsdbTmm != null)
			{
				m_IsdbTmmParams = new TIsdbTmmParams();
				m_IsdbTmmParams.FromXmlParams(extParams.IsdbTmm);
			}

			m_ChanModParams0 = null;

			// Only the first channel model is read; any further entries are dropped, and
			// ToXmlParams writes at most one back.
			if (extParams.ChannelModelling.Count >= 1)
			{
				m_ChanModParams0 = new TChanModParams();
				m_ChanModParams0.FromXmlParams(extParams.ChannelModelling[0]);
			}
			m_IqOutput = new TIqOutput();
			m_IqOutput.FromXmlParams(extParams.IqOutput);
		}

		public ModulationParameters ToXmlParams()
		{
			ModulationParameters extParams = new ModulationParameters();

			if (m_IsdbTmmParams != null)
			{
				extParams.IsdbTmm = m_IsdbTmmParams.ToXmlParams();
			}

			if (m_ChanModParams0 != null)
			{
				extParams.ChannelModelling.Add(m_ChanModParams0.ToXmlParams());
			}

			extParams.IqOutput = m_IqOutput.ToXmlParams();
			return extParams;
		}
	}
}
