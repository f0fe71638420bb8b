// Stand-in of the maker's start page (Devart.DbForge.Shell.StartPage): link models and a view
// that shows them as links. Not the real host.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Devart.DbForge.Shell.StartPage.Model;

namespace Devart.DbForge.Shell.StartPage.Model
{
	public class CommandLinkModel
	{
		public CommandLinkModel(string name, string caption, string description, Image image, string group, string command, object argument, object tag)
		{
			Name = name;
			Caption = caption;
			Description = description;
			Image = image;
			Group = group;
			Command = command;
		}

		public string Name { get; }
		public string Caption { get; }
		public string Description { get; }
		public Image Image { get; }
		public string Group { get; }
		public string Command { get; }

		public static Image CreateImage(int imageId) => new Bitmap(16, 16);
		public static CommandLinkModel CreateConnectionManagerCommand() => new CommandLinkModel("liConnectionManager", "Connection Manager", "Manage connections", CreateImage(1), "Database", "ConnectionManager", null, null);
		public static CommandLinkModel CreateSqlEditorCommand() => new CommandLinkModel("liSqlEditor", "SQL Editor", "Write and run SQL", CreateImage(2), "File", "NewSql", null, null);
		public static CommandLinkModel CreateExecuteScriptCommand() => new CommandLinkModel("liExecuteScript", "Execute Script", "Run a script file", CreateImage(3), "ScriptExecution", "ExecuteScript", null, null);
		public static CommandLinkModel CreateScriptsFolderCommand(string edition, string requiredEdition) => new CommandLinkModel("liScriptsFolder", "Scripts Folder", "Create a scripts folder", CreateImage(4), "Database", "CreateScriptsFolderMenu", null, null);
	}

	public class MiniToolStartPageModel : IDisposable
	{
		public List<CommandLinkModel> FeaturedCommandLinks { get; } = new List<CommandLinkModel>();
		public List<CommandLinkModel> EssentialsCommandLinks { get; } = new List<CommandLinkModel>();
		public void Dispose() { }
	}
}

namespace Devart.DbForge.Shell.StartPage.View
{
	public class MiniToolStartPage : FlowLayoutPanel
	{
		public MiniToolStartPage(MiniToolStartPageModel model)
		{
			Dock = DockStyle.Fill;
			FlowDirection = FlowDirection.TopDown;
			foreach (CommandLinkModel link in model.FeaturedCommandLinks)
				Controls.Add(new LinkLabel { Name = link.Name, Text = link.Caption, AutoSize = true });
			foreach (CommandLinkModel link in model.EssentialsCommandLinks)
				Controls.Add(new LinkLabel { Name = link.Name, Text = link.Caption, AutoSize = true });
		}
	}
}
