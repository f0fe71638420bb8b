/*
 * An options page with one checkbox bound to the CheckUpdatesOnStartup value of the Shell option
 * group. LoadToControls opens an edit session on the group and reads the value. ApplyChanges
 * writes the value back and commits the session, while DiscardChanges closes it without
 * committing. LoadToControls must run before ApplyChanges, since optionGroup is assigned only
 * there.
 */
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using Devart.DbForge;
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.Drawing;

namespace OptionsPages {
internal class GeneralOptionsControl : BaseOptionsControl
{
  private LabelControl lbSettingsPan;
  private CheckEdit chkCheckUpdatesOnStartup;
  private TableLayoutPanel layoutPanel;
  private IOptionGroup optionGroup;
  private readonly IContainer components;

  public GeneralOptionsControl()
  {
    this.InitializeComponent();
    // Runs after the designer code, so resource strings replace its hard-coded label and caption
    // texts.
    this.InitializeControls();
    // The checkbox starts hidden and is shown only in the standalone shell.
    if (ServiceManager.Shell.IdeType != IdeType.Standalone)
      return;
    this.chkCheckUpdatesOnStartup.Visible = true;
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && this.components != null)
      this.components.Dispose();
    base.Dispose(disposing);
  }

  public override string HelpKeyword
  {
    get
    {
      return CommonHelpKeywords.OptionsEnvironment;
    }
  }

  public override void LoadToControls()
  {
    this.optionGroup = ServiceManager.Options.StartEditGroup("Shell");
    // The cast assumes the stored value is a Boolean.
    this.chkCheckUpdatesOnStartup.Checked = (bool) this.optionGroup.GetValue("CheckUpdatesOnStartup");
  }

  public override void ApplyChanges()
  {
    this.optionGroup.SetValue("CheckUpdatesOnStartup", this.chkCheckUpdatesOnStartup.Checked);
    ServiceManager.Options.FinishEditGroup("Shell", true);
  }

  public override void DiscardChanges()
  {
    base.DiscardChanges();
    ServiceManager.Options.FinishEditGroup("Shell", false);
  }

  private void InitializeComponent()
  {
    this.lbSettingsPan = new LabelControl();
    this.chkCheckUpdatesOnStartup = new CheckEdit();
    this.layoutPanel = new TableLayoutPanel();
    ((ISupportInitialize) this.chkCheckUpdatesOnStartup.Properties).BeginInit();
    this.layoutPanel.SuspendLayout();
    this.SuspendLayout();
    this.lbSettingsPan.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    this.lbSettingsPan.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte) 204);
    this.lbSettingsPan.Appearance.Options.UseFont = true;
    this.lbSettingsPan.AutoSizeMode = LabelAutoSizeMode.Vertical;
    this.lbSettingsPan.LineLocation = LineLocation.Bottom;
    this.lbSettingsPan.LineVisible = true;
    this.lbSettingsPan.Location = new Point(0, 0);
    this.lbSettingsPan.Margin = new Padding(0, 0, 0, 8);
    this.lbSettingsPan.Name = "lbSettingsPan";
    this.lbSettingsPan.Size = new Size(408, 13);
    this.lbSettingsPan.TabIndex = 0;
    this.lbSettingsPan.Text = "Application";
    this.chkCheckUpdatesOnStartup.Location = new Point(8, 21);
    this.chkCheckUpdatesOnStartup.Margin = new Padding(8, 0, 0, 8);
    this.chkCheckUpdatesOnStartup.Name = "chkCheckUpdatesOnStartup";
    this.chkCheckUpdatesOnStartup.Properties.AutoWidth = true;
    this.chkCheckUpdatesOnStartup.Properties.Caption = "&Check for updates at startup once a week";
    this.chkCheckUpdatesOnStartup.Size = new Size(209, 19);
    this.chkCheckUpdatesOnStartup.TabIndex = 1;
    this.chkCheckUpdatesOnStartup.Visible = false;
    this.layoutPanel.ColumnCount = 1;
    this.layoutPanel.ColumnStyles.Add(new ColumnStyle());
    this.layoutPanel.Controls.Add(this.lbSettingsPan, 0, 0);
    this.layoutPanel.Controls.Add(this.chkCheckUpdatesOnStartup, 0, 1);
    this.layoutPanel.Dock = DockStyle.Fill;
    this.layoutPanel.Location = new Point(0, 0);
    this.layoutPanel.Name = "layoutPanel";
    this.layoutPanel.RowCount = 6;
    this.layoutPanel.RowStyles.Add(new RowStyle());
    this.layoutPanel.RowStyles.Add(new RowStyle());
    this.layoutPanel.RowStyles.Add(new RowStyle());
    this.layoutPanel.RowStyles.Add(new RowStyle());
    this.layoutPanel.RowStyles.Add(new RowStyle());
    this.layoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
    this.layoutPanel.Size = new Size(408, 292);
    this.layoutPanel.TabIndex = 0;
    this.Controls.Add(this.layoutPanel);
    this.Name = "EnvGeneralOptions";
    ((ISupportInitialize) this.chkCheckUpdatesOnStartup.Properties).EndInit();
    this.layoutPanel.ResumeLayout(false);
    this.layoutPanel.PerformLayout();
    this.ResumeLayout(false);
  }

  private void InitializeControls()
  {
    this.lbSettingsPan.Text = CommonServicesRes.EnvGeneralOptions_lbSettingsPan_Text;
    this.chkCheckUpdatesOnStartup.Properties.Caption = CommonServicesRes.EnvGeneralOptions_chkCheckUpdatesOnStartup_Properties_Caption;
  }
}
}
