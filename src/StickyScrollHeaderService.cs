/*
 * Keeps a header element stuck to the top of a scroll viewer while the content it belongs to
 * scrolls past. The AttachToControl attached property is set on the header and points at the
 * content element. Its change callback finds the enclosing ScrollViewer and its
 * ScrollContentPresenter, hooks their ScrollChanged and RequestBringIntoView events, and records
 * the handler pair in a private attached property so a later change can unhook them. Both handlers
 * share the captured parent and presenter. They move the header with a TranslateTransform, and
 * widen bring-into-view requests for list items so the items are not hidden under it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using FTM.UI.Common.Tools;
using System.Linq;

namespace FTM.UI.Common
{
    public static class StickyScrollHeaderService
    {
        public static FrameworkElement GetAttachToControl(FrameworkElement obj)
        {
            return (FrameworkElement)obj.GetValue(AttachToControlProperty);
        }

        public static void SetAttachToControl(FrameworkElement obj, FrameworkElement value)
        {
            obj.SetValue(AttachToControlProperty, value);
        }

        /// <summary>
        /// Stores the two handlers created for a header, so the next change of AttachToControl
        /// removes exactly the delegates that were added.
        /// </summary>
        private static readonly DependencyProperty StickyHandlersProperty =
            DependencyProperty.RegisterAttached("StickyHandlers", typeof(Tuple<ScrollChangedEventHandler, RequestBringIntoViewEventHandler>), typeof(StickyScrollHeaderService), new PropertyMetadata(null));

        public static readonly DependencyProperty AttachToControlProperty =
            DependencyProperty.RegisterAttached("AttachToControl", typeof(FrameworkElement), typeof(StickyScrollHeaderService), new PropertyMetadata(null, (s, e) =>
            {
                var targetControl = s as FrameworkElement;
                if (targetControl == null)
                    return;

                // The highest z-index keeps the translated header drawn above its siblings.
                Panel.SetZIndex(targetControl, int.MaxValue);

                try
                {
                    ScrollContentPresenter scp = null;
                    FrameworkElement parent = null;

                    // Handlers from the previous content element are looked up on the header and
                    // removed first, so changing the property does not leave a second set
                    // subscribed.
                    var oldValue = e.OldValue as FrameworkElement;
                    if (oldValue != null)
                    {
                        var oldScrollViewer = oldValue.FindVisualParent<ScrollViewer>();
                        if (oldScrollViewer != null)
                        {
                            // First() throws when no presenter is found; the outer catch swallows
                            // that, and the rest of the setup is skipped.
                            var oldScp = oldScrollViewer.FindVisualChildren<ScrollContentPresenter>().First();

                            var oldHandlers = targetControl.GetValue(StickyHandlersProperty) as Tuple<ScrollChangedEventHandler, RequestBringIntoViewEventHandler>;
                            if (oldHandlers != null)
                            {
                                oldScrollViewer.ScrollChanged -= oldHandlers.Item1;
                                oldScp.RequestBringIntoView -= oldHandlers.Item2;
                                targetControl.ClearValue(StickyHandlersProperty);
                            }
                        }
                    }

                    var newValue = e.NewValue as FrameworkElement;
                    if (newValue != null)
                    {
                        parent = newValue;
                        var scrollViewer = parent.FindVisualParent<ScrollViewer>();
                        if (scrollViewer != null)
                        {
                            scp = scrollViewer.FindVisualChildren<ScrollContentPresenter>().First();
                            ScrollChangedEventHandler scrollHandler = ScrollViewerScrollChanged;
                            RequestBringIntoViewEventHandler bringHandler = ScpRequestBringIntoView;
                            scrollViewer.ScrollChanged += scrollHandler;
                            scp.RequestBringIntoView += bringHandler;
                            // The delegates are held in locals so the stored tuple contains the
                            // same instances that were subscribed.
                            targetControl.SetValue(StickyHandlersProperty, Tuple.Create(scrollHandler, bringHandler));
                        }
                    }

                    // Runs on every scroll, and leaves the header where it is while the content
                    // element is hidden.
                    void ScrollViewerScrollChanged(object sender, ScrollChangedEventArgs sce)
                    {
                        if (!parent.IsVisible)
                            return;

                        try
                        {
                            var sv = sender as ScrollViewer;
                            if (scp == null)
                                scp = sv.FindVisualChildren<ScrollContentPresenter>().First();

                            // t is the content element's box in presenter coordinates, so a
                            // negative Top means its upper part has scrolled above the viewport.
                            var t = parent.TransformToAncestor(scp).TransformBounds(new Rect(new Point(0, 0), parent.RenderSize));
                            var viewPortBounds = new Rect(new Point(0, 0), scp.RenderSize);
                            var intersection = Rect.Intersect(viewPortBounds, t);

                            // When the content is entirely out of view, the transform is left
                            // untouched.
                            if (intersection != Rect.Empty)
                            {
                                var move = targetControl?.RenderTransform as TranslateTransform;
                                if (move == null)
                                    move = (TranslateTransform)(targetControl.RenderTransform = new TranslateTransform());

                                if (t.Top < 0)
                                {
                                    var shift = -t.Top;
                                    // While the whole header still fits inside the content below
                                    // the viewport top, it is pinned there; otherwise it is pushed
                                    // up so its bottom sits on the content's bottom. For example,
                                    // with content 200 high, a header 30 high and t.Top = -180,
                                    // shift is 180 and the visible strip is 20, so move.Y = 180 -
                                    // (30 - 20) = 170 and the header spans 170 to 200.
                                    if (shift + targetControl.RenderSize.Height < parent.RenderSize.Height)
                                    {
                                        move.Y = shift;
                                    }
                                    else if (shift < parent.RenderSize.Height)
                                    {
                                        move.Y = shift - (targetControl.RenderSize.Height - intersection.Height);
                                    }
                                }
                                else
                                    move.Y = 0;
                                // Shifting by -t.Left keeps the header's left edge at the
                                // viewport's left edge under horizontal scrolling.
                                move.X = t.Left != 0 ? -t.Left : 0;
                            }
                        }
                        catch
                        {
                            // ignored
                        }
                    }

                    // Takes over only requests with an empty target rectangle, meaning the whole
                    // element; requests for a specific area keep the default handling.
                    void ScpRequestBringIntoView(object sender, RequestBringIntoViewEventArgs ee)
                    {
                        if (!ee.TargetRect.IsEmpty)
                            return;

                        ee.Handled = true;

                        var sitem = ee.TargetObject as ListBoxItem;
                        if (sitem != null)
                        {
                            // s is the header, so the rectangle is extended upward by the header's
                            // height. A 30-high header and a 20-high item give Rect(0, -30, 0,
                            // 50), which scrolls the item clear of the header.
                            var height = (s as FrameworkElement)?.ActualHeight ?? 0;
                            scp.MakeVisible(sitem, new Rect(0, -height, 0, sitem.ActualHeight + height));
                        }
                    }
                }
                catch
                {
                    // ignored
                }
            }));
    }
}
