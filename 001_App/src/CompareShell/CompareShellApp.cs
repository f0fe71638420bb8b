/*
 * Defines the application shell for data comparison on top of the DbForge shell. Its overrides
 * extend the base shell's command, handler and feature registration with the data-compare sets,
 * and add the compare button to two command bars. It also supplies trial activation commands. When
 * the last project is restored, it opens the first recent file that still exists and has the
 * .dcomp extension.
 */
using System;
using Devart.Shell.Studio;
using Devart.Shell;
using Devart.Shell.Common.Document;
using System.IO;
using System.Runtime.InteropServices;
using Devart.Shell.Integration.Interfaces;
using Devart.DbForge.Shell;
using Devart.DbForge.Core;
using Devart.DbForge.Core.Trial;
using Commands;
using CommandBars;
using FeatureRegistration;

namespace CompareShell
{
	[Guid("011FC400-086D-48E2-A9C1-C015EA7FD660")]
	[Module("011FC400-086D-48E2-A9C1-C015EA7FD660",true)]
	internal sealed class CompareShellApp : DbForgeShell
	{
		public CompareShellApp(StudioInitParameters parameters) : base(parameters)
		{
		}
		internal static bool IsDcompFile(string fileName)
		{
			// Only the extension is compared, ignoring case, so "a.DCOMP" matches; a name with no
			// extension yields an empty extension and returns false.
			return Path.GetExtension(fileName).Equals(".dcomp",StringComparison.OrdinalIgnoreCase);
		}
		public override void RegisterCommands(ICommandsIntegration commands)
		{
			base.RegisterCommands(commands);
			DataCompareCommands.RegisterCommands(commands);
			DataCompareCommands.RegisterComparisonCommands();
			DataCompareCommands.RegisterSynchronizationCommands();
			DataCompareCommands.RegisterReportCommands();
			DataCompareCommands.RegisterOptionsCommands();
			DataCompareCommands.RegisterViewCommands();
			DataCompareCommands.RegisterFileCommands();
			CommandBarSetup.RegisterCommandBarControls();
			ICommandBarService commandBars = ServiceManager.CommandBars;
			// Puts the compare button at position 1001 on the CRFileNew bar and at 505 on the
			// standard toolbar, where it begins a new group.
			commandBars.AddBarControl(CommandBarControlType.Button,"DataComparison","MySqlDatabaseCompare","CRFileNew",1001,(string)null,CommandBarItemFlags.None);
			commandBars.AddBarControl(CommandBarControlType.Button,"DataComparison","MySqlDatabaseCompare","ToolbarStandard",505,-1,CommandBarItemFlags.BeginGroup);
		}
		protected override void RegisterCommandHandlers()
		{
			base.RegisterCommandHandlers();
			DataCompareCommands.RegisterCommandHandlers(CommandTarget);
		}
		/// <summary>
		/// Names the command group for comparison commands; it is the same group passed to
		/// AddBarControl in RegisterCommands.
		/// </summary>
		protected override string CompareCommandGroup
		{
			get
			{
				return "MySqlDatabaseCompare";
			}
		}
		protected override void LoadLastProject()
		{
			IRecentFilesService recentFilesService = ServiceManager.GetService<IRecentFilesService>();
			// If RecentFiles is null nothing opens; otherwise entries are checked in array order
			// and the method returns after the first existing .dcomp file, so at most one editor
			// opens.
			if(recentFilesService.RecentFiles != null)
			{
				for(int i = 0; i < recentFilesService.RecentFiles.Length; i++)
				{
					string fileName = recentFilesService.RecentFiles[i];
					if(File.Exists(fileName) && IsDcompFile(fileName))
					{
						ServiceManager.UIShell.OpenEditor(fileName,Guid.Empty,new DocumentData(),true);
						return;
					}
				}
			}
		}
		protected override void InitializeFeatures(IFeaturesContainer features)
		{
			base.InitializeFeatures(features);
			FeatureRegistrar.RegisterFeatures(features);
		}
		protected override IActivationCommands CreateActivationCommands()
		{
			return new TrialActivation.TrialActivationCommands();
		}
	}
}
