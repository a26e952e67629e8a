/*
 * Declares XmlTemplates' public parameterless constructor, which adds nothing beyond base
 * construction.
 */
using PRIRONOR.Lars3.AnaNewDevices.NineFocus.BaseClasses;

namespace PRIRONOR.Lars3.AnaNewDevices.NineFocus.Maintenance
{
    public partial class XmlTemplates : BaseXmlTemplates
    {
        public XmlTemplates()
        {
        }
    }
}
