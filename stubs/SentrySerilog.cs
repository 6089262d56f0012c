// Replacement for the Sentry.Serilog package, which the registry here does not serve: a Serilog sink
// that hands breadcrumbs and events on to the Sentry SDK.
using System;
using Sentry.Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;

namespace Sentry.Serilog
{
	public class SentrySerilogOptions : SentryOptions
	{
		public LogEventLevel MinimumBreadcrumbLevel { get; set; }
		public LogEventLevel MinimumEventLevel { get; set; }
	}

	internal sealed class SentrySink : ILogEventSink, IDisposable
	{
		private readonly SentrySerilogOptions _options;
		private readonly IDisposable _sdk;

		public SentrySink(SentrySerilogOptions options)
		{
			_options = options;
			_sdk = SentrySdk.Init(options);
		}

		/// <summary>
		/// Serilog's Verbose and Debug both map to Sentry's Debug; each level above maps one to one.
		/// </summary>
		public void Emit(LogEvent logEvent)
		{
			var message = logEvent.RenderMessage();
			var level = (SentryLevel)Math.Max(0, (int)logEvent.Level - 1);

			if (logEvent.Level >= _options.MinimumEventLevel)
			{
				var sentryEvent = new SentryEvent(logEvent.Exception) { Message = message, Level = level };
				foreach (var property in logEvent.Properties)
				{
					sentryEvent.SetExtra(property.Key, property.Value.ToString());
				}
				SentrySdk.CaptureEvent(sentryEvent);
			}
			if (logEvent.Level >= _options.MinimumBreadcrumbLevel)
			{
				SentrySdk.AddBreadcrumb(message, level: (BreadcrumbLevel)((int)level - 1));
			}
		}

		/// <summary>
		/// Disposing the SDK flushes what it has not sent.
		/// </summary>
		public void Dispose()
		{
			_sdk.Dispose();
		}
	}
}

namespace Serilog
{
	public static class SentrySinkExtensions
	{
		public static LoggerConfiguration Sentry(
			this LoggerSinkConfiguration loggerConfiguration,
			Action<SentrySerilogOptions> configure)
		{
			var options = new SentrySerilogOptions();
			configure(options);
			return loggerConfiguration.Sink(new SentrySink(options));
		}
	}
}
