/*
 * Supplies this product's license info, icon and logos to the trial product base class, scaling
 * the logos by the factors the caller gives.
 */
using System.Drawing;
using Devart.Shell;
using Devart.DbForge.Core;
using Devart.DbForge.Trial;
using Devart.Shell.Common;
using Resources;

namespace ProductInfo
{
	internal sealed class MySqlProductInfo : TrialProductInfo
	{
		protected override ILicenseInfo CreateLicenseInfo()
		{
			return new LicenseInfoAdapter(this);
		}
		/// <summary>
		/// Only the 48x48 logo, 32x32 logo and About image come from this app's resources; any
		/// other request goes to the base without the scale factors.
		/// </summary>
		public override Image GetImage(ProductImage image, double scaleX, double scaleY)
		{
			if(image == ProductImage.Logo48x48)
			{
				return ProductPresentation.GetLogoFull(this,AppResources.LogoFull,scaleX,scaleY);
			}
			if(image == ProductImage.Logo32x32)
			{
				return XamlImage.Load(AppResources.Logo,32,32,scaleX,scaleY);
			}
			if(image == ProductImage.About)
			{
				return ProductPresentation.GetAboutImage(AppResources.About,AppResources.Logo);
			}
			return base.GetImage(image);
		}
		protected override Icon LoadIcon()
		{
			return AppResources.Icon;
		}
	}
}
