/*
 * Tests the plug-in's load and unload by playing the host. Each test fills the static terminal log
 * and operations through Host, creates and disposes EntryPoint, then checks the lines that the
 * recording TerminalLog gathered. Sentry events are caught by a scope processor instead of being
 * sent. The last test drives the IikoSink logger directly to check its level mapping and number
 * formatting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Plugin.Extensions;
using Resto.Front.Api;
using Sentry;
using Serilog;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
	/// <summary>
	/// Each test plays the host: it sets the terminal log and operations, then creates and disposes
	/// the plug-in.
	/// </summary>
	public class PluginTests
	{
		/// <summary>
		/// Static so that the expected TerminalId tag can be compared with the Id that Operations
		/// reports.
		/// </summary>
		private static readonly Guid TerminalId = Guid.NewGuid();

		/// <summary>
		/// Every test shares the static PluginContext, so each test must call this before creating
		/// the plug-in; passing null operations makes load fail.
		/// </summary>
		private static TerminalLog Host(IOperationService operations)
		{
			var log = new TerminalLog();
			PluginContext.Log = log;
			PluginContext.Operations = operations;
			return log;
		}

		[Fact]
		public void Load_WritesStartToTerminalLog_AndWarningsReachSentryWithHostTags()
		{
			var log = Host(new Operations());
			var events = new List<SentryEvent>();
			using (new EntryPoint())
			{
				// The processor records each event raised after this point and returns null, which
				// drops the event instead of sending it. Only the warning is expected, so
				// Information stays below the event level.
				SentrySdk.ConfigureScope(scope => scope.AddEventProcessor(e => { events.Add(e); return null; }));
				Log.Warning("Late warning");
				Log.Information("Late information");
			}

			// Lines[0] and Lines[1] are the two start lines written at load.
			Assert.Matches("^Info SailPlay integration started: .*iiko-sailplay.*10.8.13.*dev", log.Lines[0]);
			Assert.Matches("^Warn Start project:.*iiko-sailplay.*10.8.13.*dev", log.Lines[1]);
			var sentryEvent = Assert.Single(events);
			Assert.Equal("Late warning", sentryEvent.Message.Message);
			Assert.Contains(sentryEvent.Breadcrumbs, b => b.Message.StartsWith("SailPlay integration started"));
			Assert.Equal(("10.8.13", "dev"), (sentryEvent.Release, sentryEvent.Environment));
			Assert.Equal("iiko-sailplay", sentryEvent.Tags["ProjectName"]);
			Assert.Equal(TerminalId.ToString(), sentryEvent.Tags["TerminalId"]);
			Assert.Equal("Till 1", sentryEvent.Tags["TerminalName"]);
			Assert.Equal("Cafe", sentryEvent.Tags["RestaurantName"]);
			Assert.Equal("D-7", sentryEvent.Tags["DepartmentCode"]);
		}

		[Fact]
		public void Unload_StopsIntegration_ReleasesSubscriptions_ThenWritesPluginStopped()
		{
			var log = Host(new Operations());
			new EntryPoint().Dispose();

			// GetRange(2, ...) skips the two start lines, leaving only what unload wrote, in
			// order.
			Assert.Equal(new[]
			{
				"Info SailPlay integration stopped.",
				"Info SailPlay subscriptions released.",
				"Info Plugin stopped."
			}, log.Lines.GetRange(2, log.Lines.Count - 2));
		}

		[Fact]
		public void LoadFailure_IsWrittenToTerminalLog_AndUnloadStillRuns()
		{
			// Null operations make load throw NullReferenceException, which the plug-in writes as
			// one error line instead of passing it on.
			var log = Host(null);
			var plugin = new EntryPoint();

			Assert.Equal("Error Object reference not set to an instance of an object. | NullReferenceException", Assert.Single(log.Lines));
			plugin.Dispose();
			Assert.Equal("Info Plugin stopped.", log.Lines[log.Lines.Count - 1]);
		}

		[Fact]
		public void IikoSink_MapsLevelsToTerminalLog_AndRendersWithFormatProvider()
		{
			// Operations is not needed here; Host only sets the terminal log that the sink writes
			// to.
			var log = Host(null);
			using (var logger = new LoggerConfiguration().MinimumLevel.Debug()
				.WriteTo.IikoSink(new NumberFormatInfo { NumberDecimalSeparator = "," }).CreateLogger())
			{
				// With the comma separator, 1.5 renders as "1,5"; the exception adds its type name
				// after " | ".
				logger.Error(new InvalidOperationException(), "Failed {Amount}", 1.5);
				logger.Error("Error");
				logger.Information("Information");
				logger.Warning("Warning");
				logger.Debug("Debug");
				logger.Fatal("Fatal");
			}

			// Debug and Fatal have no matching terminal level, and both come out as Warn.
			Assert.Equal(new[]
			{
				"Error Failed 1,5 | InvalidOperationException",
				"Error Error",
				"Info Information",
				"Warn Warning",
				"Warn Debug",
				"Warn Fatal"
			}, log.Lines);
		}

		private sealed class TerminalLog : ILog
		{
			public readonly List<string> Lines = new List<string>();

			public void Info(string message) => Lines.Add("Info " + message);
			public void Warn(string message) => Lines.Add("Warn " + message);
			public void Error(string message) => Lines.Add("Error " + message);
			public void Error(string message, Exception exception) => Lines.Add($"Error {message} | {exception.GetType().Name}");
		}

		/// <summary>
		/// One object serves as the service, the terminal and the restaurant; ITerminal and
		/// IRestaurant both declare Name, so each is implemented explicitly.
		/// </summary>
		private sealed class Operations : IOperationService, ITerminal, IRestaurant
		{
			public Guid Id => TerminalId;
			string ITerminal.Name => "Till 1";
			string IRestaurant.Name => "Cafe";
			public string DepartmentCode => "D-7";

			public ITerminal GetHostTerminal() => this;
			public IRestaurant GetHostRestaurant() => this;
		}
	}
}
