// Stand-in of the maker's shell (Devart.Shell): services, command bars, features, options and
// recent files that keep real state, so the program's shell code runs here. Not the real host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell.Common.Document;

namespace Devart.Shell
{
	public enum IdeType { Standalone, Integrated }
	public enum CommandBarControlType { Button, CommandLink }
	[Flags] public enum CommandBarItemFlags { None = 0, BeginGroup = 1 }
	public enum ProductImage { Logo48x48, Logo32x32, About, Icon }
	public enum ErrorReportInfoType { Exception, AdditionalInfo }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ModuleAttribute : Attribute
	{
		public ModuleAttribute(string id, bool enabled) { Id = id; Enabled = enabled; }
		public string Id { get; }
		public bool Enabled { get; }
		public string Feature { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class OptionGroupAttribute : Attribute
	{
		public string Name { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ToolWindowAttribute : Attribute
	{
		public string Id { get; set; }
		public int ImageId { get; set; }
		public string Name { get; set; }
		public Type Resource { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ToolWindowLayoutAttribute : Attribute
	{
		public bool RestoreVisibility { get; set; }
		public bool Pinned { get; set; }
	}

	public interface IProductInfo
	{
		Version Version { get; }
		string GetString(string name);
	}

	public interface IShell { IdeType IdeType { get; } }

	public interface IFeaturesContainer
	{
		void AddFeature(string name);
		bool IsAvailable(string name);
	}

	public class FeaturesContainer : IFeaturesContainer
	{
		private readonly HashSet<string> features = new HashSet<string>();
		public void AddFeature(string name) => features.Add(name);
		public bool IsAvailable(string name) => features.Contains(name);
	}

	public class CommandBarControl
	{
		public CommandBarControlType Type;
		public string Command, Group, Bar;
		public int Position;
		public CommandBarItemFlags Flags;
	}

	public interface ICommandBarService
	{
		void AddBarControl(CommandBarControlType type, string command, string group, string bar, int position, string before, CommandBarItemFlags flags);
		void AddBarControl(CommandBarControlType type, string command, string group, string bar, int position, int index, CommandBarItemFlags flags);
	}

	public class CommandBarService : ICommandBarService
	{
		public readonly List<CommandBarControl> Controls = new List<CommandBarControl>();

		public void AddBarControl(CommandBarControlType type, string command, string group, string bar, int position, string before, CommandBarItemFlags flags) =>
			Controls.Add(new CommandBarControl { Type = type, Command = command, Group = group, Bar = bar, Position = position, Flags = flags });

		public void AddBarControl(CommandBarControlType type, string command, string group, string bar, int position, int index, CommandBarItemFlags flags) =>
			AddBarControl(type, command, group, bar, position, (string)null, flags);
	}

	public interface IRecentFilesService { string[] RecentFiles { get; } }

	public class RecentFilesService : IRecentFilesService
	{
		public string[] RecentFiles { get; set; }
	}

	public interface IUIShell
	{
		void OpenEditor(string fileName, Guid editorType, DocumentData data, bool activate);
	}

	public class UIShell : IUIShell
	{
		/// <summary>Each opened editor's file; null for a new, unsaved document.</summary>
		public readonly List<string> OpenedFiles = new List<string>();
		public void OpenEditor(string fileName, Guid editorType, DocumentData data, bool activate) => OpenedFiles.Add(fileName);
	}

	public interface IOptionGroup
	{
		object GetValue(string name);
		void SetValue(string name, object value);
	}

	public interface IOptionsService
	{
		IOptionGroup StartEditGroup(string name);
		void FinishEditGroup(string name, bool apply);
	}

	public class OptionGroup : IOptionGroup
	{
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
		public object GetValue(string name) => Values[name];
		public void SetValue(string name, object value) => Values[name] = value;
	}

	public class OptionsService : IOptionsService
	{
		private readonly Dictionary<string, OptionGroup> groups = new Dictionary<string, OptionGroup>();
		private readonly Dictionary<string, OptionGroup> editing = new Dictionary<string, OptionGroup>();

		public void Register(string name, OptionGroup group) => groups[name] = group;
		public IOptionGroup GetGroup(string name) => groups[name];

		public IOptionGroup StartEditGroup(string name)
		{
			OptionGroup copy = new OptionGroup();
			foreach (KeyValuePair<string, object> value in groups[name].Values)
				copy.Values[value.Key] = value.Value;
			return editing[name] = copy;
		}

		public void FinishEditGroup(string name, bool apply)
		{
			if (apply)
				foreach (KeyValuePair<string, object> value in editing[name].Values)
					groups[name].Values[value.Key] = value.Value;
			editing.Remove(name);
		}
	}

	public interface IIocContainer
	{
		T Resolve<T>(params object[] arguments);
	}

	public interface IIocContainerBuilder
	{
		bool IsRegistered<T>();
		void Register<T>(T instance);
	}

	public class IocContainer : IIocContainer, IIocContainerBuilder
	{
		private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
		public bool IsRegistered<T>() => instances.ContainsKey(typeof(T));
		public void Register<T>(T instance) => instances[typeof(T)] = instance;
		public T Resolve<T>(params object[] arguments) => (T)instances[typeof(T)];
	}

	public static class ServiceManager
	{
		private static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();
		private static readonly Dictionary<object, IocContainer> providerContainers = new Dictionary<object, IocContainer>();
		public static ICommandBarService CommandBars { get; set; } = new CommandBarService();
		public static IFeaturesContainer Features { get; set; } = new FeaturesContainer();
		public static IOptionsService Options { get; set; } = new OptionsService();
		public static IUIShell UIShell { get; set; } = new UIShell();
		public static IShell Shell { get; set; }
		public static IIocContainer Container { get; set; } = new IocContainer();

		public static void RegisterService<T>(T service) => services[typeof(T)] = service;
		public static void RemoveService<T>() => services.Remove(typeof(T));
		public static T TryGetService<T>() where T : class => services.TryGetValue(typeof(T), out object service) ? (T)service : null;
		public static T GetService<T>() where T : class => TryGetService<T>() ?? throw new InvalidOperationException(typeof(T).Name + " is not loaded");

		public static IIocContainer GetContainer(object provider)
		{
			if (!providerContainers.TryGetValue(provider, out IocContainer container))
				providerContainers[provider] = container = new IocContainer();
			return container;
		}
	}

	public class ErrorReportData
	{
	}

	public interface IErrorHandler
	{
		bool HandleException(object sender, Exception exception);
		bool IsMessageException(object sender, Exception exception);
		bool ShouldShowMessageException(object sender, Exception exception);
		string GetCustomMessage(Exception exception);
		bool IsFatalException(object sender, Exception exception);
		void AddErrorReportText(ErrorReportInfoType infoType, System.Text.StringBuilder builder, object sender, IProductInfo productInfo, ErrorReportData data);
	}

	public interface IPropertyProvider
	{
		bool IsPropertySupported(string name);
		object GetProperty(string name, params object[] arguments);
	}
}

namespace Devart.Shell.Common
{
	public static class CommonHelpKeywords
	{
		public const string OptionsEnvironment = "options-environment";
	}
}

namespace Devart.Shell.Common.Document
{
	public class DocumentData
	{
	}
}

namespace Devart.Shell.Controls
{
	public class ToolWindowControl : UserControl
	{
	}

	public class BaseOptionsControl : UserControl
	{
		public virtual string HelpKeyword => null;
		public virtual void LoadToControls() { }
		public virtual void ApplyChanges() { }
		public virtual void DiscardChanges() { }
	}
}

namespace Devart.Shell.Integration.Interfaces
{
	public interface IExportModule
	{
		IEnumerable<Type> GetExports();
	}

	public delegate void CommandHandler(object argument);

	public interface ICommandsIntegration
	{
		void AddCommand(string group, string name, string caption);
		bool IsRegistered(string group, string name);
	}

	public interface ICommandTarget
	{
		void AddHandler(string group, string name, CommandHandler handler);
		void Execute(string group, string name, object argument);
	}

	public class CommandsIntegration : ICommandsIntegration, ICommandTarget
	{
		private readonly Dictionary<string, string> captions = new Dictionary<string, string>();
		private readonly Dictionary<string, CommandHandler> handlers = new Dictionary<string, CommandHandler>();
		public void AddCommand(string group, string name, string caption) => captions[group + "." + name] = caption;
		public bool IsRegistered(string group, string name) => captions.ContainsKey(group + "." + name);
		public void AddHandler(string group, string name, CommandHandler handler) => handlers[group + "." + name] = handler;
		public void Execute(string group, string name, object argument) => handlers[group + "." + name](argument);
	}
}
