/*
 * Program entry point: validates the license for Startup, builds shell start parameters from the
 * MySQL product info and app resources, then runs the compare shell and disposes it when Start
 * returns.
 */
using System;
using System.ComponentModel;
using Devart.Shell.Studio;
using App.Licensing;
using CompareShell;
using ProductInfo;
using Resources;

namespace Devart.DbForge.Studio
{
	[LicenseProvider(typeof(EncryptedLicenseProvider))]
	public class Startup
	{
		static Startup()
		{
			// The static constructor validates too, so the check runs before Main's body as well
			// as inside it.
			LicenseManager.Validate(typeof(Startup));
		}
		[STAThread]
		private static void Main(string[] args)
		{
			LicenseManager.Validate(typeof(Startup));
			// An OperationCanceledException raised while building or running the shell is
			// swallowed, so the process simply ends.
			try
			{
				StudioInitParameters parameters = new StudioInitParameters(new MySqlProductInfo());
				parameters.MainFormCaption = parameters.ApplicationName;
				parameters.SplashLogo = AppResources.SplashLogo;
				parameters.DefaultLayoutResourceAssembly = typeof(Startup).Assembly;
				parameters.DefaultLayoutResourceName = "DefaultLayout.xml";
				using(CompareShellApp shell = new CompareShellApp(parameters))
				{
					shell.Start();
				}
			}
			catch(OperationCanceledException)
			{
			}
		}
	}
}
