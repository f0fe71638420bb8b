// Stand-in of the maker's database-tool shell (Devart.DbForge.*): the shell that starts the
// program's hooks and shows its main window, product info, start page, connections and the
// licence server's activation commands (which always refuse). Not the real host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Devart.DbForge.Core.Trial;
using Devart.Shell;
using Devart.Shell.Integration.Interfaces;
using Devart.Shell.Studio;

namespace Devart.Shell.Studio
{
	public class StudioInitParameters
	{
		public StudioInitParameters(IProductInfo productInfo)
		{
			ProductInfo = productInfo;
			ApplicationName = productInfo.GetString("ProductName");
		}

		public IProductInfo ProductInfo { get; }
		public string ApplicationName { get; }
		public string MainFormCaption { get; set; }
		public byte[] SplashLogo { get; set; }
		public Assembly DefaultLayoutResourceAssembly { get; set; }
		public string DefaultLayoutResourceName { get; set; }
	}
}

namespace Devart.DbForge
{
	public static class StudioSR
	{
		public static string StartPageCaption => "Start Page";
		public static string StartPage_NewDataCompareName => "New Data Comparison";
		public static string CompareDataCmdTooltip => "Compare data of two databases";
		public static string StartPage_OpenDataCompareName => "Open Data Comparison";
		public static string StartPage_OpenDataCompareDescription => "Open a saved data comparison";
	}

	public static class CommonServicesRes
	{
		public static string EnvGeneralOptions_lbSettingsPan_Text => "Application";
		public static string EnvGeneralOptions_chkCheckUpdatesOnStartup_Properties_Caption => "&Check for updates at startup once a week";
	}
}

namespace Devart.DbForge.Shell
{
	public class DbForgeShellOptionGroup : OptionGroup
	{
		public DbForgeShellOptionGroup()
		{
			SetValue("CheckUpdatesOnStartup", true);
		}
	}

	public class DbForgeShell : IShell, IDisposable
	{
		/// <summary>False lets a caller start the shell without entering the window's message loop.</summary>
		public static bool RunMessageLoop = true;
		private readonly StudioInitParameters parameters;
		private readonly CommandsIntegration commands = new CommandsIntegration();

		public DbForgeShell(StudioInitParameters parameters)
		{
			this.parameters = parameters;
		}

		public IdeType IdeType => IdeType.Standalone;
		public Form MainForm { get; private set; }
		public IActivationCommands ActivationCommands { get; private set; }
		public ICommandsIntegration Commands => commands;
		protected ICommandTarget CommandTarget => commands;
		protected virtual string CompareCommandGroup => null;

		public virtual void RegisterCommands(ICommandsIntegration commands) { }
		protected virtual void RegisterCommandHandlers() { }
		protected virtual void LoadLastProject() { }
		protected virtual void InitializeFeatures(IFeaturesContainer features) { }
		protected virtual IActivationCommands CreateActivationCommands() => null;

		/// <summary>Plays the host's start: services, features, commands, handlers, last project, main window.</summary>
		public void Start()
		{
			ServiceManager.Shell = this;
			ServiceManager.Features = new FeaturesContainer();
			ServiceManager.CommandBars = new CommandBarService();
			Type[] types = GetType().Assembly.GetTypes();
			OptionsService options = new OptionsService();
			foreach (Type type in types)
			{
				OptionGroupAttribute group = type.GetCustomAttribute<OptionGroupAttribute>();
				if (group != null)
					options.Register(group.Name, (OptionGroup)Activator.CreateInstance(type, true));
			}
			ServiceManager.Options = options;
			InitializeFeatures(ServiceManager.Features);
			RegisterCommands(commands);
			RegisterCommandHandlers();
			ActivationCommands = CreateActivationCommands();
			LoadLastProject();
			MainForm = new Form { Text = parameters.MainFormCaption, Width = 800, Height = 600 };
			foreach (Type type in types.Where(t => t.GetCustomAttribute<ToolWindowAttribute>() != null))
			{
				Control window = (Control)Activator.CreateInstance(type, true);
				window.Dock = DockStyle.Fill;
				MainForm.Controls.Add(window);
			}
			if (RunMessageLoop)
				Application.Run(MainForm);
			else
				MainForm.Show();
		}

		public void Dispose()
		{
			MainForm?.Dispose();
		}
	}
}

namespace Devart.DbForge.Features
{
	public static class ExecutionListener
	{
		public static void RegisterMiniToolFeatures(IFeaturesContainer container) => container.AddFeature("ExecutionListener");
	}

	public static class SqlComplete
	{
		public static void RegisterMiniToolFeatures(IFeaturesContainer container) => container.AddFeature("SqlComplete");
	}
}

namespace Devart.DbForge.MySql
{
	public class MySqlProviderModule
	{
	}
}

namespace Devart.DbForge.Core
{
	public interface ILicenseInfo
	{
		IProductInfo Product { get; }
	}
}

namespace Devart.DbForge.Core.Trial
{
	public interface IActivationCommands
	{
		void Activate(IProductInfo product);
		void Deactivate(IProductInfo product);
	}
}

namespace Devart.DbForge.Trial
{
	using Devart.DbForge.Core;

	public class LicenseInfoAdapter : ILicenseInfo
	{
		public LicenseInfoAdapter(IProductInfo product) { Product = product; }
		public IProductInfo Product { get; }
	}

	public abstract class TrialProductInfo : IProductInfo
	{
		private ILicenseInfo licenseInfo;
		private Icon icon;

		public Version Version => GetType().Assembly.GetName().Version;
		public ILicenseInfo LicenseInfo => licenseInfo ?? (licenseInfo = CreateLicenseInfo());
		public Icon Icon => icon ?? (icon = LoadIcon());

		/// <summary>Reads the product's strings from its assembly's metadata attributes.</summary>
		public string GetString(string name) =>
			GetType().Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == name)?.Value;

		protected abstract ILicenseInfo CreateLicenseInfo();
		protected abstract Icon LoadIcon();
		public virtual Image GetImage(ProductImage image, double scaleX, double scaleY) => GetImage(image);
		public Image GetImage(ProductImage image) => image == ProductImage.Icon ? Icon.ToBitmap() : null;
	}

	/// <summary>The licence server's activation: the server can't be reached here, so it always refuses.</summary>
	public class ActivateCommand
	{
		public void Execute(IProductInfo product) => throw new System.ComponentModel.LicenseException(product.GetType());
	}

	public class DeactivateCommand
	{
		public void Execute(IProductInfo product) => throw new System.ComponentModel.LicenseException(product.GetType());
	}
}

namespace Devart.Shell
{
	/// <summary>Product art: the logos are drawn blank at the asked scale.</summary>
	public static class ProductPresentation
	{
		public static Image GetLogoFull(IProductInfo product, string logo, double scaleX, double scaleY) => XamlImage.Load(logo, 48, 48, scaleX, scaleY);
		public static Image GetAboutImage(Bitmap about, string logo) => new Bitmap(about);
	}

	public static class XamlImage
	{
		public static Image Load(string xaml, int width, int height, double scaleX, double scaleY) =>
			new Bitmap((int)Math.Round(width * scaleX), (int)Math.Round(height * scaleY));
	}
}
