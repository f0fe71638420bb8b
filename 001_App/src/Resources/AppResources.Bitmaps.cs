/*
 * Declares four static, get-only bitmap properties on the shared AppResources class, for splash,
 * overlay and first-screen images.
 */
using System.Drawing;
using System.IO;
using DevExpress.Utils.Svg;

namespace Resources
{
	internal partial class AppResources
	{
		public static Bitmap Splash640x480 { get; }
		public static Bitmap Overlay640x480 { get; }
		public static Bitmap First { get; }
		public static Bitmap Splash { get; }
	}
}
