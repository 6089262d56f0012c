// Example host: plays iikoFront's part at load and no more. iikoFront creates the plug-in only when
// the terminal's licence holds the module that its PluginLicenseModuleId attribute names. No licence
// can be had here: the licence stand-in below always refuses, so the plug-in is not loaded.
using System;
using System.Reflection;
using Plugin;
using Resto.Front.Api.Attributes;

var moduleId = typeof(EntryPoint).GetCustomAttribute<PluginLicenseModuleIdAttribute>().ModuleId;
if (!TerminalLicence.Holds(moduleId))
{
	Console.WriteLine($"{Consts.PluginName} was not loaded: the terminal licence lacks module {moduleId}.");
	return 1;
}
new EntryPoint();
return 0;

/// <summary>
/// Stand-in for the terminal's licence, which cannot be had here: it holds no module.
/// </summary>
static class TerminalLicence
{
	public static bool Holds(int moduleId) => false;
}
