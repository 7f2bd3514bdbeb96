[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class ptp_timesource_t {
    
    private int profileField;
    
    private int domainNumberField;
    
    private int networkProtocolField;
    
    private int operationModeField;
    
    private int delayMechanismField;
    
    private string grandmasterPriority1Field;
    
    private string grandmasterPriority2Field;
    
    private string annoucedReceiptTimeoutField;
    
    private bool vlanField;
    
    private string vlanIdField;
    
    private string vlanPriorityField;
    
    public ptp_timesource_t() {
        this.profileField = 2;
        this.domainNumberField = 0;
        this.networkProtocolField = 1;
        this.operationModeField = 1;
        this.delayMechanismField = 1;
        this.grandmasterPriority1Field = "255";
        this.grandmasterPriority2Field = "255";
        this.annoucedReceiptTimeoutField = "3";
        this.vlanField = false;
        this.vlanIdField = "0";
        this.vlanPriorityField = "7";
    }
    
    public int profile {
        get {
            return this.profileField;
        }
        set {
            this.profileField = value;
        }
    }
    
    public int domainNumber {
        get {
            return this.domainNumberField;
        }
        set {
            this.domainNumberField = value;
        }
    }
    
    public int networkProtocol {
        get {
            return this.networkProtocolField;
        }
        set {
            this.networkProtocolField = value;
        }
    }
    
    public int operationMode {
        get {
            return this.operationModeField;
        }
        set {
            this.operationModeField = value;
        }
    }
    
    public int delayMechanism {
        get {
            return this.delayMechanismField;
        }
        set {
            this.delayMechanismField = value;
        }
    }
    
    public string grandmasterPriority1 {
        get {
            return this.grandmasterPriority1Field;
        }
        set {
            this.grandmasterPriority1Field = value;
        }
    }
    
    public string grandmasterPriority2 {
        get {
            return this.grandmasterPriority2Field;
        }
        set {
            this.grandmasterPriority2Field = value;
        }
    }
    
    public string annoucedReceiptTimeout {
        get {
            return this.annoucedReceiptTimeoutField;
        }
        set {
            this.annoucedReceiptTimeoutField = value;
        }
    }
    
    public bool vlan {
        get {
            return this.vlanField;
        }
        set {
            this.vlanField = value;
        }
    }
    
    public string vlanId {
        get {
            return this.vlanIdField;
        }
        set {
            this.vlanIdField = value;
        }
    }
    
    public string vlanPriority {
        get {
            return this.vlanPriorityField;
        }
        set {
            this.vlanPriorityField = value;
        }
    }
}
