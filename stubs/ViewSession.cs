// Stand-in for the Awesome.Iiko.ViewSession library, which no registry serves: it keeps alive the one
// background thread that plug-in views would run on.
using System.Threading;

namespace Awesome.Iiko.ViewSession
{
	public static class ViewSession
	{
		private static readonly ManualResetEventSlim stopping = new ManualResetEventSlim();
		private static Thread thread;

		public static void Initialize()
		{
			stopping.Reset();
			thread = new Thread(stopping.Wait) { IsBackground = true, Name = "ViewSession" };
			thread.Start();
		}

		public static void Shutdown()
		{
			stopping.Set();
			thread.Join();
		}
	}
}
