[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class timesource_t {
    
    private int sourceIdField;
    
    private timesource_types_t timeSourceDescField;
    
    public timesource_t() {
        this.sourceIdField = 0;
    }
    
    public int sourceId {
        get {
            return this.sourceIdField;
        }
        set {
            this.sourceIdField = value;
        }
    }
    
    public timesource_types_t timeSourceDesc {
        get {
            return this.timeSourceDescField;
        }
        set {
            this.timeSourceDescField = value;
        }
    }
}
