/*
 * Dialog for choosing an edition and license state. Three radio buttons pick Enterprise,
 * Professional or Standard, and each of seven buttons picks a state such as trial, licensed or
 * SaaS. All buttons share one click handler that maps the pair to an EditionId, stores it and
 * closes the form. Callers then read the result with GetSelectedEdition.
 */
using Editions;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SelectionForms
{
	internal class LicenseTypeForm : Form
	{
		/// <summary>
		/// The last chosen edition; if the form closes without a button click, it keeps the field's
		/// default value.
		/// </summary>
		private EditionId selectedEdition;
		private IContainer components;
		private TableLayoutPanel tlpLayout;
		private Label label1;
		private RadioButton rbEnt;
		private RadioButton rbPro;
		private RadioButton rbStd;
		private TableLayoutPanel tableLayoutPanel1;
		private Button btnTrial;
		private Button btnTrialExpired;
		private Button btnLicensed;
		private Button btnUnlimited;
		private Button btnSubscriptionExpired;
		private Button btnSaas;
		private Button btnSaasExpired;
		public LicenseTypeForm()
		{
			InitializeComponent();
		}
		public EditionId GetSelectedEdition()
		{
			return selectedEdition;
		}
		private void SetSelectedEdition(EditionId edition)
		{
			selectedEdition = edition;
		}
		/// <summary>
		/// The sender is matched by reference against each button, then the radios are tested
		/// Enterprise, Professional, Standard; e.g. Professional with Trial Expired gives
		/// ProfessionalTrialExpired. If no radio is checked, the field stays unchanged.
		/// </summary>
		private void OnButtonClick(object sender, EventArgs e)
		{
			if(sender == btnTrial)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseTrial);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalTrial);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardTrial);
			}
			else if(sender == btnTrialExpired)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseTrialExpired);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalTrialExpired);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardTrialExpired);
			}
			else if(sender == btnLicensed)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseLicensed);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalLicensed);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardLicensed);
			}
			else if(sender == btnUnlimited)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseUnlimited);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalUnlimited);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardUnlimited);
			}
			else if(sender == btnSubscriptionExpired)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseSubscriptionExpired);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalSubscriptionExpired);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardSubscriptionExpired);
			}
			else if(sender == btnSaas)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseSaas);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalSaas);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardSaas);
			}
			else if(sender == btnSaasExpired)
			{
				if(rbEnt.Checked)
					SetSelectedEdition(EditionId.EnterpriseSaasExpired);
				else if(rbPro.Checked)
					SetSelectedEdition(EditionId.ProfessionalSaasExpired);
				else if(rbStd.Checked)
					SetSelectedEdition(EditionId.StandardSaasExpired);
			}
			// Runs for every sender, so any button click ends the dialog.
			Close();
		}
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, if one exists, before the base form releases its
			// controls.
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Layout: an eight-row, two-column table holds the title label and the radio row spanning
		/// both columns, with buttons in rows 2 and 5 to 7; rows 3 and 4 stay empty.
		/// </summary>
		private void InitializeComponent()
		{
			this.tlpLayout = new TableLayoutPanel();
			this.tableLayoutPanel1 = new TableLayoutPanel();
			this.rbEnt = new RadioButton();
			this.rbPro = new RadioButton();
			this.rbStd = new RadioButton();
			this.label1 = new Label();
			this.btnLicensed = new Button();
			this.btnTrial = new Button();
			this.btnTrialExpired = new Button();
			this.btnUnlimited = new Button();
			this.btnSubscriptionExpired = new Button();
			this.btnSaas = new Button();
			this.btnSaasExpired = new Button();
			this.tlpLayout.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlpLayout
			// 
			this.tlpLayout.AutoSize = true;
			this.tlpLayout.ColumnCount = 2;
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle());
			this.tlpLayout.ColumnStyles.Add(new ColumnStyle());
			this.tlpLayout.Controls.Add(this.tableLayoutPanel1,0,1);
			this.tlpLayout.Controls.Add(this.label1,0,0);
			this.tlpLayout.Controls.Add(this.btnLicensed,0,5);
			this.tlpLayout.Controls.Add(this.btnTrial,0,2);
			this.tlpLayout.Controls.Add(this.btnTrialExpired,1,2);
			this.tlpLayout.Controls.Add(this.btnUnlimited,0,6);
			this.tlpLayout.Controls.Add(this.btnSubscriptionExpired,1,6);
			this.tlpLayout.Controls.Add(this.btnSaas,0,7);
			this.tlpLayout.Controls.Add(this.btnSaasExpired,1,7);
			this.tlpLayout.Dock = DockStyle.Fill;
			this.tlpLayout.Name = "tlpLayout";
			this.tlpLayout.RowCount = 8;
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.RowStyles.Add(new RowStyle());
			this.tlpLayout.Size = new Size(289,351);
			this.tlpLayout.TabIndex = 4;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 3;
			this.tlpLayout.SetColumnSpan(this.tableLayoutPanel1,2);
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.rbEnt,0,0);
			this.tableLayoutPanel1.Controls.Add(this.rbPro,1,0);
			this.tableLayoutPanel1.Controls.Add(this.rbStd,2,0);
			this.tableLayoutPanel1.Location = new Point(0,36);
			this.tableLayoutPanel1.Margin = new Padding(0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 1;
			this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel1.Size = new Size(171,33);
			this.tableLayoutPanel1.TabIndex = 5;
			// 
			// rbEnt
			// 
			this.rbEnt.AutoSize = true;
			this.rbEnt.Checked = true;
			this.rbEnt.Location = new Point(8,8);
			this.rbEnt.Margin = new Padding(8);
			this.rbEnt.Text = "Enterprise";
			this.rbEnt.Name = "rbEnt";
			this.rbEnt.Size = new Size(41,17);
			this.rbEnt.TabIndex = 7;
			this.rbEnt.TabStop = true;
			this.rbEnt.UseVisualStyleBackColor = true;
			// 
			// rbPro
			// 
			this.rbPro.AutoSize = true;
			this.rbPro.Location = new Point(65,8);
			this.rbPro.Margin = new Padding(8);
			this.rbPro.Text = "Professional";
			this.rbPro.Name = "rbPro";
			this.rbPro.Size = new Size(41,17);
			this.rbPro.TabIndex = 7;
			this.rbPro.TabStop = true;
			this.rbPro.UseVisualStyleBackColor = true;
			// 
			// rbStd
			// 
			this.rbStd.AutoSize = true;
			this.rbStd.Location = new Point(122,8);
			this.rbStd.Margin = new Padding(8);
			this.rbStd.Text = "Standard";
			this.rbStd.Name = "rbStd";
			this.rbStd.Size = new Size(41,17);
			this.rbStd.TabIndex = 7;
			this.rbStd.TabStop = true;
			this.rbStd.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.tlpLayout.SetColumnSpan(this.label1,2);
			this.label1.Font = new Font("Microsoft Sans Serif",12F,FontStyle.Regular,GraphicsUnit.Point,((byte)(204)));
			this.label1.Location = new Point(8,8);
			this.label1.Margin = new Padding(8);
			this.label1.Name = "label1";
			this.label1.Size = new Size(122,20);
			this.label1.TabIndex = 5;
			// 
			// btnLicensed
			// 
			this.btnLicensed.Location = new Point(8,121);
			this.btnLicensed.Margin = new Padding(8);
			this.btnLicensed.Text = "Licensed";
			this.btnLicensed.Name = "btnLicensed";
			this.btnLicensed.Size = new Size(112,28);
			this.btnLicensed.TabIndex = 2;
			this.btnLicensed.UseVisualStyleBackColor = true;
			this.btnLicensed.Click += new EventHandler(this.OnButtonClick);
			// 
			// btnTrial
			// 
			this.btnTrial.Location = new Point(8,77);
			this.btnTrial.Margin = new Padding(8);
			this.btnTrial.Text = "Trial";
			this.btnTrial.Name = "btnTrial";
			this.btnTrial.Size = new Size(112,28);
			this.btnTrial.TabIndex = 2;
			this.btnTrial.UseVisualStyleBackColor = true;
			this.btnTrial.Click += new EventHandler(this.OnButtonClick);
			// 
			// btnTrialExpired
			// 
			this.btnTrialExpired.Location = new Point(136,77);
			this.btnTrialExpired.Margin = new Padding(8);
			this.btnTrialExpired.Text = "Trial Expired";
			this.btnTrialExpired.Name = "btnTrialExpired";
			this.btnTrialExpired.Size = new Size(112,28);
			this.btnTrialExpired.TabIndex = 2;
			this.btnTrialExpired.UseVisualStyleBackColor = true;
			this.btnTrialExpired.Click += new EventHandler(this.OnButtonClick);
			// 
			// btnUnlimited
			// 
			this.btnUnlimited.Location = new Point(8,165);
			this.btnUnlimited.Margin = new Padding(8);
			this.btnUnlimited.Text = "Unlimited";
			this.btnUnlimited.Name = "btnUnlimited";
			this.btnUnlimited.Size = new Size(112,28);
			this.btnUnlimited.TabIndex = 2;
			this.btnUnlimited.UseVisualStyleBackColor = true;
			this.btnUnlimited.Click += new EventHandler(this.OnButtonClick);
			// 
			// btnSubscriptionExpired
			// 
			this.btnSubscriptionExpired.Location = new Point(136,165);
			this.btnSubscriptionExpired.Margin = new Padding(8);
			this.btnSubscriptionExpired.Text = "Subscription Expired";
			this.btnSubscriptionExpired.Name = "btnSubscriptionExpired";
			this.btnSubscriptionExpired.Size = new Size(129,28);
			this.btnSubscriptionExpired.TabIndex = 2;
			this.btnSubscriptionExpired.UseVisualStyleBackColor = true;
			this.btnSubscriptionExpired.Click += new EventHandler(this.OnButtonClick);
			// 
			// btnSaas
			// 
			this.btnSaas.Margin = new Padding(8);
			this.btnSaas.Text = "SaaS";
			this.btnSaas.Name = "btnSaas";
			this.btnSaas.Size = new Size(112,28);
			this.btnSaas.TabIndex = 6;
			this.btnSaas.UseVisualStyleBackColor = true;
			this.btnSaas.Click += new EventHandler(this.OnButtonClick);
			// 
			// btnSaasExpired
			// 
			this.btnSaasExpired.Margin = new Padding(8);
			this.btnSaasExpired.Text = "SaaS Expired";
			this.btnSaasExpired.Name = "btnSaas";
			this.btnSaasExpired.Size = new Size(129,28);
			this.btnSaasExpired.TabIndex = 7;
			this.btnSaasExpired.UseVisualStyleBackColor = true;
			this.btnSaasExpired.Click += new EventHandler(this.OnButtonClick);
			// 
			// LicenseTypeForm
			// 
			this.AutoScaleDimensions = new SizeF(6F,13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.ClientSize = new Size(353,415);
			this.Controls.Add(this.tlpLayout);
			this.Name = "TestSelectioForm";
			this.Padding = new Padding(32);
			this.ShowIcon = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.tlpLayout.ResumeLayout(false);
			this.tlpLayout.PerformLayout();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
