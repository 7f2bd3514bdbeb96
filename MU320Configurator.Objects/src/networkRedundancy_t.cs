[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class networkRedundancy_t {
    
    private int redundancyTypeField;
    
    private redundancy_types_t networkRedundancyDescField;
    
    public networkRedundancy_t() {
        this.redundancyTypeField = 0;
    }
    
    public int redundancyType {
        get {
            return this.redundancyTypeField;
        }
        set {
            this.redundancyTypeField = value;
        }
    }
    
    public redundancy_types_t networkRedundancyDesc {
        get {
            return this.networkRedundancyDescField;
        }
        set {
            this.networkRedundancyDescField = value;
        }
    }
}
