// Stand-in for the messenger's COM API (MessengerAPI), which exists only on Windows beside the
// messenger. The plug-in takes a MessengerClass in Initialize and keeps no call on it, so this is
// a plain class that lets the plug-in's code run.
namespace MessengerAPI
{
	public class MessengerClass
	{
	}
}
