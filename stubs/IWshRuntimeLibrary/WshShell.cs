// Stand-in for the Windows Script Host COM library (IWshRuntimeLibrary), which exists only on
// Windows. It holds only the members Helper.CreateShortcut calls: CreateShortcut(path) returns a
// shortcut whose Save() writes its fields to that file, one "name=value" line each.
using System.IO;

namespace IWshRuntimeLibrary
{
	public interface IWshShell_Class
	{
		object CreateShortcut(string pathLink);
	}

	public class IWshShell_ClassClass : IWshShell_Class
	{
		public object CreateShortcut(string pathLink)
		{
			IWshShortcut_Class shortcut = new IWshShortcut_Class();
			shortcut.FullName = pathLink;
			return shortcut;
		}
	}

	public class IWshShortcut_Class
	{
		public string FullName;
		public string Description;
		public string TargetPath;
		public string WorkingDirectory;
		public string IconLocation;
		public string Arguments;

		public void Save()
		{
			File.WriteAllText(FullName, "Description=" + Description + "\nTargetPath=" + TargetPath + "\nWorkingDirectory=" + WorkingDirectory
				+ "\nIconLocation=" + IconLocation + "\nArguments=" + Arguments + "\n");
		}
	}
}
