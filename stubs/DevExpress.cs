// Stand-in of the UI library (DevExpress.*): a label with a line and a check box editor, built on
// WinForms controls. Not the real library.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Svg
{
	public class SvgImage
	{
	}
}

namespace DevExpress.XtraEditors
{
	public enum LabelAutoSizeMode { None, Horizontal, Vertical }
	public enum LineLocation { Default, Top, Bottom, Left, Right, Center }

	public class AppearanceOptions
	{
		public bool UseFont { get; set; }
	}

	public class AppearanceObject
	{
		public Font Font { get; set; }
		public AppearanceOptions Options { get; } = new AppearanceOptions();
	}

	public class LabelControl : Label
	{
		/// <summary>
		/// Appearance, AutoSizeMode, LineLocation and LineVisible only store values in this stub,
		/// while the library's LabelControl applies them when it draws and sizes the label.
		/// </summary>
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public new LabelAutoSizeMode AutoSizeMode { get; set; }
		public LineLocation LineLocation { get; set; }
		public bool LineVisible { get; set; }
	}

	public class RepositoryItemCheckEdit : ISupportInitialize
	{
		private readonly CheckBox owner;
		internal RepositoryItemCheckEdit(CheckBox owner) { this.owner = owner; }
		public bool AutoWidth { get => owner.AutoSize; set => owner.AutoSize = value; }
		public string Caption { get => owner.Text; set => owner.Text = value; }
		public void BeginInit() { }
		public void EndInit() { }
	}

	public class CheckEdit : CheckBox
	{
		public CheckEdit() { Properties = new RepositoryItemCheckEdit(this); }
		public RepositoryItemCheckEdit Properties { get; }
	}
}
