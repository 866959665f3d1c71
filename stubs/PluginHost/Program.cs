// Stand-in for the messenger add-on host, which can't run here. It does the host's part and no
// more: it runs a WinForms message loop on its STA main thread, creates the plug-in class by its
// type name, calls Initialize with the host's version (3), an e-mail address and a messenger
// object, lists the plug-in's commands, and hands each typed line to the plug-in on the UI thread:
// "/command argument" goes to ParseCommand, "configure" to Configure (the host's plug-in menu),
// "quit" or the end of input to Uninitialize. What plug-in code throws on the loop is printed, and
// the host goes on; under Mono an exception thrown in a timer's tick leaves the message loop
// instead of reaching Application.ThreadException, so the loop is run again until quit.
//   mono PluginHost.exe [e-mail address]
using System;
using System.Threading;
using System.Windows.Forms;
using BeldeRia.NI3.Plugin.MsgPlus;

namespace PluginHost
{
	public class Program
	{
		const int HostVersion = 3;
		const string PluginTypeName = "BeldeRia.NI3.Plugin.MsgPlus.Plugin, BeldeRia.NI3.Plugin.MsgPlus";

		static Plugin._Plugin _Plugin;
		static Form _Loop;

		[STAThread]
		public static void Main(string[] args)
		{
			Application.ThreadException += (sender, e) => Report(e.Exception);
			_Loop = new Form();
			IntPtr handle = _Loop.Handle;

			_Plugin = (Plugin._Plugin)Activator.CreateInstance(Type.GetType(PluginTypeName, true));
			_Plugin.Initialize(HostVersion, args.Length > 0 ? args[0] : "user@example.com", new MessengerAPI.MessengerClass());

			string name = "";
			int commandCount = 0, tagCount = 0;
			_Plugin.GetPublishInfo(ref name, ref commandCount, ref tagCount);
			Console.WriteLine(name);
			for (int i = 1; i <= commandCount; i++)
			{
				string commandName = "", value = "", help = "";
				_Plugin.GetPublishCommandInfo(i, ref commandName, ref value, ref help);
				Console.WriteLine("/" + value + "  " + commandName);
			}

			new Thread(ReadLines) { IsBackground = true }.Start();
			for (;;)
			{
				try
				{
					Application.Run();
					return;
				}
				catch (Exception ex)
				{
					Report(ex);
				}
			}
		}

		static void ReadLines()
		{
			string line;
			while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
			{
				string typed = line.Trim();
				_Loop.Invoke(new MethodInvoker(() => Take(typed)));
			}
			_Loop.BeginInvoke(new MethodInvoker(() =>
			{
				_Plugin.Uninitialize();
				Console.WriteLine("plug-in uninitialized");
				Application.ExitThread();
			}));
		}

		static void Report(Exception ex)
		{
			Console.WriteLine("plug-in error: " + ex.GetType().Name + ": " + ex.Message);
		}

		static void Take(string typed)
		{
			try
			{
				TakeLine(typed);
			}
			catch (Exception ex)
			{
				Report(ex);
			}
		}

		static void TakeLine(string typed)
		{
			if (typed.StartsWith("/"))
			{
				int space = typed.IndexOf(' ');
				string command = space < 0 ? typed : typed.Substring(0, space);
				string argument = space < 0 ? "" : typed.Substring(space + 1);
				string result = "";
				bool took = _Plugin.ParseCommand(command, argument, null, ref result);
				Console.WriteLine(command + (took ? ": taken by the plug-in" : ": not a plug-in command"));
			}
			else if (typed == "configure")
				_Plugin.Configure();
			else if (typed != "")
				Console.WriteLine("type /command, configure or quit");
		}
	}
}
