/*
 * Draws a pie wedge whose filled fraction is Amount, exposing computed geometry for the XAML to
 * bind to. Amount changes are copied into a private field that the geometry getters read. Change
 * notifications are raised only for the properties whose values actually changed. A resize
 * re-announces the size-dependent points.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using System.Windows.Media.Effects;

namespace plcsim {
    /// <summary>
    /// Interaction logic for pie.xaml
    /// </summary>
    public partial class pie : UserControl, INotifyPropertyChanged {

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public static readonly DependencyProperty AmountProperty = DependencyProperty.Register("Amount", typeof(double), typeof(pie),
            new FrameworkPropertyMetadata(
                    AmountChanged
                    ));
        public double Amount { get { return (double)GetValue(AmountProperty); } set { SetValue(AmountProperty, value); } }
        /// <summary>
        /// Private copy of Amount, read by the geometry getters and compared against the new value
        /// so that unchanged values raise nothing.
        /// </summary>
        double amount;
        private static void AmountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            double NewValue = (double)e.NewValue;
            if (((pie)d).amount != NewValue) {
                bool largeArcChanged = ((pie)d).amount > 0.5 != NewValue > 0.5;
                // The wedge flags change only when Amount crosses 0 or 1; for example, going from
                // 0.9 to 1.0 crosses 1, so On1 and On2 are re-announced.
                bool onChanged = ((pie)d).amount > 0 != NewValue > 0 || ((pie)d).amount < 1 != NewValue < 1;
                ((pie)d).amount = NewValue;
                ((pie)d).OnPropertyChanged("P2");
                if (largeArcChanged)
                    ((pie)d).OnPropertyChanged("LargeArc");
                if (onChanged) {
                    ((pie)d).OnPropertyChanged("On1");
                    ((pie)d).OnPropertyChanged("On2");
                }
            }
        }

        public Point Center { get { return new Point(ActualWidth / 2, ActualHeight / 2); } }
        /// <summary>
        /// The radius is inset by 0.5, matching the 0.5 offset used in P1 and P2, so the arc ends
        /// land on those points.
        /// </summary>
        public Size ArcSize { get { return new Size(ActualWidth / 2 - 0.5, ActualHeight / 2 - 0.5); } }
        public Point P1 { get { return new Point(ActualWidth / 2, 0.5); } }
        /// <summary>
        /// The angle is measured clockwise from the top point P1; for example, Amount 0.25 on a
        /// 101×101 control gives (100.5, 50.5), the right edge midpoint.
        /// </summary>
        public Point P2 { get { return new Point(0.5 + (ActualWidth - 1) * (0.5 + 0.5 * Math.Sin(amount * Math.PI * 2)), 0.5 + (ActualHeight - 1) * (0.5 - 0.5 * Math.Cos(amount * Math.PI * 2))); } }
        public bool LargeArc { get { return amount > .5; } }
        public bool On1 { get { return amount > 0 && amount < 1; } }
        public bool On2 { get { return amount >= 1; } }

        /// <summary>
        /// LargeArc, On1 and On2 depend only on amount, so only the size-dependent geometry is
        /// re-announced here.
        /// </summary>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            OnPropertyChanged("Center");
            OnPropertyChanged("ArcSize");
            OnPropertyChanged("P1");
            OnPropertyChanged("P2");
        }
        public pie() {
            InitializeComponent();
        }

    }
}
