using blog2blog.res;

namespace blog2blog
{
	public class ConstReader
	{
		// the string of that name from the Constants resources
		public static string GetString(string name)
		{
			return Constants.ResourceManager.GetString(name, Constants.Culture);
		}
	}
}
