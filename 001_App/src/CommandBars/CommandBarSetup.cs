/*
 * Registers the script-execution command as a link in a database menu and on the standard toolbar,
 * where it begins a new group, and adds a scripts-folder link to a tasks menu only when that
 * feature is available.
 */
using System.Windows.Forms;
using Devart.Shell;


namespace CommandBars
{
    internal class CommandBarSetup
    {
        public static void RegisterCommandBarControls()
        {
            ICommandBarService commandBars = ServiceManager.CommandBars;
            commandBars.AddBarControl(CommandBarControlType.CommandLink, "ExecuteScript", "ScriptExecution", "CRDatabaseMenu", 3020, null, CommandBarItemFlags.None);
            commandBars.AddBarControl(CommandBarControlType.CommandLink, "ExecuteScript", "ScriptExecution", "ToolbarStandard", 600, -1, CommandBarItemFlags.BeginGroup);
            // The feature is checked at registration time, so if it is unavailable then, the
            // scripts-folder link is not added by this method.
            if (ServiceManager.Features.IsAvailable("ComparerScriptsFolder"))
            {
                commandBars.AddBarControl(CommandBarControlType.CommandLink, "CreateScriptsFolderMenu", "Database", "TasksMenu", 730, null, CommandBarItemFlags.None);
            }
        }
    }
}
