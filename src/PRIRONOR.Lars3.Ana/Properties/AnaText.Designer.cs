namespace PRIRONOR.Lars3.Ana.Properties {
    using System;
    
    
    /// <summary>
    ///   Eine stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um Änderungen hinzuzufügen oder zu entfernen, bearbeiten Sie die ".ResX"-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class AnaText {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AnaText() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("PRIRONOR.Lars3.Ana.Properties.AnaText", typeof(AnaText).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string CalibrationCertificateLink {
            get {
                return ResourceManager.GetString("CalibrationCertificateLink", resourceCulture);
            }
        }
        
        public static string CalibrationCertificateSOPLink {
            get {
                return ResourceManager.GetString("CalibrationCertificateSOPLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click &quot;Exit&quot; to leave Lars ähnelt.
        /// </summary>
        public static string ClickExit {
            get {
                return ResourceManager.GetString("ClickExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click &quot;finish&quot; to end the testing sequence ähnelt.
        /// </summary>
        public static string ClickFinish {
            get {
                return ResourceManager.GetString("ClickFinish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click &quot;OK&quot; to confirm your inspector name ähnelt.
        /// </summary>
        public static string ClickOkToConfirmTechnicianName {
            get {
                return ResourceManager.GetString("ClickOkToConfirmTechnicianName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Click &quot;service performed&quot; to confirm that the service tasks have been performed ähnelt.
        /// </summary>
        public static string ClickServicePerformed {
            get {
                return ResourceManager.GetString("ClickServicePerformed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please &quot;close LARS&quot; on your mobile device to proceed with the service on the balance ähnelt.
        /// </summary>
        public static string CloseLarsProceedServiceOnInstrument {
            get {
                return ResourceManager.GetString("CloseLarsProceedServiceOnInstrument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cluster ID ähnelt.
        /// </summary>
        public static string ClusterID {
            get {
                return ResourceManager.GetString("ClusterID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please confirm your inspector name: ähnelt.
        /// </summary>
        public static string ConfirmTechnicianName {
            get {
                return ResourceManager.GetString("ConfirmTechnicianName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Each test creates a PDF file that will be saved in

        ///&quot;Z:\LARS\PC_SOFTWARE\DEVICE\ANA\Temp&quot; on your Lars PC ähnelt.
        /// </summary>
        public static string EachTestCreatesPdfFile {
            get {
                return ResourceManager.GetString("EachTestCreatesPdfFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Go to &quot;instrument terminal&quot; to Access the Service Menu and perform the service tasks ähnelt.
        /// </summary>
        public static string GoToInstrumentTerminal {
            get {
                return ResourceManager.GetString("GoToInstrumentTerminal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Go to LARS screen to close the instrument service modus ähnelt.
        /// </summary>
        public static string GoToLarsScreen {
            get {
                return ResourceManager.GetString("GoToLarsScreen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Follow these instructions to proceed with the inspection: ähnelt.
        /// </summary>
        public static string InstructionA {
            get {
                return ResourceManager.GetString("InstructionA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please confirm your inspector name by clicking &quot;OK&quot; ähnelt.
        /// </summary>
        public static string InstructionB {
            get {
                return ResourceManager.GetString("InstructionB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please close the LARS app to proceed with the service menu on the instrument ähnelt.
        /// </summary>
        public static string InstructionC {
            get {
                return ResourceManager.GetString("InstructionC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Service Menu on the instrument terminal ähnelt.
        /// </summary>
        public static string InstructionD {
            get {
                return ResourceManager.GetString("InstructionD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Go to the LARS screen and follow the instruction to close the service modus on the instrument ähnelt.
        /// </summary>
        public static string InstructionE {
            get {
                return ResourceManager.GetString("InstructionE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Service order analysis ähnelt.
        /// </summary>
        public static string InstrumentInfo {
            get {
                return ResourceManager.GetString("InstrumentInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Invalid Next Service ähnelt.
        /// </summary>
        public static string InvalidNextServiceDate {
            get {
                return ResourceManager.GetString("InvalidNextServiceDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last Service date must be greater than Next Service date ähnelt.
        /// </summary>
        public static string InvalidTodayServiceDate {
            get {
                return ResourceManager.GetString("InvalidTodayServiceDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Last service ähnelt.
        /// </summary>
        public static string LastService {
            get {
                return ResourceManager.GetString("LastService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Preventive Maintenance by PRIRONOR ähnelt.
        /// </summary>
        public static string MTService {
            get {
                return ResourceManager.GetString("MTService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Next service ähnelt.
        /// </summary>
        public static string NextService {
            get {
                return ResourceManager.GetString("NextService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No reports received ähnelt.
        /// </summary>
        public static string NoReportsReceived {
            get {
                return ResourceManager.GetString("NoReportsReceived", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die OK ähnelt.
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Perform all the tests. When all tests are completed it will be
        ///possible to finish the testing sequenc ähnelt.
        /// </summary>
        public static string PerformAllTests {
            get {
                return ResourceManager.GetString("PerformAllTests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Perform Service tasks ähnelt.
        /// </summary>
        public static string PerformServiceTasks {
            get {
                return ResourceManager.GetString("PerformServiceTasks", resourceCulture);
            }
        }
        
        public static string PreventiveMaintenanceChecklistLink {
            get {
                return ResourceManager.GetString("PreventiveMaintenanceChecklistLink", resourceCulture);
            }
        }
        
        public static string PreventiveMaintenanceSOPDensityExcellence {
            get {
                return ResourceManager.GetString("PreventiveMaintenanceSOPDensityExcellence", resourceCulture);
            }
        }
        
        public static string PreventiveMaintenanceSOPLink {
            get {
                return ResourceManager.GetString("PreventiveMaintenanceSOPLink", resourceCulture);
            }
        }
        
        public static string PreventiveMaintenanceSOPRefractometryExcellence {
            get {
                return ResourceManager.GetString("PreventiveMaintenanceSOPRefractometryExcellence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Preventive maintenance tests performs parameters endurance
        /// and accuracy tests ähnelt.
        /// </summary>
        public static string ProcessDescription {
            get {
                return ResourceManager.GetString("ProcessDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die To retrieve instrument data we need the LARS read data info field ähnelt.
        /// </summary>
        public static string ReadInfoField {
            get {
                return ResourceManager.GetString("ReadInfoField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Reports delivered ähnelt.
        /// </summary>
        public static string ReportsDelivered {
            get {
                return ResourceManager.GetString("ReportsDelivered", resourceCulture);
            }
        }
        
        public static string ServiceManualDensityExcellence {
            get {
                return ResourceManager.GetString("ServiceManualDensityExcellence", resourceCulture);
            }
        }
        
        public static string ServiceManualRefractometryExcellence {
            get {
                return ResourceManager.GetString("ServiceManualRefractometryExcellence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Service Menu . ähnelt.
        /// </summary>
        public static string ServiceMenuTitle {
            get {
                return ResourceManager.GetString("ServiceMenuTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Several tests can be performed ähnelt.
        /// </summary>
        public static string SeveralTestsCanBePerformed {
            get {
                return ResourceManager.GetString("SeveralTestsCanBePerformed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Instrument ähnelt.
        /// </summary>
        public static string SNRInstrument {
            get {
                return ResourceManager.GetString("SNRInstrument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Modules ähnelt.
        /// </summary>
        public static string SNRModules {
            get {
                return ResourceManager.GetString("SNRModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Start service on the instrument terminal and follow the next steps ähnelt.
        /// </summary>
        public static string StartServiceInstruction {
            get {
                return ResourceManager.GetString("StartServiceInstruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Confirm the performed service on the instrument ähnelt.
        /// </summary>
        public static string SubInstructionI {
            get {
                return ResourceManager.GetString("SubInstructionI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please click &quot;Exit&quot; when it is asked to leave the instrument service ähnelt.
        /// </summary>
        public static string SubInstructionII {
            get {
                return ResourceManager.GetString("SubInstructionII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Read &quot;Info field&quot; to obtain instrument information ähnelt.
        /// </summary>
        public static string SubInstructionIII {
            get {
                return ResourceManager.GetString("SubInstructionIII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Proceed with tests on the LARS screen ähnelt.
        /// </summary>
        public static string SubInstructionIV {
            get {
                return ResourceManager.GetString("SubInstructionIV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SW version ähnelt.
        /// </summary>
        public static string SWVersionInstrument {
            get {
                return ResourceManager.GetString("SWVersionInstrument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die SW version ähnelt.
        /// </summary>
        public static string SWVersionModules {
            get {
                return ResourceManager.GetString("SWVersionModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The test sequence is free selectable. The example shows 1 of 10 possible sequences: 
        /// ähnelt.
        /// </summary>
        public static string TheTestSequenceIsFreeSelectable {
            get {
                return ResourceManager.GetString("TheTestSequenceIsFreeSelectable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Type ähnelt.
        /// </summary>
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Type ähnelt.
        /// </summary>
        public static string TypeModules {
            get {
                return ResourceManager.GetString("TypeModules", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die When all tests are completed it will appear &quot;service performed&quot; on the instrument terminal ähnelt.
        /// </summary>
        public static string WhenAllTestsAreCompleted {
            get {
                return ResourceManager.GetString("WhenAllTestsAreCompleted", resourceCulture);
            }
        }
    }
}
