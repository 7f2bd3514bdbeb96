[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class redundancy_types_t {
    
    private object itemField;

    [System.Xml.Serialization.XmlElementAttribute("noneRedundancy", typeof(none_redundancy_t))]
    [System.Xml.Serialization.XmlElementAttribute("prpRedundancy", typeof(prp_redundancy_t))]
    public object Item {
        get {
            return this.itemField;
        }
        set {
            this.itemField = value;
        }
    }
}
