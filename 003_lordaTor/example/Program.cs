// The library's example: a DivisionMonitor on a form, running the live channels of one recorder.
//   mono Example.exe <address> <port> <machineCode> <channels>
// It first writes on the console whether the recorder answers: OK, NeedProxy or Timeout.
// The status line shows the recording, alarm and disk-full events that the monitor raises.
using System;
using System.Drawing;
using System.Windows.Forms;
using lordaTor;

namespace Example
{
	public static class Program
	{
		[STAThread]
		public static void Main(string[] args)
		{
			if (args.Length < 4)
			{
				Console.Error.WriteLine("usage: Example <address> <port> <machineCode> <channels>");
				return;
			}
			string host = args[0];
			int port = int.Parse(args[1]);
			string machineCode = args[2];
			int channels = int.Parse(args[3]);
			Console.WriteLine("TestConnect " + host + ":" + port + ": " + DVRUtil.TestConnect(host, port, null, 3000));

			Form form = new Form();
			form.Text = "DVR " + machineCode + " at " + host + ":" + port;
			form.ClientSize = new Size(800, 600);
			Label status = new Label();
			status.Dock = DockStyle.Bottom;
			status.Height = 20;
			DivisionMonitor dm = new DivisionMonitor();
			dm.Dock = DockStyle.Fill;
			form.Controls.Add(dm);
			form.Controls.Add(status);

			dm.TargetMachineCode = machineCode;
			dm.DivisionMode = channels > 9 ? DivisionMode.Division16 : channels > 4 ? DivisionMode.Division9
				: channels > 1 ? DivisionMode.Division4 : DivisionMode.Division1;
			// MPEG-4 models: a video receiver decodes the GOPs (1345/1346: four channels in a picture);
			// the 1240 sends every channel in one sequence reply; the 1340 inserts text on its tiles
			if (DVRUtil.IsSupportMpeg4(machineCode))
				dm.VideoReceiver = new DVRVideoReceiver(host, port, null, DVRUtil.IsNeedDivideImage(machineCode));
			dm.SupportMultiPlay = machineCode != "1240";
			dm.AllowDispTextInsertion = machineCode == DVRUtil.MC_3024;
			for (int i = 1; i <= channels && i <= dm.Channels.Count; i++)
			{
				dm.Channels[i].Uri = new Uri("http://" + host + ":" + port + (dm.SupportMultiPlay ? "/image.jpg?ch=" + i : "/sequence.jpg"));
				dm.Channels[i].RealChannelID = i;
				dm.Channels[i].ChannelTitle = "Camera " + i;
			}

			Action<string> show = text => status.BeginInvoke((MethodInvoker)(() => status.Text = DateTime.Now.ToLongTimeString() + "  " + text));
			dm.AddOnWorkStateRecChanged((s, e) => show("recording: " + e.NewRecWorkState));
			dm.AddOnWorkStateNotifyIconMotionAlarmChanged((s, e) => show("CH " + e.SenderChannel.RealChannelID + " motion: " + e.NewMotionAlarmWorkState));
			dm.AddOnWorkStateNotifyIconSensorAlarmChanged((s, e) => show("CH " + e.SenderChannel.RealChannelID + " sensor: " + e.NewSensorAlarmWorkState));
			dm.AddOnWorkStateDiskFullChanged((s, e) => show("disk: " + e.NewDiskFullWorkState));
			dm.AddOnConnectFail((s, e) => show("CH " + e.SenderChannel.RealChannelID + ": " + e.ResponseString));

			form.Shown += (s, e) => { dm.AllRun(); dm.StartDetectAlarm(); };
			form.FormClosing += (s, e) => { dm.StopDetectAlarm(); dm.AllStop(); };
			Application.Run(form);
		}
	}
}
