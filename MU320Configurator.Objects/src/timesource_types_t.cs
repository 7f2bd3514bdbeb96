[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class timesource_types_t {
    
    private object itemField;

    [System.Xml.Serialization.XmlElementAttribute("irigbSource", typeof(irigb_timesource_t))]
    [System.Xml.Serialization.XmlElementAttribute("ptpSource", typeof(ptp_timesource_t))]
    [System.Xml.Serialization.XmlElementAttribute("withoutSynchSource", typeof(withoutSynch_timesource_t))]
    public object Item {
        get {
            return this.itemField;
        }
        set {
            this.itemField = value;
        }
    }
}
