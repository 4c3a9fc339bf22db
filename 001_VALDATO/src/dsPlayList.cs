using System.Data;

namespace VALDATO
{
	/// <summary>
	/// Entries of the recorder's disk, a row each in table "PlayList": recordings (Type REC) or
	/// alarms (MOTION, SENSOR, with their channel); the times are in the date order asked for.
	/// </summary>
	public class dsPlayList : DataSet
	{
		public dsPlayList()
		{
			this.DataSetName = "dsPlayList";
			DataTable table = this.Tables.Add("PlayList");
			table.Columns.Add("Index", typeof(int));
			table.Columns.Add("EntryID", typeof(string));
			table.Columns.Add("HDDNo", typeof(int));
			table.Columns.Add("Type", typeof(string));
			table.Columns.Add("Channel", typeof(int));
			table.Columns.Add("StartTime", typeof(string));
			table.Columns.Add("EndTime", typeof(string));
		}
	}
}
