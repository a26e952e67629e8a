/*
 * Swaps an image between two sources every 300 ms while the bound moving state equals a chosen
 * state, and shows the steady image otherwise. Each change of ActMovingState runs the property
 * callback, which starts or stops the timer, and each timer tick flips StatusImage between the two
 * sources. StateToBlink and both images are plain properties read only inside the callback and the
 * tick, so a new StateToBlink takes effect at the next change of ActMovingState.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace PRIRONOR.Lars3.Balance.DaVinci.Quantos.QuantosControls
{
    /// <include file='Doc\QuantosControls\BlinkingImageCtrl.xml' path='doc/members/member[@name="T:BlinkingImageCtrl"]/*' />
    public partial class BlinkingImageCtrl
    {
        private readonly DispatcherTimer _blinkTimer = new DispatcherTimer();
        private ImageSource _blinkStatusImage;
        private ImageSource _notBlinkStatusImage;
        private DosingLiftMovingState _stateToBlink;
        /// <summary>
        /// Chooses which image the next tick shows; it is not reset when the timer stops, so after
        /// a restart the first tick may show either image.
        /// </summary>
        private bool _imageToggle;

        public ImageSource BlinkStatusImage
        {
            get => _blinkStatusImage;
            set => _blinkStatusImage = value;
        }

        public ImageSource NotBlinkStatusImage
        {
            get => _notBlinkStatusImage;
            set
            {
                _notBlinkStatusImage = value;
                // Shows the steady image at once; if the timer is running, the next tick
                // overwrites it.
                StatusImage.Source = NotBlinkStatusImage;
            }
        }

        public DosingLiftMovingState StateToBlink
        {
            get => _stateToBlink;
            set => _stateToBlink = value;
        }
        
        public DosingLiftMovingState ActMovingState
        {
            get => (DosingLiftMovingState)GetValue(ActMovingStateProperty);
            set => SetValue(ActMovingStateProperty, value);
        }
        
        public static readonly DependencyProperty ActMovingStateProperty =
            DependencyProperty.Register("ActMovingState", typeof(DosingLiftMovingState), typeof(BlinkingImageCtrl),
                new PropertyMetadata(DosingLiftMovingState.Ready, OnMovingStateChange));
        
        /// <summary>
        /// Runs only when ActMovingState changes value; the stop path also puts the steady image
        /// back so the control does not stay on the blink image.
        /// </summary>
        public static void OnMovingStateChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BlinkingImageCtrl ctrl = (BlinkingImageCtrl)d;
            if (ctrl.StateToBlink == ctrl.ActMovingState)
            {
                ctrl._blinkTimer.Start();
            }
            else
            {
                ctrl._blinkTimer.Stop();
                ctrl.StatusImage.Source = ctrl.NotBlinkStatusImage;
            }
        }
        
        public BlinkingImageCtrl()
        {
            InitializeComponent();
            _blinkTimer.Interval = new System.TimeSpan(0,0,0, 0, 300);
            _blinkTimer.Tick += BlinkTimerTimer_Tick;
        }

        private void BlinkTimerTimer_Tick(object sender, System.EventArgs e)
        {
            StatusImage.Source = _imageToggle ? NotBlinkStatusImage : BlinkStatusImage;
            _imageToggle = !_imageToggle;
        }
    }
}
