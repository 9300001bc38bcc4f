namespace Bririnia.MasterService.Dependencies {
    
    
    [System.Runtime.Serialization.DataContractAttribute(Name="BanSeverity", Namespace="http://schemas.datacontract.org/2004/07/Bririnia.MasterService.Dependencies")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    public enum BanSeverity {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        None = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Soft = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Hard = 2,
    }
}
