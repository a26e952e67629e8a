/*
 * Maps a NineFocusTest value to the XML document for that function test by calling the matching
 * method on the XmlTemplates instance given at construction. The helper holds no other state, and
 * each call returns whatever that template method produces.
 */
using System.Xml.Linq;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses.Executor;
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.FunctionalTests
{
    public class FunctionTestsXmlHelper
    {
        /// <summary>
        /// Assigned only in the constructor. A null argument is not checked and would fail at the
        /// first CreateFunctionTestXml call that reaches a template case.
        /// </summary>
        private XmlTemplates _testXmlTemplates;

        public FunctionTestsXmlHelper(XmlTemplates testXmlTemplates)
        {
            _testXmlTemplates = testXmlTemplates;
        }

        public XDocument CreateFunctionTestXml(NineFocusTest nineFocusFunctionTest)
        {
            // Cases are grouped by the template family their method names share, and each case
            // returns that template's document directly.
            switch (nineFocusFunctionTest)
            {
                case NineFocusTest.AmmPhRedoxIonMvFunctionTest:
                    return _testXmlTemplates.GetAmmPhRedoxIonMvXml();
                case NineFocusTest.AmmPhRedoxIonPhNtc30kFunctionTest:
                    return _testXmlTemplates.GetAmmPhRedoxIonNtc30kXml();
                case NineFocusTest.AmmPhRedoxIonPhPt1000FunctionTest:
                    return _testXmlTemplates.GetAmmCondPhRedoxIonPt1000Xml();


                case NineFocusTest.ConductivityFunctionTest:
                    return _testXmlTemplates.GetAmmCondConductivityXml();
                case NineFocusTest.InternalNtc30kFunctionTest:
                    return _testXmlTemplates.GetAmmCondInternalNtc30KΩXml();
                case NineFocusTest.ExternalNtc30kFunctionTest:
                    return _testXmlTemplates.GetAmmCondExternalNtc30KΩXml();

                case NineFocusTest.SbDesPhRedoxMvFunctionTest:
                    return _testXmlTemplates.GetSbDesPhRedoxMvXml();
                case NineFocusTest.SbDesPhRedoxNtc30kFunctionTest:
                    return _testXmlTemplates.GetSbDesPhRedoxNtc30kXml();

                case NineFocusTest.SbDesConductivityFunctionTest:
                    return _testXmlTemplates.GetSbDesCondConductivityXml();
                case NineFocusTest.SbDesCondNtc30kFunctionTest:
                    return _testXmlTemplates.GetSbDesNtc30kConductivityXml();

                case NineFocusTest.StirrerTest:
                    // The stirrer test reuses the EasyMix channel-id template.
                    return _testXmlTemplates.GetEasyMixChannelIdXml();

                default:
                    // Any test without a case, for example DisplayColorTest or BeepTest, yields
                    // null, so callers must check the result before using it.
                    return null;
            }
        }

    }
}
