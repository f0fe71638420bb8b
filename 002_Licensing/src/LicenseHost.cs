/*
 * Gives 002-side names to host operations. LicenseHost forwards each call to HostContext.Manager,
 * LeaseSession or a LicenseState method, and the using aliases rename the types involved. It also
 * declares a WCF service contract with one byte-array operation.
 */
using System.ServiceModel;
using App.Licensing;
using LicenseState = App.Licensing.HostContext.LicenseState;
using LicenseStatus = App.Licensing.LicenseActions.LicenseAction;
using ResourceLocation = App.Licensing.LicenseLocation.LocationKind;

namespace App.Licensing.Resources
{
}

namespace Licensing
{
	/// <summary>002's name for the host: hands on to HostContext.</summary>
	internal static class LicenseHost
	{
		internal static LicenseState GetInstance() => HostContext.Manager.GetLicenseState();
		internal static void Shutdown() => HostContext.Manager.Shutdown();
		internal static void RemoveSession(string id) => MachineLicenseProvider.LeaseSession.CloseSession(id);
		internal static void NotifyConnectionLost() => HostContext.Manager.NotifyStateChanged();
		internal static void SetStatus(this LicenseState state, LicenseStatus status) => state.SetAction(status);
		internal static LicenseStatus GetStatus(this LicenseState state) => state.GetAction();
		internal static ResourceLocation GetStorageLocation(this LicenseState state) => state.GetLocation();
		internal static void SaveStatusToDisk(this LicenseState state, LicenseStatus status) => state.ApplyToDisk(status);
		internal static void SaveStatusToAssembly(this LicenseState state, LicenseStatus status) => state.ApplyToAssembly(status);
		internal static void UpdateDaysUsed(this LicenseState state, int days) => state.SetUsedDays(days);
	}

	/// <summary>
	/// WCF publishes the contract as ILicenseService, so clients must use that name rather than the
	/// C# interface name.
	/// </summary>
	[ServiceContract(Name = "ILicenseService")]
	public interface IPayloadTransformService
	{
		/// <summary>
		/// The operation travels as Ping, so its SOAP action uses that name even though the method
		/// is Transform.
		/// </summary>
		[OperationContract(Name = "Ping")]
		byte[] Transform(byte[] request);
	}
}
