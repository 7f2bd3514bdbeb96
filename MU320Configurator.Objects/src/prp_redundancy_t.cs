[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class prp_redundancy_t {
    
    private int prpProfileField;
    
    private string multicastAddressField;
    
    private string lifeCheckIntervalField;
    
    private string entryForgetTimeField;
    
    private string nodeRebootIntervalField;
    
    private string prpVlanField;
    
    private bool duplicateDiscardField;
    
    private bool transparentReceptionField;
    
    public prp_redundancy_t() {
        this.prpProfileField = 0;
        this.multicastAddressField = "01-15-4E-00-01-00";
        this.lifeCheckIntervalField = "2";
        this.entryForgetTimeField = "40";
        this.nodeRebootIntervalField = "500";
        this.prpVlanField = "0";
        this.duplicateDiscardField = true;
        this.transparentReceptionField = true;
    }
    
    public int prpProfile {
        get {
            return this.prpProfileField;
        }
        set {
            this.prpProfileField = value;
        }
    }
    
    public string multicastAddress {
        get {
            return this.multicastAddressField;
        }
        set {
            this.multicastAddressField = value;
        }
    }
    
    public string lifeCheckInterval {
        get {
            return this.lifeCheckIntervalField;
        }
        set {
            this.lifeCheckIntervalField = value;
        }
    }
    
    public string entryForgetTime {
        get {
            return this.entryForgetTimeField;
        }
        set {
            this.entryForgetTimeField = value;
        }
    }
    
    public string nodeRebootInterval {
        get {
            return this.nodeRebootIntervalField;
        }
        set {
            this.nodeRebootIntervalField = value;
        }
    }
    
    public string prpVlan {
        get {
            return this.prpVlanField;
        }
        set {
            this.prpVlanField = value;
        }
    }
    
    public bool duplicateDiscard {
        get {
            return this.duplicateDiscardField;
        }
        set {
            this.duplicateDiscardField = value;
        }
    }
    
    public bool transparentReception {
        get {
            return this.transparentReceptionField;
        }
        set {
            this.transparentReceptionField = value;
        }
    }
}
