using System.Data;

namespace VALDATO
{
	/// <summary>
	/// The recorder's text-insertion lists, a row an entry of table "TextSet": the 100 phrases
	/// (Index, PhraseText) or the 26 exception rows (Index, ExceptionText and their options).
	/// </summary>
	public class dsTextSet : DataSet
	{
		public dsTextSet()
		{
			this.DataSetName = "dsTextSet";
			DataTable table = this.Tables.Add("TextSet");
			table.Columns.Add("Index", typeof(int));
			table.Columns.Add("PhraseText", typeof(string)).DefaultValue = "";
			table.Columns.Add("ExceptionText", typeof(string)).DefaultValue = "";
			table.Columns.Add("Count", typeof(int)).DefaultValue = 0;
			table.Columns.Add("ResetTime", typeof(int)).DefaultValue = 0;
			table.Columns.Add("Buzzer", typeof(bool)).DefaultValue = false;
			table.Columns.Add("Flag", typeof(bool)).DefaultValue = false;
			table.Columns.Add("NotifyRemote", typeof(bool)).DefaultValue = false;
			table.Columns.Add("FTP", typeof(bool)).DefaultValue = false;
			table.Columns.Add("DWELL", typeof(int)).DefaultValue = 0;
		}
	}
}
