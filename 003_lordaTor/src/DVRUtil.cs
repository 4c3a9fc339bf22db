/*
 * Static helpers built around recorder machine codes, which are compared as strings. They tell
 * whether a code supports MPEG-4 or needs divided images, and merge the D variants into their base
 * codes. TestConnect asks a host for its machine code to classify it as reachable, behind a proxy,
 * or timed out, and FixTimeFormat trims a time string.
 */
using System;
using Melralin.BlackBox;
using Melralin.BlackBox.Socket;

namespace lordaTor
{
	/// <summary>
	/// Summary description for DVRUtil.
	/// </summary>
	public class DVRUtil
	{
		public const string MC_3021 = "1334";
		public const string MC_3021D = "1335";
		public const string MC_3024 = "1340";
		public const string MC_3024D = "1341";
		public const string MC_3024M = "1345";
		public const string MC_3024MD = "1346";
		public const string MC_3021M = "1347";
		public const string MC_3021MD = "1348";
		public const int iMC_3024 = 1340;
		public const int iMC_3024D = 1341;
		public const int iMC_3024M = 1345;
		public const int iMC_3024MD = 1346;
		public const int iMC_3021M = 1347;
		public const int iMC_3021MD = 1348;
		public const int ViewerMaxChannel = 16;

		private DVRUtil()
		{}

		/// <summary>
		/// True only for 3024M, 3024MD, 3021M and 3021MD; a null or empty code gives false.
		/// </summary>
		public static bool IsSupportMpeg4(string code)
		{
			bool result = false;

			if (!Util.IsStrNull(code))
			{
				result = MC_3024M.Equals(code) || MC_3024MD.Equals(code) ||
					MC_3021M.Equals(code) || MC_3021MD.Equals(code);
			}

			return result;
		}


		/// <summary>
		/// Only the two 3024M codes qualify; the 3021M codes support MPEG-4 but are excluded here.
		/// </summary>
		public static bool IsNeedDivideImage(string code)
		{
			bool result = false;

			if (!Util.IsStrNull(code))
			{
				result = MC_3024M.Equals(code) || MC_3024MD.Equals(code);
			}

			return result;
		}


		/// <summary>
		/// OK requires a reply that starts with "OK". HttpNeedProxyException gives NeedProxy, and
		/// connection timeouts and WebExceptions give Timeout. Any other exception propagates to
		/// the caller.
		/// </summary>
		public static HttpStatus TestConnect(string host, int port, System.Net.IWebProxy proxy, int expireTime)
		{
			IHttpWrapper http;
			IHttpResult result;
			string str;

			try
			{
				http = new DotNetHttpWrapper();
		
				result = http.Connect("http://" + host + ":" + port +
					"/vb.htm?getmachinecode", proxy, expireTime);

				str = result.GetStringData();
				// A host that answers without OK, as one that answers with an error status, is no
				// recorder that can be reached: Timeout, as for one that never answers.
				if (Util.IsStrNull(str) || !str.StartsWith("OK"))
				{
					return HttpStatus.Timeout;
				}
			}
			catch (HttpNeedProxyException e)
			{
				Console.WriteLine(e);
				return HttpStatus.NeedProxy;
			}
			catch (HttpConnectionTimeout e)
			{
				Console.WriteLine(e);
				return HttpStatus.Timeout;
			}
			catch (System.Net.WebException e)
			{
				Console.WriteLine(e);
				return HttpStatus.Timeout;
			}


			return HttpStatus.OK;
		}

		/// <summary>
		/// Keeps the text before the last '/', so "a/b/c" gives "a/b". A string with no '/', or a
		/// null string, makes Substring or LastIndexOf throw, and the result is null.
		/// </summary>
		public static string FixTimeFormat(string orig)
		{
			string result = null;

			try
			{
				result = orig.Substring(0, orig.LastIndexOf('/'));
			}
			catch
			{
			}

			return result;
		}

		/// <summary>
		/// Maps 3024D, 3024MD, 3021D and 3021MD to their base codes; every other code, including
		/// null, is left unchanged.
		/// </summary>
		public static void MergeMachineCode(ref string machineCode)
		{
			if (!Util.IsStrNull(machineCode))
			{
				if (MC_3024D.Equals(machineCode))
				{
					machineCode = MC_3024;
				}
				else if (MC_3024MD.Equals(machineCode))
				{
					machineCode = MC_3024M;
				}
				else if (MC_3021D.Equals(machineCode))
				{
					machineCode = MC_3021;
				}
				else if (MC_3021MD.Equals(machineCode))
				{
					machineCode = MC_3021M;
				}
			}
		}
	}
}
