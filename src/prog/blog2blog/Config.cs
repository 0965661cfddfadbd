using System.Configuration;

namespace blog2blog
{
	// The program's settings, from App.config's appSettings.
	public class Config
	{
		// the Google sign-in (ClientLogin) address; empty for Google's own
		public string clientLoginUrl
		{
			get { return ConfigurationManager.AppSettings["ClientLoginUrl"] ?? ""; }
		}
	}
}
