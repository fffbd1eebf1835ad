/*
 * Draws a 40 by 40 ellipse whose dashed stroke spins around its centre through one
 * RotateTransform. The constructor creates that transform, and the visibility handler starts or
 * stops its animation, so nothing animates while the ring is hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace FTM.UI.Common.AccountOptions.View
{
    /// <summary>
    /// A turning dashed ring shown while a page loads. It turns while visible, the way Direction says.
    /// </summary>
    public class CircularProgressBar : UserControl
    {
        /// <summary>
        /// The default is clockwise. It is read only when the ring becomes visible, so a change
        /// made while the ring is showing takes effect the next time it is shown.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register(nameof(Direction), typeof(RotateDirection), typeof(CircularProgressBar), new PropertyMetadata(RotateDirection.CW));

        private readonly RotateTransform _rotation = new RotateTransform();

        public CircularProgressBar()
        {
            Width = 40;
            Height = 40;
            Content = new Ellipse
            {
                Stroke = Brushes.SteelBlue,
                StrokeThickness = 4,
                StrokeDashArray = new DoubleCollection { 4, 2 },
                RenderTransformOrigin = new Point(0.5, 0.5),
                RenderTransform = _rotation
            };
            IsVisibleChanged += (s, e) => Turn((bool)e.NewValue);
        }

        public RotateDirection Direction
        {
            get { return (RotateDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        private void Turn(bool visible)
        {
            // One full turn lasts a second: 0 to 360 degrees, or 0 to -360 for the other
            // direction, repeated forever. Passing null to BeginAnimation when hidden removes the
            // running animation, and the angle falls back to its base of 0.
            DoubleAnimation turn = visible
                ? new DoubleAnimation(0, Direction == RotateDirection.CW ? 360 : -360, new Duration(TimeSpan.FromSeconds(1))) { RepeatBehavior = RepeatBehavior.Forever }
                : null;
            _rotation.BeginAnimation(RotateTransform.AngleProperty, turn);
        }
    }
}
