using System.Text.RegularExpressions;

namespace IXVIRO
{
	/// <summary>
	/// State names are paths ("Poll/Answers/x"); a hooked name may hold wildcards.
	/// </summary>
	public static class Names
	{
		public const char Separator = '/';

		public static class Wildcards
		{
			public const string _Any = "*";
		}

		public static string Concat(string a_strName1, string a_strName2)
		{
			return a_strName1 + Separator + a_strName2;
		}

		internal static bool Match(string a_strPattern, string a_strName)
		{
			return Regex.IsMatch(a_strName, "^" + Regex.Escape(a_strPattern).Replace(@"\*", ".*") + "$");
		}
	}
}
