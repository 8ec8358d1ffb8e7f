namespace DtT2MdEnc
{
	/// <summary>
	/// Summary description for CGenFileDialog.
	/// </summary>
	public class CGenFileDialog
	{
		private string m_LastFilename;

		/// <summary>
		/// The last filename starts empty, never null.
		/// </summary>
		public CGenFileDialog()
		{
			m_LastFilename     = "";
		}
	}
}
