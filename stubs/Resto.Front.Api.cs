// Stand-in for iikoFront's plug-in API (Resto.Front.Api), which no registry serves; the host program
// is not rebuilt. It holds only the members the plug-in calls. Whoever plays the host (the tests,
// example/) sets PluginContext.
using System;

namespace Resto.Front.Api
{
	public interface IFrontPlugin : IDisposable
	{
	}

	public static class PluginContext
	{
		public static ILog Log { get; set; }
		public static IOperationService Operations { get; set; }
	}

	/// <summary>
	/// The terminal's log.
	/// </summary>
	public interface ILog
	{
		void Info(string message);
		void Warn(string message);
		void Error(string message);
		void Error(string message, Exception exception);
	}

	public interface IOperationService
	{
		ITerminal GetHostTerminal();
		IRestaurant GetHostRestaurant();
	}

	public interface ITerminal
	{
		Guid Id { get; }
		string Name { get; }
	}

	public interface IRestaurant
	{
		string Name { get; }
		string DepartmentCode { get; }
	}
}

namespace Resto.Front.Api.Attributes
{
	/// <summary>
	/// The host loads the plug-in only when the terminal's licence holds this module.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PluginLicenseModuleIdAttribute : Attribute
	{
		public PluginLicenseModuleIdAttribute(int moduleId)
		{
			ModuleId = moduleId;
		}

		public int ModuleId { get; }
	}
}
