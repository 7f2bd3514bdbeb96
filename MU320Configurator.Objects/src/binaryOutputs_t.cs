[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class binaryOutputs_t {
    
    private slot_t[] slotField;
    
    [System.Xml.Serialization.XmlElementAttribute("Slot")]
    public slot_t[] Slot {
        get {
            return this.slotField;
        }
        set {
            this.slotField = value;
        }
    }
}
