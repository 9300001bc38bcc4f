[System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
[System.ServiceModel.ServiceContractAttribute(Namespace="http://www.flight-arena.example/ErrKeeper", ConfigurationName="IErrKeeperService")]
public interface IErrKeeperService {
    
    [System.ServiceModel.OperationContractAttribute(Action="http://www.flight-arena.example/ErrKeeper/IErrKeeperService/ReportError", ReplyAction="http://www.flight-arena.example/ErrKeeper/IErrKeeperService/ReportErrorResponse")]
    void ReportError(uint senderID, string name, int severity, string ex, int uptimeInSeconds, string opts, string notes);
}
