using System;
using System.Collections.Generic;

namespace Plugin.SailPlay
{
	public static class Plugin
	{
		/// <summary>
		/// Writes the integration's start message and registers its subscription on the plug-in's
		/// stack, which releases it when the plug-in unloads.
		/// </summary>
		public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
		{
			PluginContext.Log.Information("SailPlay integration started: {ProjectName}, version {ReleaseVersion}, env {ReleaseType}",
				projectName, releaseVersion, releaseType);
			subscriptions.Push(new Subscription());
		}

		public static void Stop()
		{
			PluginContext.Log.Information("SailPlay integration stopped.");
		}

		private sealed class Subscription : IDisposable
		{
			public void Dispose()
			{
				PluginContext.Log.Information("SailPlay subscriptions released.");
			}
		}
	}
}
