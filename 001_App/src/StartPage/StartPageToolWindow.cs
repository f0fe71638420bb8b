/*
 * Hosts a start page inside a pinned tool window whose visibility is not restored. The constructor
 * builds a start-page model, fills its featured list with two data-compare links and its
 * essentials list with four standard command links, then passes the model to a start-page control
 * added to the window. The window holds the model for its lifetime and disposes it along with
 * itself.
 */
using Devart.DbForge.Shell.StartPage.Model;
using Devart.DbForge.Shell.StartPage.View;
using Devart.DbForge;
using Devart.Shell;
using Devart.Shell.Controls;
using System.Windows.Forms;

namespace StartPage
{
    [ToolWindowLayout(RestoreVisibility = false, Pinned = true)]
    [ToolWindow(Id = "22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93", ImageId = 23, Name = "StartPageCaption", Resource = typeof(StudioSR))]
    internal class StartPageToolWindow : ToolWindowControl
    {
        public StartPageToolWindow()
        {
            this.Name = "StartPageToolWindowControl";

            this.startPageModel = new MiniToolStartPageModel();

            // Links are added in the order they should be listed, featured entries first, then the
            // essentials.
            this.startPageModel.FeaturedCommandLinks.Add(CreateDataCompareLink());
            this.startPageModel.FeaturedCommandLinks.Add(CreateOpenDataCompareLink());
            this.startPageModel.EssentialsCommandLinks.Add(Devart.DbForge.Shell.StartPage.Model.CommandLinkModel.CreateConnectionManagerCommand());
            this.startPageModel.EssentialsCommandLinks.Add(Devart.DbForge.Shell.StartPage.Model.CommandLinkModel.CreateSqlEditorCommand());
            this.startPageModel.EssentialsCommandLinks.Add(Devart.DbForge.Shell.StartPage.Model.CommandLinkModel.CreateExecuteScriptCommand());
            this.startPageModel.EssentialsCommandLinks.Add(Devart.DbForge.Shell.StartPage.Model.CommandLinkModel.CreateScriptsFolderCommand("Ent", "Ent"));
            // The control is created only after both link lists are filled, and it receives the
            // same model instance the window later disposes.
            base.Controls.Add(new MiniToolStartPage(this.startPageModel));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The model is released only on explicit disposal, not from a finalizer, and base
                // cleanup runs afterwards so child controls are disposed too.
                this.startPageModel.Dispose();
            }
            base.Dispose(disposing);
        }

        private static Devart.DbForge.Shell.StartPage.Model.CommandLinkModel CreateDataCompareLink()
        {
            return new Devart.DbForge.Shell.StartPage.Model.CommandLinkModel("liDataCompare", StudioSR.StartPage_NewDataCompareName, StudioSR.CompareDataCmdTooltip, Devart.DbForge.Shell.StartPage.Model.CommandLinkModel.CreateImage(1831), "MySqlDatabaseCompare", "DataComparison", null, null);
        }

        private static Devart.DbForge.Shell.StartPage.Model.CommandLinkModel CreateOpenDataCompareLink()
        {
            // Both featured links pass the same first command argument and differ in the second,
            // so each runs a separate command.
            return new Devart.DbForge.Shell.StartPage.Model.CommandLinkModel("liOpen", StudioSR.StartPage_OpenDataCompareName, StudioSR.StartPage_OpenDataCompareDescription, Devart.DbForge.Shell.StartPage.Model.CommandLinkModel.CreateImage(0), "MySqlDatabaseCompare", "OpenDataComparison", null, null);
        }

        /// <summary>
        /// Set once in the constructor and never replaced, so Dispose always releases the instance
        /// the control was built with.
        /// </summary>
        private readonly MiniToolStartPageModel startPageModel;
    }
}
