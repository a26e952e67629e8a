using System.ComponentModel.DataAnnotations;
using PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.Properties;

namespace PRIRONOR.Lars3.AnaNewDevices.CommonBaseClasses.PdkDb.Data {

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum EServiceTemperatureType {

    /// <remarks/>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Pt1000")]
    eServiceTemperatureType_PT1000,

    /// <remarks/>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Ntc30Kom")]
    eServiceTemperatureType_NTC30KOM,

    /// <remarks/>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Auto")]
    eServiceTemperatureType_Auto,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum EModelCompatibility {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "All")]
    All,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Euv")]
    EUV,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Evis")]
    EVIS,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum pdk_datatypes {

    /// <remarks/>
    boolean,

    /// <remarks/>
    @short,

    /// <remarks/>
    wstring,

    /// <remarks/>
    decfloat,

    /// <remarks/>
    @long,

    /// <remarks/>
    datetime,

    /// <remarks/>
    sequence,

    /// <remarks/>
    @record,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum methodtypes {

    /// <remarks/>
    operation,

    /// <remarks/>
    template,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum EServiceSensorTestType {

    /// <remarks/>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "PH")]
    eServiceTestType_PH,

    /// <remarks/>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Conductivity")]
    eServiceTestType_Conductivity,

    /// <remarks/>
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "HighImpedance")]
    eServiceTestType_HighImpedance,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum EServiceTool {
    eServiceTool_Voltmeter,
    eServiceTool_Temperature,
    eServiceTool_Resistance,
    eServiceTool_Max,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum EServiceResistorUnit {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitOhm")]
    eServiceResistorUnit_Ohm,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitKOhm")]
    eServiceResistorUnit_kOhm,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "UnitMOhm")]
    eServiceResistorUnit_MOhm,
    eServiceResistorUnit_Max,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "sevendirect")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum ETestResult {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Pass")]
    eTestResult_Pass,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Failed")]
    eTestResult_Failed,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "NotTested")]
    eTestResult_NotTested,
}

/// <remarks/>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace = "CommonBaseClasses")]
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
public enum EStatus {
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "None")]
    eStatus_None,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Passed")]
    eStatus_Passed,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Failed")]
    eStatus_Failed,
    [Display(ResourceType = typeof(CommonBaseClassesText), Name = "Max")]
    eStatus_Max,
}

}
