[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/XMLSchema.xsd")]
public class digitalConfiguration_t {
    
    private int voltageLevelCField;
    
    private int voltageLevelDField;
    
    private int voltageLevelEField;
    
    private int voltageLevelFField;
    
    private int voltageLevelGField;
    
    private int voltageLevelHField;
    
    private int debouncingEnableField;
    
    private bool debouncingEnableFieldSpecified;
    
    private int debouncingTimeMsField;
    
    private bool debouncingTimeMsFieldSpecified;
    
    public digitalConfiguration_t() {
        this.voltageLevelCField = 125;
        this.voltageLevelDField = 125;
        this.voltageLevelEField = 125;
        this.voltageLevelFField = 125;
        this.voltageLevelGField = 125;
        this.voltageLevelHField = 125;
    }
    
    public int voltageLevelC {
        get {
            return this.voltageLevelCField;
        }
        set {
            this.voltageLevelCField = value;
        }
    }
    
    public int voltageLevelD {
        get {
            return this.voltageLevelDField;
        }
        set {
            this.voltageLevelDField = value;
        }
    }
    
    public int voltageLevelE {
        get {
            return this.voltageLevelEField;
        }
        set {
            this.voltageLevelEField = value;
        }
    }
    
    public int voltageLevelF {
        get {
            return this.voltageLevelFField;
        }
        set {
            this.voltageLevelFField = value;
        }
    }
    
    public int voltageLevelG {
        get {
            return this.voltageLevelGField;
        }
        set {
            this.voltageLevelGField = value;
        }
    }
    
    public int voltageLevelH {
        get {
            return this.voltageLevelHField;
        }
        set {
            this.voltageLevelHField = value;
        }
    }
    
    public int debouncingEnable {
        get {
            return this.debouncingEnableField;
        }
        set {
            this.debouncingEnableField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool debouncingEnableSpecified {
        get {
            return this.debouncingEnableFieldSpecified;
        }
        set {
            this.debouncingEnableFieldSpecified = value;
        }
    }
    
    public int debouncingTimeMs {
        get {
            return this.debouncingTimeMsField;
        }
        set {
            this.debouncingTimeMsField = value;
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool debouncingTimeMsSpecified {
        get {
            return this.debouncingTimeMsFieldSpecified;
        }
        set {
            this.debouncingTimeMsFieldSpecified = value;
        }
    }
}
