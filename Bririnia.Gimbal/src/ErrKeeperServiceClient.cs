#pragma warning disable 1591

[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
public class ErrKeeperServiceClient : System.ServiceModel.ClientBase<IErrKeeperService>, IErrKeeperService {
    
    public ErrKeeperServiceClient() {
    }
    
    public ErrKeeperServiceClient(string endpointConfigurationName) : 
            base(endpointConfigurationName) {
    }
    
    public ErrKeeperServiceClient(string endpointConfigurationName, string remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public ErrKeeperServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(endpointConfigurationName, remoteAddress) {
    }
    
    public ErrKeeperServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
            base(binding, remoteAddress) {
    }
    
    public void ReportError(uint senderID, string name, int severity, string ex, int uptimeInSeconds, string opts, string notes) {
        base.Channel.ReportError(senderID, name, severity, ex, uptimeInSeconds, opts, notes);
    }
}
#pragma warning restore 1591
