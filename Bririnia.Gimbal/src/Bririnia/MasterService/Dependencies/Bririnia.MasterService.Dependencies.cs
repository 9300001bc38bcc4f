namespace Bririnia.MasterService.Dependencies {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerEntry", Namespace="http://schemas.datacontract.org/2004/07/Bririnia.MasterService.Dependenci" +
        "es")]
    public partial class ServerEntry : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private int CapField;
        
        private bool FavoriteField;
        
        private string IPField;
        
        private System.DateTime LastPlayedField;
        
        private string MapNameField;
        
        private int MaxPlayersField;
        
        private string NameField;
        
        private int NumPlayersField;
        
        private int PingInMSField;
        
        private int PortField;
        
        private uint SerialNumberField;
        
        private int VersionField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Cap {
            get {
                return this.CapField;
            }
            set {
                this.CapField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Favorite {
            get {
                return this.FavoriteField;
            }
            set {
                this.FavoriteField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IP {
            get {
                return this.IPField;
            }
            set {
                this.IPField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.DateTime LastPlayed {
            get {
                return this.LastPlayedField;
            }
            set {
                this.LastPlayedField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string MapName {
            get {
                return this.MapNameField;
            }
            set {
                this.MapNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int MaxPlayers {
            get {
                return this.MaxPlayersField;
            }
            set {
                this.MaxPlayersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return this.NameField;
            }
            set {
                this.NameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int NumPlayers {
            get {
                return this.NumPlayersField;
            }
            set {
                this.NumPlayersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PingInMS {
            get {
                return this.PingInMSField;
            }
            set {
                this.PingInMSField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Port {
            get {
                return this.PortField;
            }
            set {
                this.PortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public uint SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                this.SerialNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Version {
            get {
                return this.VersionField;
            }
            set {
                this.VersionField = value;
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="BanEntry", Namespace="http://schemas.datacontract.org/2004/07/Bririnia.MasterService.Dependenci" +
        "es")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public partial class BanEntry : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        private uint SerialNumberField;
        
        private BanSeverity SeverityField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public uint SerialNumber {
            get {
                return this.SerialNumberField;
            }
            set {
                this.SerialNumberField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public BanSeverity Severity {
            get {
                return this.SeverityField;
            }
            set {
                this.SeverityField = value;
            }
        }
    }
}
