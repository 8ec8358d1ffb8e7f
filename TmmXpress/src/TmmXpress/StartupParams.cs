using System;
using System.Windows.Forms;

namespace TmmXpress
{
   public class StartupParams
   {
		// Note we do not follow the .Net coding standard to make it more close to existing code
		private static String ConfigFilename;
	    public static String ConfigFile
	    {
	        get
	        {
	            return ConfigFilename;
	        }
	        set
	        {
	            ConfigFilename = value;
	        }
	    }

		/// <summary>
		/// Parse the startup parameters and initialize the variables.
		/// </summary>
		/// <param name="args">Array with startup parameters.</param>
		/// <returns>True on success, false otherwise</returns>
		public static bool ParseStartUpParams(String[] args)
		{
			// Init to default values
			ConfigFilename = "";

			// No arguments counts as success, with an empty ConfigFilename.
			if( args == null || args.Length == 0 )
				return true;
		
			try
			{
				// Parse cmdline args
				for( int i = 0; i < args.Length; i++ )
				{
					// Help returns false like an error does, but shows the usage as information.
					if( args[i] == "h" || args[i] == "-h" || args[i] == "?" || args[i] == "-?" )
					{
						ShowUsage( false, "" );
						return false;
					}
					else if( args[i] == "-f" )
					{
						// The next argument is taken as the filename. A repeated -f keeps the last
						// one.
						i++;
						if( i >= args.Length )
						{
							throw new ApplicationException( "Filename is missing." );
						}
						ConfigFilename = args[i];
					}
					else
					{
						// Anything else, including a bare filename, is rejected and reported by
						// the catch below.
						throw new ApplicationException( "Unsupported commandline argument." );
					}
				}
			}
			catch( Exception ex )
			{
				ShowUsage( true, ex.Message );
				return false;
			}
			return true;
		}

		private static void ShowUsage( bool error, String message )
		{
			String usage = message + "\nUsage:\n";
			usage += "  TmmXpress [-f config_file]";

			if( error == true )
				MessageBox.Show(usage, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				MessageBox.Show(usage, "Usage", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}
   }
} // end of namespace
