using System.Runtime.Serialization;
using System;
using Devart.Shell;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;

namespace Devart.LicensingService
{
	[DataContract(Name="LicenseStatusRequest", Namespace="http://schemas.datacontract.org/2004/07/Devart.DataLayer.Models")]
	[GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
	[Serializable]
	[DebuggerStepThrough]
	internal class LicenseStatusRequest : IExtensibleDataObject, INotifyPropertyChanged
	{
		[NonSerialized]
		private ExtensionDataObject extensionDataField;
		[OptionalField]
		private string EditionField;
		[OptionalField]
		private string HardwareIdField;
		[OptionalField]
		private string LicenseNumberField;
		[OptionalField]
		private string ProductField;
		[OptionalField]
		private Version VersionField;
		public LicenseStatusRequest(IProductInfo productInfo, string licenseNumber, string hardwareId)
		{
			this.HardwareId = hardwareId;
			this.LicenseNumber = licenseNumber;
			this.Product = productInfo.GetString("SiteCode");
			this.Version = new Version(productInfo.Version.Major,productInfo.Version.Minor,productInfo.Version.Build,0);
		}
		[Browsable(false)]
		public ExtensionDataObject ExtensionData
		{
			get
			{
				return this.extensionDataField;
			}
			set
			{
				this.extensionDataField = value;
			}
		}
		[DataMember]
		internal string Edition
		{
			get
			{
				return this.EditionField;
			}
			set
			{
				if(object.ReferenceEquals(this.EditionField, value) != true)
				{
					this.EditionField = value;
					this.RaisePropertyChanged("Edition");
				}
			}
		}
		[DataMember]
		internal string HardwareId
		{
			get
			{
				return this.HardwareIdField;
			}
			set
			{
				if(object.ReferenceEquals(this.HardwareIdField, value) != true)
				{
					this.HardwareIdField = value;
					this.RaisePropertyChanged("HardwareId");
				}
			}
		}
		[DataMember]
		internal string LicenseNumber
		{
			get
			{
				return this.LicenseNumberField;
			}
			set
			{
				if(object.ReferenceEquals(this.LicenseNumberField, value) != true)
				{
					this.LicenseNumberField = value;
					this.RaisePropertyChanged("LicenseNumber");
				}
			}
		}
		[DataMember]
		internal string Product
		{
			get
			{
				return this.ProductField;
			}
			set
			{
				if(object.ReferenceEquals(this.ProductField, value) != true)
				{
					this.ProductField = value;
					this.RaisePropertyChanged("Product");
				}
			}
		}
		[DataMember]
		internal Version Version
		{
			get
			{
				return this.VersionField;
			}
			set
			{
				if(object.ReferenceEquals(this.VersionField, value) != true)
				{
					this.VersionField = value;
					this.RaisePropertyChanged("Version");
				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if(propertyChanged != null)
			{
				propertyChanged(this,new PropertyChangedEventArgs(propertyName));
			}
		}
	}
	[DataContract(Name="LicenseDeactivationRequest", Namespace="http://schemas.datacontract.org/2004/07/Devart.DataLayer.Models")]
	[GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
	[Serializable]
	[DebuggerStepThrough]
	internal class LicenseDeactivationRequest : IExtensibleDataObject, INotifyPropertyChanged
	{
		[NonSerialized]
		private ExtensionDataObject extensionDataField;
		[OptionalField]
		private string ActivationKeyField;
		[OptionalField]
		private string HardwareIdField;
		[OptionalField]
		private string LicenseNumberField;
		public LicenseDeactivationRequest(string licenseNumber, string hardwareId, string activationKey)
		{
			this.LicenseNumber = licenseNumber;
			this.ActivationKey = activationKey;
			this.HardwareId = hardwareId;
		}
		[Browsable(false)]
		public ExtensionDataObject ExtensionData
		{
			get
			{
				return this.extensionDataField;
			}
			set
			{
				this.extensionDataField = value;
			}
		}
		[DataMember]
		internal string ActivationKey
		{
			get
			{
				return this.ActivationKeyField;
			}
			set
			{
				if(object.ReferenceEquals(this.ActivationKeyField, value) != true)
				{
					this.ActivationKeyField = value;
					this.RaisePropertyChanged("ActivationKey");
				}
			}
		}
		[DataMember]
		internal string HardwareId
		{
			get
			{
				return this.HardwareIdField;
			}
			set
			{
				if(object.ReferenceEquals(this.HardwareIdField, value) != true)
				{
					this.HardwareIdField = value;
					this.RaisePropertyChanged("HardwareId");
				}
			}
		}
		[DataMember]
		internal string LicenseNumber
		{
			get
			{
				return this.LicenseNumberField;
			}
			set
			{
				if(object.ReferenceEquals(this.LicenseNumberField, value) != true)
				{
					this.LicenseNumberField = value;
					this.RaisePropertyChanged("LicenseNumber");
				}
			}
		}
		public event PropertyChangedEventHandler PropertyChanged;
		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if(propertyChanged != null)
			{
				propertyChanged(this,new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
