using System.Xml.Serialization;

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
[System.Xml.Serialization.XmlRootAttribute("ReasonParameters", Namespace="http://tempuri.org/XMLSchema.xsd", IsNullable=false)]
public class reasonparameters_t {
    
    private timesource_t timeSourceConfigurationField;
    
    private digitalConfiguration_t digitalConfigurationField;
    
    private networkRedundancy_t networkRedundancyConfigurationField;

    private binaryOutputs_t binaryOutputsField;

    public timesource_t TimeSourceConfiguration {
        get {
            return this.timeSourceConfigurationField;
        }
        set {
            this.timeSourceConfigurationField = value;
        }
    }
    
    public digitalConfiguration_t DigitalConfiguration {
        get {
            return this.digitalConfigurationField;
        }
        set {
            this.digitalConfigurationField = value;
        }
    }
    
    public networkRedundancy_t NetworkRedundancyConfiguration {
        get {
            return this.networkRedundancyConfigurationField;
        }
        set {
            this.networkRedundancyConfigurationField = value;
        }
    }
    
    public binaryOutputs_t BinaryOutputs {
        get {
            return this.binaryOutputsField;
        }
        set {
            this.binaryOutputsField = value;
        }
    }
}
