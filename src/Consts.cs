/*
 * Compile-time settings read by the plugin entry point: the license module id, logging targets,
 * and release labels attached to log events.
 */
namespace Plugin
{
	public static class Consts
	{
		public const int PluginLicenseModuleId = 21016318;
		public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.example/0";
		public const string ElkUrl = "https://logs.example";
		public const string ReleaseVersion = "10.8.13";
		public const string ReleaseType = "dev";
		public const string ProjectName = "iiko-sailplay";
		/// <summary>
		/// Added to log events as the SourceName property and as a Sentry tag.
		/// </summary>
		public const string SourceName = "plugin";

		public const string PluginName = "Plugin.SailPlay";
	}
}
