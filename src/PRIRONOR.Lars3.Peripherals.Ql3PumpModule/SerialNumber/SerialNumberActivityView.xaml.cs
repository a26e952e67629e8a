using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Markup;
using PRIRONOR.Lars3.Style.Controls;

namespace PRIRONOR.Lars3.Peripherals.Ql3PumpModule.SerialNumber {
    public class SerialNumberActivityView : ActivityView, IComponentConnector {
        private bool _contentLoaded;

        public SerialNumberActivityView() {
            InitializeComponent();
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent() {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            Application.LoadComponent(this, new System.Uri("/PRIRONOR.Lars3;component/src/prironor.lars3.peripherals.ql3pumpmodule/serialnumber/serialnumberactivityview.xaml", System.UriKind.Relative));
        }

        [DebuggerNonUserCode]
        [GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        void IComponentConnector.Connect(int connectionId, object target) {
            _contentLoaded = true;
        }
    }
}
