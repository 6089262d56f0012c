using Serilog;

namespace Plugin.SailPlay
{
	public static class PluginContext
	{
		/// <summary>
		/// The integration's logger, taken from the plug-in's, so Initialize must run after the
		/// plug-in's logger is built.
		/// </summary>
		public static ILogger Log { get; private set; }

		public static void Initialize()
		{
			Log = Serilog.Log.ForContext("SourceContext", Consts.PluginName);
		}
	}
}
