/*
 * Wires two data comparison commands into the shell. RegisterCommands must store the integration
 * before the other Register methods add commands through it. RegisterCommandHandlers binds
 * DataComparison to opening an empty comparison editor, and OpenDataComparison to opening a .dcomp
 * file.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common.Document;
using Devart.Shell.Integration.Interfaces;
using CompareShell;

namespace Commands
{
	/// <summary>The data comparison commands of group MySqlDatabaseCompare and their handlers.</summary>
	internal static class DataCompareCommands
	{
		internal const string Group = "MySqlDatabaseCompare";
		private static ICommandsIntegration commands;

		public static void RegisterCommands(ICommandsIntegration integration)
		{
			// Every later AddCommand call goes through this field, so calling those methods first
			// throws NullReferenceException.
			commands = integration;
		}

		public static void RegisterComparisonCommands()
		{
			commands.AddCommand(Group, "DataComparison", Devart.DbForge.StudioSR.StartPage_NewDataCompareName);
		}

		public static void RegisterSynchronizationCommands()
		{
		}

		public static void RegisterReportCommands()
		{
		}

		public static void RegisterOptionsCommands()
		{
		}

		public static void RegisterViewCommands()
		{
		}

		public static void RegisterFileCommands()
		{
			commands.AddCommand(Group, "OpenDataComparison", Devart.DbForge.StudioSR.StartPage_OpenDataCompareName);
		}

		public static void RegisterCommandHandlers(ICommandTarget target)
		{
			// A null file name makes OpenEditor open a new, unsaved comparison document.
			target.AddHandler(Group, "DataComparison", argument => ServiceManager.UIShell.OpenEditor(null, Guid.Empty, new DocumentData(), true));
			target.AddHandler(Group, "OpenDataComparison", OpenDataComparison);
		}

		/// <summary>Opens the .dcomp file given, or the one the user picks.</summary>
		private static void OpenDataComparison(object argument)
		{
			// A null or non-string argument counts as no file, so the user is asked to pick one.
			string fileName = argument as string;
			if (fileName == null)
			{
				using (OpenFileDialog dialog = new OpenFileDialog { Filter = "Data Comparison (*.dcomp)|*.dcomp" })
				{
					if (dialog.ShowDialog() != DialogResult.OK)
						return;
					fileName = dialog.FileName;
				}
			}
			// A file that fails IsDcompFile is dropped without any message.
			if (CompareShellApp.IsDcompFile(fileName))
				ServiceManager.UIShell.OpenEditor(fileName, Guid.Empty, new DocumentData(), true);
		}
	}
}
