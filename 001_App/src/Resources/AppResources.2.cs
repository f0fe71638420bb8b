using System.Drawing;
using System.IO;
using DevExpress.Utils.Svg;

namespace Resources
{
	internal class AppResources
	{
		public static Bitmap Splash640x480 { get; }
		public static Bitmap Overlay640x480 { get; }
		public static Bitmap First { get; }
		public static Icon Icon { get; }
		public static Bitmap About { get; }
		public static Stream Logo { get; }
		public static Bitmap LogoFull { get; }
		public static Bitmap Splash { get; }
		public static SvgImage SplashLogo { get; }
	}
}
