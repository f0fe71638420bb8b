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
    this.InitializeControls();
    if (ServiceManager.Shell.IdeType != IdeType.Standalone)
      return;
    ((Control) this.chkCheckUpdatesOnStartup).Visible = true;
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
    this.chkCheckUpdatesOnStartup.Checked = (bool) this.optionGroup.GetValue("CheckUpdatesOnStartup");
  }

  public override void ApplyChanges()
  {
    this.optionGroup.SetValue("CheckUpdatesOnStartup", (object) this.chkCheckUpdatesOnStartup.Checked);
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
    ((Control) this).SuspendLayout();
    ((Control) this.lbSettingsPan).Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
    this.lbSettingsPan.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte) 204);
    this.lbSettingsPan.Appearance.Options.UseFont = true;
    this.lbSettingsPan.AutoSizeMode = LabelAutoSizeMode.Vertical;
    this.lbSettingsPan.LineLocation = LineLocation.Bottom;
    this.lbSettingsPan.LineVisible = true;
    ((Control) this.lbSettingsPan).Location = new Point(0, 0);
    ((Control) this.lbSettingsPan).Margin = new Padding(0, 0, 0, 8);
    ((Control) this.lbSettingsPan).Name = "lbSettingsPan";
    ((Control) this.lbSettingsPan).Size = new Size(408, 13);
    ((Control) this.lbSettingsPan).TabIndex = 0;
    ((Control) this.lbSettingsPan).Text = "Application";
    ((Control) this.chkCheckUpdatesOnStartup).Location = new Point(8, 21);
    ((Control) this.chkCheckUpdatesOnStartup).Margin = new Padding(8, 0, 0, 8);
    ((Control) this.chkCheckUpdatesOnStartup).Name = "chkCheckUpdatesOnStartup";
    this.chkCheckUpdatesOnStartup.Properties.AutoWidth = true;
    this.chkCheckUpdatesOnStartup.Properties.Caption = "&Check for updates at startup once a week";
    ((Control) this.chkCheckUpdatesOnStartup).Size = new Size(209, 19);
    ((Control) this.chkCheckUpdatesOnStartup).TabIndex = 1;
    ((Control) this.chkCheckUpdatesOnStartup).Visible = false;
    this.layoutPanel.ColumnCount = 1;
    this.layoutPanel.ColumnStyles.Add(new ColumnStyle());
    this.layoutPanel.Controls.Add((Control) this.lbSettingsPan, 0, 0);
    this.layoutPanel.Controls.Add((Control) this.chkCheckUpdatesOnStartup, 0, 1);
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
    ((Control) this).Controls.Add((Control) this.layoutPanel);
    ((Control) this).Name = "EnvGeneralOptions";
    ((ISupportInitialize) this.chkCheckUpdatesOnStartup.Properties).EndInit();
    this.layoutPanel.ResumeLayout(false);
    this.layoutPanel.PerformLayout();
    ((Control) this).ResumeLayout(false);
  }

  private void InitializeControls()
  {
    ((Control) this.lbSettingsPan).Text = CommonServicesRes.EnvGeneralOptions_lbSettingsPan_Text;
    this.chkCheckUpdatesOnStartup.Properties.Caption = CommonServicesRes.EnvGeneralOptions_chkCheckUpdatesOnStartup_Properties_Caption;
  }
}
}
