/*
 * Provides attached properties that put a watermark on a control. Setting Watermark hooks handlers
 * that decide, each time the control loads, gains or loses keyboard focus, or changes its text,
 * whether a WatermarkAdorner should be present. The watermark shows only on a TextBox with empty
 * text and is removed otherwise. Other controls get only the Loaded hook and never show one.
 * ClipWatermarkToBounds is read when an adorner is created.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
 
namespace FTM.UI.Common.WpfUtils
{
    public static class WatermarkService
    {
 
        /// <summary>
        /// Every change, including the first assignment, goes to OnWatermarkChanged.
        /// </summary>
        public static readonly DependencyProperty WatermarkProperty =
        DependencyProperty.RegisterAttached("Watermark", typeof(object),
        typeof(WatermarkService),
        new FrameworkPropertyMetadata((object)null, OnWatermarkChanged));
 
        public static object GetWatermark(DependencyObject d)
        {
            return d.GetValue(WatermarkProperty);
        }
 
        public static void SetWatermark(DependencyObject d, object value)
        {
            d.SetValue(WatermarkProperty, value);
        }
 
        private static void OnWatermarkChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The target must be a Control, or this cast throws.
            var c = (Control)d;
            // Removing before adding keeps exactly one subscription when the property is set more
            // than once.
            c.Loaded -= Control_Loaded;
            c.Loaded += Control_Loaded;
 
            var tb = d as TextBox;
            if (tb == null) return;
 
            c.GotKeyboardFocus -= Control_GotKeyboardFocus;
            c.GotKeyboardFocus += Control_GotKeyboardFocus;
            // Losing focus reuses the Loaded handler; both handlers re-evaluate in the same way.
            c.LostKeyboardFocus -= Control_Loaded;
            c.LostKeyboardFocus += Control_Loaded;
            // TextChangedEventArgs derives from RoutedEventArgs, so the same routed handler fits a
            // TextChangedEventHandler.
            tb.TextChanged -= new TextChangedEventHandler(Control_GotKeyboardFocus);
            tb.TextChanged += new TextChangedEventHandler(Control_GotKeyboardFocus);
        }
 
 
       public static readonly DependencyProperty ClipWatermarkToBoundsProperty =
       DependencyProperty.RegisterAttached("ClipWatermarkToBounds", typeof(bool),
       typeof(WatermarkService),
       new PropertyMetadata(true));
 
        public static bool GetClipWatermarkToBounds(DependencyObject obj)
        {
            return (bool)obj.GetValue(ClipWatermarkToBoundsProperty);
        }
 
        public static void SetClipWatermarkToBounds(DependencyObject obj, bool value)
        {
            obj.SetValue(ClipWatermarkToBoundsProperty, value);
        }
 
        private static void Control_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            UpdateWatermark((Control)sender);
        }
 
        private static void Control_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateWatermark((Control)sender);
        }
 
        private static void UpdateWatermark(Control control)
        {
            if (ShouldShowWatermark(control))
            {
                ShowWatermark(control);
            }
            else
            {
                RemoveWatermark(control);
            }

            // The layer is null when no adorner decorator sits above the control, so a call made
            // before that does nothing and the Loaded hook repeats it later.
            var layer = AdornerLayer.GetAdornerLayer(control);
            if (layer != null) layer.UpdateLayout();
            if (layer != null)
                layer.Update();

        }
 
        private static void RemoveWatermark(UIElement control)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(control);
            if (layer == null) return;
 
            var adorner = GetWatermarkAdorner(layer, control);
            if (adorner == null) return;

            // Hidden before removal.
            adorner.Visibility = Visibility.Hidden;
            layer.Remove(adorner);
        }
 
        private static void ShowWatermark(UIElement control)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(control);
 
            // An existing adorner is kept as it is, so repeated events do not stack watermarks.
            if (GetWatermarkAdorner(layer, control) != null) return;
 
            if (layer != null) layer.Add(new WatermarkAdorner(control, GetWatermark(control)) { ClipToBounds = GetClipWatermarkToBounds(control) });
        }
 
        private static WatermarkAdorner GetWatermarkAdorner(AdornerLayer layer, UIElement control)
        {
            if (layer == null) return null;
 
            var adorners = layer.GetAdorners(control);
            // GetAdorners returns null when the element has no adorners.
            if (adorners == null) return null;


            return adorners.OfType<WatermarkAdorner>().FirstOrDefault();
        }
 
        private static bool ShouldShowWatermark(Control c)
        {
            var txb = c as TextBox;
            // Null or empty Text shows the watermark; text of only spaces does not count as empty.
            return (txb != null && string.IsNullOrEmpty(txb.Text));
        }
    }
}
