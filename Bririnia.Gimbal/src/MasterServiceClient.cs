[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public partial class MasterServiceClient : System.ServiceModel.ClientBase<IMasterService>, IMasterService {
    
    public MasterServiceClient() {
    }
    
    public MasterServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public MasterServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public MasterServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public MasterServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public Bririnia.MasterService.Dependencies.ServerEntry[] GetMasterServerList() {
        return base.Channel.GetMasterServerList();
    }
    
    public Bririnia.MasterService.Dependencies.BanEntry[] GetBanList() {
        return base.Channel.GetBanList();
    }
    
    public void Heartbeat(Bririnia.MasterService.Dependencies.ServerEntry entryInfo) {
        base.Channel.Heartbeat(entryInfo);
    }
    
    public void RemoveMe(uint key) {
        base.Channel.RemoveMe(key);
    }
    
    public string GetMyIP() {
        return base.Channel.GetMyIP();
    }
}
