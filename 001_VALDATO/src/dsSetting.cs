using System.Data;
using System.IO;

namespace VALDATO
{
	/// <summary>
	/// The viewer's settings, kept as the XML file dsSetting.xml beside the program: the users who
	/// may sign in (USERS), the recorders in the device tree (DVR) and the full-screen layouts
	/// (DIVISION_SET, rows of a user's layout DIVISION_CODE 'D1'..'D16' putting CHANNEL_ID on
	/// tile SCREEN_ID; a layout without rows shows the channels in order).
	/// </summary>
	public class dsSetting : DataSet
	{
		public static string FileName = Path.Combine(System.Windows.Forms.Application.StartupPath, "dsSetting.xml");

		public dsSetting()
		{
			this.DataSetName = "dsSetting";
			DataTable t = this.Tables.Add("USERS");
			t.Columns.Add("USER_ID", typeof(string));
			t.Columns.Add("USER_PWD", typeof(string));
			t.PrimaryKey = new DataColumn[] { t.Columns["USER_ID"] };

			t = this.Tables.Add("DVR");
			t.Columns.Add("DVR_IP", typeof(string));
			t.Columns.Add("DVR_PORT", typeof(int));
			t.Columns.Add("DVR_USER", typeof(string));
			t.Columns.Add("DVR_PWD", typeof(string));
			t.PrimaryKey = new DataColumn[] { t.Columns["DVR_IP"], t.Columns["DVR_PORT"] };

			t = this.Tables.Add("DIVISION_SET");
			t.Columns.Add("USER_ID", typeof(string));
			t.Columns.Add("DIVISION_CODE", typeof(string));
			t.Columns.Add("SCREEN_ID", typeof(int));
			t.Columns.Add("CHANNEL_ID", typeof(int));
		}

		public DataTable USERS { get { return this.Tables["USERS"]; } }
		public DataTable DVR { get { return this.Tables["DVR"]; } }
		public DataTable DIVISION_SET { get { return this.Tables["DIVISION_SET"]; } }

		/// <summary>
		/// Reads the settings file; without one the tables stay empty.
		/// </summary>
		public static dsSetting ReadSettings()
		{
			dsSetting ds = new dsSetting();
			if (File.Exists(FileName))
			{
				ds.ReadXml(FileName);
			}
			return ds;
		}

		public void WriteSettings()
		{
			this.WriteXml(FileName);
		}
	}
}
