/*
 * Draws a watermark as a half-transparent ContentPresenter over a control in its adorner layer,
 * offset to line up with the control's content area. It takes no mouse input, and a binding makes
 * its visibility follow the adorned element's IsVisible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
 
namespace FTM.UI.Common.WpfUtils
{
    internal class WatermarkAdorner : Adorner
    {
        private readonly ContentPresenter _contentPresenter;
 
        public WatermarkAdorner(UIElement adornedElement, Object watermark)
        : base(adornedElement)
        {
            IsHitTestVisible = false;
            // Only a default: an object initializer on the new adorner runs after this constructor
            // and can override it.
            ClipToBounds = true;
 
            // Offset by left and top margin plus padding; for example, a left margin of 2 and left
            // padding of 3 put the watermark 5 units in.
            _contentPresenter = new ContentPresenter()
            {
                Content = watermark,
                Opacity = .5,
                Margin = new Thickness(
                Control.Margin.Left + Control.Padding.Left,
                Control.Margin.Top + Control.Padding.Top,
                0, 0)
            };
 
            var binding = new Binding("IsVisible")
            {
                Source = adornedElement,
                Converter = new BooleanToVisibilityConverter()
            };
            this.SetBinding(VisibilityProperty, binding);
        }
 
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
 
        private Control Control
        {
            // The adorned element must be a Control. The constructor reads its margin and padding,
            // so any other element type makes this cast throw.
            get { return (Control)AdornedElement; }
        }
 
        protected override Visual GetVisualChild(int index)
        {
            // Returns the single child whatever the index, matching a VisualChildrenCount of 1.
            return _contentPresenter;
        }
 
        protected override Size MeasureOverride(Size constraint)
        {
            // When clipping, the adorner takes exactly the control's rendered size; otherwise it
            // takes the size the watermark content asks for.
            if (ClipToBounds)
            {
                _contentPresenter.Measure(Control.RenderSize);
                return Control.RenderSize;
            }
            else
            {
                _contentPresenter.Measure(constraint);
                return _contentPresenter.DesiredSize;
            }
        }
 
        protected override Size ArrangeOverride(Size finalSize)
        {
            _contentPresenter.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
