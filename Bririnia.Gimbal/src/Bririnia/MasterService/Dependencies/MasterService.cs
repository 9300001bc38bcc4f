#if DUPLICATE_SERVERENTRY // repeat of ServerEntry in Bririnia.MasterService.Dependencies.cs, kept out of the build
namespace Bririnia.MasterService.Dependencies {
    using System.Runtime.Serialization;
    using System;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ServerEntry", Namespace="http://www.flight-arena.example/MasterServer")]
    [System.SerializableAttribute()]
    public partial class ServerEntry : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AdminField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IPField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int iMaskField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte iServerVersionField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private uint KeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ushort MapField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte MaxPlayersField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ushort PortField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private ushort PublicPortField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string PublicPortNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte TeamCountField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte TeamSizeField;
        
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
        public string Admin {
            get {
                return this.AdminField;
            }
            set {
                this.AdminField = value;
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
        public int iMask {
            get {
                return this.iMaskField;
            }
            set {
                this.iMaskField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte iServerVersion {
            get {
                return this.iServerVersionField;
            }
            set {
                this.iServerVersionField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public uint Key {
            get {
                return this.KeyField;
            }
            set {
                this.KeyField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ushort Map {
            get {
                return this.MapField;
            }
            set {
                this.MapField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte MaxPlayers {
            get {
                return this.MaxPlayersField;
            }
            set {
                this.MaxPlayersField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Password {
            get {
                return this.PasswordField;
            }
            set {
                this.PasswordField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ushort Port {
            get {
                return this.PortField;
            }
            set {
                this.PortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public ushort PublicPort {
            get {
                return this.PublicPortField;
            }
            set {
                this.PublicPortField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string PublicPortName {
            get {
                return this.PublicPortNameField;
            }
            set {
                this.PublicPortNameField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte TeamCount {
            get {
                return this.TeamCountField;
            }
            set {
                this.TeamCountField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte TeamSize {
            get {
                return this.TeamSizeField;
            }
            set {
                this.TeamSizeField = value;
            }
        }
    }
}
#endif


[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.flight-arena.example/MasterServer", ConfigurationName="IMasterService")]
public interface IMasterService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://www.flight-arena.example/MasterServer/IMasterService/GetMasterServerList", ReplyAction="http://www.flight-arena.example/MasterServer/IMasterService/GetMasterServerListResponse" +
        "")]
    Bririnia.MasterService.Dependencies.ServerEntry[] GetMasterServerList();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://www.flight-arena.example/MasterServer/IMasterService/GetBanList", ReplyAction="http://www.flight-arena.example/MasterServer/IMasterService/GetBanListResponse")]
    Bririnia.MasterService.Dependencies.BanEntry[] GetBanList();
    
    [System.ServiceModel.OperationContractAttribute(Action="http://www.flight-arena.example/MasterServer/IMasterService/Heartbeat", ReplyAction="http://www.flight-arena.example/MasterServer/IMasterService/HeartbeatResponse")]
    void Heartbeat(Bririnia.MasterService.Dependencies.ServerEntry entryInfo);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://www.flight-arena.example/MasterServer/IMasterService/RemoveMe", ReplyAction="http://www.flight-arena.example/MasterServer/IMasterService/RemoveMeResponse")]
    void RemoveMe(uint key);
    
    [System.ServiceModel.OperationContractAttribute(Action="http://www.flight-arena.example/MasterServer/IMasterService/GetMyIP", ReplyAction="http://www.flight-arena.example/MasterServer/IMasterService/GetMyIPResponse")]
    string GetMyIP();
}
