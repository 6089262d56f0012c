using Awesome.Iiko.ViewSession;
using Plugin.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Attributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Plugin
{
    /// <summary>
    ///     The point by which iikoFront will determine that this is a plug-in and not a regular dll
    ///     Without the presence of this class in the plugins folder, iikoFront will not recognize the plugin assembly as a plugin.
    /// </summary>
    [PluginLicenseModuleId(Consts.PluginLicenseModuleId)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Disposed in reverse order of registration, so later subscriptions are released before
        /// the ones they may depend on.
        /// </summary>
        private readonly Stack<IDisposable> subscriptions = new Stack<IDisposable>();

        /// <summary>
        ///     The constructor is called when the plugin is loaded. Therefore, it is recommended to perform all initializations precisely in it.
        ///     But at the same time, remember that the UI of the application has not yet been initialized and calling UI constructors or business logic that uses the UI is impossible.
        ///     All such calls should be in lambdas in the business logic of the plugin.
        /// </summary>
        public EntryPoint()
        {
            // Any failure here is caught and written to the terminal log so the host does not
            // abort loading; the plugin may then run partly initialized.
            try
            {
                // The logger must exist before the integration starts, so its startup messages
                // reach Sentry and the terminal log.
                InitializeComponents();
                ViewSession.Initialize();
				SailPlay.Plugin.Run(subscriptions, Consts.ProjectName, Consts.ReleaseType, Consts.ReleaseVersion);
				// Logged at Warning because Sentry only sends events at Warning or above, so this
				// startup record reaches it.
				Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}",
						Consts.ProjectName, Consts.ReleaseVersion, Consts.ReleaseType);
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        private void InitializeComponents()
        {
            InitializeLogger();
            SailPlay.PluginContext.Initialize();
        }

        /// <summary>
        /// Every entry carries project, source, release and environment as properties, and Sentry
        /// events also carry terminal and restaurant tags.
        /// </summary>
        private static void InitializeLogger()
        {
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
				.WriteTo.Sentry(item =>
				{
					item.Dsn = Consts.SentryDsn;
					// Sends default personal data to Sentry.
					item.SendDefaultPii = true;
					item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
					item.MaxBreadcrumbs = 100;
					item.Environment = Consts.ReleaseType;
					item.Release = Consts.ReleaseVersion;
					// Information and above become breadcrumbs, up to 100 kept; only Warning and
					// above become Sentry events.
					item.MinimumBreadcrumbLevel = Serilog.Events.LogEventLevel.Information;
					item.MinimumEventLevel = Serilog.Events.LogEventLevel.Warning;
					item.DefaultTags.Add("ProjectName", Consts.ProjectName);
					item.DefaultTags.Add("SourceName", Consts.SourceName);
					item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
					item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
					AddIikoTags(item);
				})
				.WriteTo.IikoSink()
				.CreateLogger();
        }

		/// <summary>
		/// Runs while the logger is built, so host operations must already be available; a failure
		/// here aborts the whole constructor.
		/// </summary>
		private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
		{
			var terminal = PluginContext.Operations.GetHostTerminal();
			item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
			item.DefaultTags.Add("TerminalName", terminal.Name);

			var restaurant = PluginContext.Operations.GetHostRestaurant();
			item.DefaultTags.Add("RestaurantName", restaurant.Name);
			item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
		}

		#region IDisposable implementation

		/// <summary>
		/// Stops the integration first, then releases subscriptions, then the view session, and
		/// flushes logs last so shutdown errors are still written.
		/// </summary>
		public void Dispose()
        {
            try
            {
                // InvalidComObjectException is ignored because host COM objects may already be
                // released during shutdown.
                SailPlay.Plugin.Stop();
            }
            catch (InvalidComObjectException) { }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
            // Each subscription is disposed in its own try so one failure does not leave the rest
            // undisposed.
            while (subscriptions.Any())
            {
                try
                {
                    subscriptions.Pop().Dispose();
                }
                catch (InvalidComObjectException) { }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }
            try
            {
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Flushes pending Sentry events before the plugin unloads.
            Log.CloseAndFlush();

            PluginContext.Log.Info("Plugin stopped.");
        }

        #endregion
    }
}
