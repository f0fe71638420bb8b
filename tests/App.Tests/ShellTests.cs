/*
 * Starts the application shell with RunMessageLoop off, so Start returns and the test can inspect
 * the main form, then reads back what the shell put into the static ServiceManager: features,
 * commands, command bar controls, opened editors and option values. The host services keep real
 * state: UIShell records each opened file, CommandBarService lists added controls, and
 * OptionsService copies a group on StartEditGroup and writes it back only on apply. ServiceManager
 * is shared by all tests, so each test that starts the shell first registers a recent files
 * service, and some swap in fresh UIShell, Features or CommandBars objects.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using CommandBars;
using CompareShell;
using Devart.DbForge.CommonServices.Connections;
using Devart.DbForge.Shell;
using Devart.LicensingService;
using Devart.Shell;
using Devart.Shell.Studio;
using Editions;
using ErrorReporting;
using OptionsPages;
using ProductInfo;
using SelectionForms;
using Xunit;

namespace App.Tests
{
	public class ShellTests
	{
		private static CompareShellApp StartShell()
		{
			DbForgeShell.RunMessageLoop = false;
			StudioInitParameters parameters = new StudioInitParameters(new MySqlProductInfo());
			// The caption is set to the application name; the start test expects it to read "Data
			// Compare Tool".
			parameters.MainFormCaption = parameters.ApplicationName;
			parameters.SplashLogo = Resources.AppResources.SplashLogo;
			parameters.DefaultLayoutResourceAssembly = typeof(Devart.DbForge.Studio.Startup).Assembly;
			parameters.DefaultLayoutResourceName = "DefaultLayout.xml";
			CompareShellApp shell = new CompareShellApp(parameters);
			shell.Start();
			return shell;
		}

		[Fact]
		public void ShellStartRegistersFeaturesCommandsAndStartPage()
		{
			ServiceManager.RegisterService<IRecentFilesService>(new RecentFilesService());
			using (CompareShellApp shell = StartShell())
			{
				Assert.True(ServiceManager.Features.IsAvailable("DataComparer"));
				Assert.True(ServiceManager.Features.IsAvailable("SqlComplete"));
				Assert.True(shell.Commands.IsRegistered("MySqlDatabaseCompare", "DataComparison"));
				Assert.True(shell.Commands.IsRegistered("MySqlDatabaseCompare", "OpenDataComparison"));
				Assert.Contains(((CommandBarService)ServiceManager.CommandBars).Controls, c => c.Command == "CreateScriptsFolderMenu");
				Assert.Equal("Data Compare Tool", shell.MainForm.Text);
				// Find searches nested controls; the start page is the first child of its tool
				// window, and its links come in order: the two comparison links, then the four
				// links from the start page model.
				string[] links = shell.MainForm.Controls.Find("StartPageToolWindowControl", true).Single().Controls[0].Controls.Cast<Control>().Select(c => c.Text).ToArray();
				Assert.Equal(new[] { "New Data Comparison", "Open Data Comparison", "Connection Manager", "SQL Editor", "Execute Script", "Scripts Folder" }, links);
				// With no licence, both activation and deactivation are expected to throw
				// LicenseException.
				Assert.Throws<System.ComponentModel.LicenseException>(() => shell.ActivationCommands.Activate(new MySqlProductInfo()));
				Assert.Throws<System.ComponentModel.LicenseException>(() => shell.ActivationCommands.Deactivate(new MySqlProductInfo()));
			}
		}

		[Fact]
		public void CommandHandlersOpenComparisons()
		{
			ServiceManager.RegisterService<IRecentFilesService>(new RecentFilesService());
			UIShell ui = new UIShell();
			ServiceManager.UIShell = ui;
			using (CompareShellApp shell = StartShell())
			{
				Devart.Shell.Integration.Interfaces.ICommandTarget target = (Devart.Shell.Integration.Interfaces.ICommandTarget)shell.Commands;
				// DataComparison opens a new unsaved editor, recorded as null; OpenDataComparison
				// opens saved.DCOMP but not notes.txt, so only files with the comparison extension
				// open, in upper or lower case.
				target.Execute("MySqlDatabaseCompare", "DataComparison", null);
				target.Execute("MySqlDatabaseCompare", "OpenDataComparison", "saved.DCOMP");
				target.Execute("MySqlDatabaseCompare", "OpenDataComparison", "notes.txt");
				Assert.Equal(new string[] { null, "saved.DCOMP" }, ui.OpenedFiles);
			}
		}

		[Fact]
		public void LastProjectIsTheFirstExistingComparison()
		{
			string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(dir);
			string text = Path.Combine(dir, "a.txt"), first = Path.Combine(dir, "b.dcomp"), second = Path.Combine(dir, "c.dcomp");
			foreach (string file in new[] { text, first, second })
				File.WriteAllText(file, "");
			// Recent files are tried in order: gone.dcomp does not exist and a.txt is not a
			// comparison, so b.dcomp opens, and c.dcomp is not opened because only one file is
			// expected to reopen.
			ServiceManager.RegisterService<IRecentFilesService>(new RecentFilesService { RecentFiles = new[] { Path.Combine(dir, "gone.dcomp"), text, first, second } });
			UIShell ui = new UIShell();
			ServiceManager.UIShell = ui;
			using (StartShell())
				Assert.Equal(new[] { first }, ui.OpenedFiles);
			Directory.Delete(dir, true);
		}

		[Fact]
		public void ScriptsFolderControlNeedsItsFeature()
		{
			// With fresh features and bars and no feature added, setup adds only two ExecuteScript
			// controls, whereas the started shell in the first test also has the
			// CreateScriptsFolderMenu control.
			ServiceManager.Features = new FeaturesContainer();
			CommandBarService bars = new CommandBarService();
			ServiceManager.CommandBars = bars;
			CommandBarSetup.RegisterCommandBarControls();
			Assert.Equal(new[] { "ExecuteScript", "ExecuteScript" }, bars.Controls.Select(c => c.Command));
		}

		[Fact]
		public void OptionsPageAppliesAndDiscardsCheckUpdates()
		{
			ServiceManager.RegisterService<IRecentFilesService>(new RecentFilesService());
			using (StartShell())
			using (GeneralOptionsControl page = new GeneralOptionsControl())
			{
				// The box starts checked from the stored option; unchecking and applying stores
				// false, and checking again then discarding leaves the stored value false.
				CheckBox check = (CheckBox)page.Controls.Find("chkCheckUpdatesOnStartup", true).Single();
				Assert.True(check.Visible);
				page.LoadToControls();
				Assert.True(check.Checked);
				check.Checked = false;
				page.ApplyChanges();
				page.LoadToControls();
				Assert.False(check.Checked);
				check.Checked = true;
				page.DiscardChanges();
				Assert.Equal(false, ((OptionsService)ServiceManager.Options).GetGroup("Shell").GetValue("CheckUpdatesOnStartup"));
			}
		}

		[Fact]
		public void ErrorReportListsConnections()
		{
			ErrorHandler handler = new ErrorHandler();
			// IsFatalException looks at the inner exception: a ConnectionsBlockedException inside
			// makes it fatal, a plain exception does not.
			Assert.True(handler.IsFatalException(this, new Exception("outer", new DataConnectionService.ConnectionsBlockedException())));
			Assert.False(handler.IsFatalException(this, new Exception("outer")));
			Func<string> report = () =>
			{
				StringBuilder text = new StringBuilder();
				handler.AddErrorReportText(ErrorReportInfoType.AdditionalInfo, text, this, null, null);
				return text.ToString();
			};
			// The report depends on the connection service: a missing service gives one message, a
			// registered but empty one another.
			ServiceManager.RemoveService<Devart.DbForge.Interfaces.Connectivity.IDataConnectionService>();
			Assert.Contains("Connection service is not loaded", report());
			DataConnectionService service = new DataConnectionService();
			ServiceManager.RegisterService<Devart.DbForge.Interfaces.Connectivity.IDataConnectionService>(service);
			Assert.Contains("There are no connections in the service", report());
			// The formatter is registered in the container for this provider object, which both
			// connections share; GetContainer creates one container per provider on first use.
			object provider = new object();
			((IIocContainerBuilder)ServiceManager.GetContainer(provider)).Register<Devart.DbForge.Interfaces.Connectivity.IConnectionStringFormatter>(new ConnectionStringFormatter());
			// The open connection is also made current through the explorer service in the global
			// container, so its line is marked (current) and (open); the formatter is expected to
			// drop the password, leaving 'host=db'.
			DataConnection open = new DataConnection { Provider = provider, IsOpen = true, ConnectionString = "host=db;password=secret", ServerVersion = new Version(8, 0) };
			open.ServerProperties["ServerTypeName"] = "MySQL";
			open.Properties["ClientVersion"] = "9.1";
			service.Connections.Add(open);
			service.Connections.Add(new DataConnection { Provider = provider, ConnectionString = "host=other" });
			((IIocContainerBuilder)ServiceManager.Container).Register<Devart.DbForge.IExplorerService>(new Explorer { CurrentConnection = open });
			string lines = report();
			Assert.Contains(" (current) -  (open) -  'host=db'. Server type: MySQL. Server version: 8.0. Client version: 9.1", lines);
			// The closed connection gives only its quoted connection string on a line of its own.
			Assert.Contains(Environment.NewLine + "'host=other'" + Environment.NewLine, lines);
			Assert.DoesNotContain("secret", lines);
		}

		/// <summary>
		/// Minimal explorer service whose CurrentConnection the test sets to mark one connection as
		/// current.
		/// </summary>
		private class Explorer : Devart.DbForge.IExplorerService
		{
			public Devart.DbForge.Interfaces.Connectivity.IDataConnection CurrentConnection { get; set; }
		}

		[Fact]
		public void ProductInfoGivesArtIconAndLicenceInfo()
		{
			MySqlProductInfo product = new MySqlProductInfo();
			// Logo32x32 asked for with arguments 2 and 2 is expected at 64 by 64, and About at 16
			// by 16.
			Assert.Equal(new Size(64, 64), product.GetImage(ProductImage.Logo32x32, 2, 2).Size);
			Assert.NotNull(product.GetImage(ProductImage.Logo48x48, 1, 1));
			Assert.Equal(new Size(16, 16), product.GetImage(ProductImage.About, 1, 1).Size);
			Assert.NotNull(product.Icon);
			Assert.Same(product, product.LicenseInfo.Product);
			// The layout the shell loads by name must be embedded in the program's assembly.
			Assert.NotNull(typeof(Devart.DbForge.Studio.Startup).Assembly.GetManifestResourceStream("DefaultLayout.xml"));
		}

		[Fact]
		public void LicenceRequestsSerialize()
		{
			MySqlProductInfo product = new MySqlProductInfo();
			MemoryStream stream = new MemoryStream();
			// Requests are written with DataContractSerializer; the product goes out as its id
			// string and the licence number as given.
			new DataContractSerializer(typeof(LicenseStatusRequest)).WriteObject(stream, new LicenseStatusRequest(product, "L-1", "H-1"));
			string xml = Encoding.UTF8.GetString(stream.ToArray());
			Assert.Contains("<Product>data-compare-tool</Product>", xml);
			Assert.Contains("<LicenseNumber>L-1</LicenseNumber>", xml);
			stream.Position = 0;
			LicenseStatusRequest read = (LicenseStatusRequest)new DataContractSerializer(typeof(LicenseStatusRequest)).ReadObject(stream);
			// Read back, the version keeps major, minor and build of the product version with
			// revision 0.
			Assert.Equal(new Version(product.Version.Major, product.Version.Minor, product.Version.Build, 0), read.Version);
			stream = new MemoryStream();
			// The deactivation request carries the activation key as its own element.
			new DataContractSerializer(typeof(LicenseDeactivationRequest)).WriteObject(stream, new LicenseDeactivationRequest("L-1", "H-1", "K-1"));
			Assert.Contains("<ActivationKey>K-1</ActivationKey>", Encoding.UTF8.GetString(stream.ToArray()));
		}

		[Fact]
		public void EditionDialogGivesClickedEdition()
		{
			using (LicenseTypeForm form = new LicenseTypeForm())
			{
				form.Show();
				// Before any click the dialog reports no edition; choosing the Pro radio button
				// and clicking Trial Expired gives ProfessionalTrialExpired.
				Assert.Equal(EditionId.None, form.GetSelectedEdition());
				Assert.Equal("Trial Expired", form.Controls.Find("btnTrialExpired", true).Single().Text);
				((RadioButton)form.Controls.Find("rbPro", true).Single()).Checked = true;
				((Button)form.Controls.Find("btnTrialExpired", true).Single()).PerformClick();
				Assert.Equal(EditionId.ProfessionalTrialExpired, form.GetSelectedEdition());
			}
		}

		[Fact]
		public void ExportsResolveToTypes()
		{
			// Seven of the exported types are expected to be non-null.
			Assert.Equal(7, new MySqlDataCompare.ExportModule().GetExports().Count(type => type != null));
		}
	}
}
