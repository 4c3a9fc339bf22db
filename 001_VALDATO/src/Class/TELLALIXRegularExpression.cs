using System.Text.RegularExpressions;

namespace VALDATO.Class
{
	/// <summary>
	/// Checks of the texts that are sent to the recorder inside its request strings.
	/// </summary>
	public class TELLALIXRegularExpression
	{
		/// <summary>
		/// Printable ASCII, less the characters that would end or change a "&amp;value=" field of
		/// the request: '&amp;', '=', '?', '#', '%' and '+'. An empty text is allowed.
		/// </summary>
		private static readonly Regex textInsertionRegex = new Regex(@"^[\x20-\x7E-[&=?#%+]]*$");

		/// <summary>
		/// True when the text may be sent as a text-insertion phrase or exception.
		/// </summary>
		public static bool CheckTextInsertionRegex(string strText)
		{
			return strText != null && textInsertionRegex.IsMatch(strText);
		}
	}
}
