/*
 * Makes a header element stick to the top of its content while that content scrolls inside a
 * ScrollViewer. Setting AttachToControl on the header, with the content element as its value,
 * finds the ScrollViewer above the content and its ScrollContentPresenter. It then hooks the
 * viewer's ScrollChanged and the presenter's RequestBringIntoView events. On each scroll a
 * TranslateTransform keeps the header at the viewport's top until the content's bottom pushes it
 * up, and bring-into-view requests for list items are widened by the header's height. The handlers
 * are closures over the header, content and presenter, kept in a weak table so that a later value
 * change can detach them.
 */
using FTM.UI.Common.PeopleFilterDialogWPF.Helpers;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FTM.UI.Common
{
    public static class StickyScrollHeaderService
    {
        #region Attached property

        public static FrameworkElement GetAttachToControl(FrameworkElement obj)
        {
            return (FrameworkElement)obj.GetValue(AttachToControlProperty);
        }

        public static void SetAttachToControl(FrameworkElement obj, FrameworkElement value)
        {
            obj.SetValue(AttachToControlProperty, value);
        }

        /// <summary>
        /// Keyed weakly by header element, so an entry does not keep a header alive. It holds the
        /// exact delegate instances that were subscribed, which is what removing them with -=
        /// requires.
        /// </summary>
        private static readonly ConditionalWeakTable<FrameworkElement, Tuple<ScrollChangedEventHandler, RequestBringIntoViewEventHandler>> Handlers =
            new ConditionalWeakTable<FrameworkElement, Tuple<ScrollChangedEventHandler, RequestBringIntoViewEventHandler>>();

        public static readonly DependencyProperty AttachToControlProperty =
            DependencyProperty.RegisterAttached("AttachToControl",
                                                typeof(FrameworkElement),
                                                typeof(StickyScrollHeaderService),
                                            new PropertyMetadata((FrameworkElement)null,
        new PropertyChangedCallback((s, e) =>
        {
            try
            {
                var targetControl = s as FrameworkElement;
                if (targetControl == null)
                {
                    return;
                }

                // The maximum Z-index draws the translated header above any sibling it slides
                // over.
                Panel.SetZIndex(targetControl, Int32.MaxValue);

                ScrollContentPresenter scp = null;
                FrameworkElement parent = null;

                var oldParent = e.OldValue as FrameworkElement;
                if (oldParent != null)
                {
                    // Handlers are local functions captured per call, so the delegates added by
                    // the earlier change are kept per target control and detached here.
                    var sv = oldParent.FindVisualParent<ScrollViewer>();
                    var oldScp = sv.FindVisualChildren<ScrollContentPresenter>().First();
                    if (Handlers.TryGetValue(targetControl, out var oldHandlers))
                    {
                        sv.ScrollChanged -= oldHandlers.Item1;
                        oldScp.RequestBringIntoView -= oldHandlers.Item2;
                        Handlers.Remove(targetControl);
                    }
                }

                var newParent = e.NewValue as FrameworkElement;
                if (newParent != null)
                {
                    parent = newParent;
                    var sv = newParent.FindVisualParent<ScrollViewer>();
                    scp = sv.FindVisualChildren<ScrollContentPresenter>().First();

                    var newHandlers = Tuple.Create<ScrollChangedEventHandler, RequestBringIntoViewEventHandler>(OnScrollChanged, OnRequestBringIntoView);
                    // ConditionalWeakTable.Add throws when the key already exists, so any stale
                    // entry is removed first.
                    Handlers.Remove(targetControl);
                    Handlers.Add(targetControl, newHandlers);

                    sv.ScrollChanged += newHandlers.Item1;
                    scp.RequestBringIntoView += newHandlers.Item2;
                }

                void OnScrollChanged(object sender, ScrollChangedEventArgs sce)
                {
                    // A hidden content element leaves the header where it is.
                    if (!parent.IsVisible)
                    {
                        return;
                    }

                    try
                    {
                        var sv = sender as ScrollViewer;
                        if (scp == null)
                        {
                            scp = sv.FindVisualChildren<ScrollContentPresenter>().First();
                        }

                        // These are the content's bounds in presenter coordinates; a negative Top
                        // means the content has scrolled above the viewport's top edge.
                        var childBounds = parent.TransformToAncestor(scp).TransformBounds(new Rect(new Point(0, 0), parent.RenderSize));
                        var intersect = Rect.Intersect(new Rect(new Point(0, 0), scp.RenderSize), childBounds);
                        // Content fully outside the viewport leaves the header transform
                        // unchanged.
                        if (intersect != Rect.Empty)
                        {
                            var targetTranslate = targetControl?.RenderTransform as TranslateTransform;
                            if (targetTranslate == null)
                            {
                                targetControl.RenderTransform = targetTranslate = new TranslateTransform();
                            }

                            if (childBounds.Top < 0)
                            {
                                double offset = -childBounds.Top;
                                // Take content 200 high and a header 30 high. At Top -50 the
                                // offset is 50 and 80 < 200, so the header is pinned at Y 50. At
                                // Top -190, 220 is not below 200, so with 10 pixels of content
                                // still in view Y becomes 190 - (30 - 10) = 170, and the header's
                                // bottom meets the content's bottom.
                                if (offset + targetControl.RenderSize.Height < parent.RenderSize.Height)
                                {
                                    // The header needs to remain visible when the scroll viewer does not 
                                    // display the entire child area within the viewport.
                                    targetTranslate.Y = offset;
                                }
                                else if (offset < parent.RenderSize.Height)
                                {
                                    // If we are in this zone, we are beyond the ScrollViewer's viewport 
                                    // but the header has not reached the end of the parent.
                                    // As such the parent should be positioning it's header at the same pace
                                    // as the scrollviewer. 
                                    targetTranslate.Y = offset - (targetControl.RenderSize.Height - intersect.Height);
                                } // else { Offset does not change }
                            }
                            else
                            {
                                // While the content's top is in view, the header returns to its
                                // natural place.
                                targetTranslate.Y = 0;
                            }

                            // Shifts the header by the content's horizontal scroll so it stays
                            // aligned with the viewport's left edge.
                            targetTranslate.X = childBounds.Left != 0
                                                    ? -childBounds.Left
                                                    : 0;
                        }
                    }
                    catch
                    {
                        // Ignore exceptions.
                        // Exceptions may occur if the page gets resized while a scroll updated has been triggered.
                    }
                }

                void OnRequestBringIntoView(object sender, RequestBringIntoViewEventArgs ee)
                {
                    // Only requests with an empty target rectangle are taken over, and others
                    // proceed normally. Every such request is marked handled, including ones whose
                    // target is not a ListBoxItem.
                    if (!ee.TargetRect.IsEmpty)
                    {
                        return;
                    }

                    ee.Handled = true;
                    ListBoxItem item = ee.TargetObject as ListBoxItem;
                    if (item is object)
                    {
                        var hh = (s as FrameworkElement)?.ActualHeight ?? 0;
                        // The rectangle starts one header height above the item and is that much
                        // taller. With a header 30 and an item 20 high it spans y -30 with height
                        // 50, so the item is not left under the header.
                        scp.MakeVisible(item, new Rect(0, -hh, 0, item.ActualHeight + hh));
                    }
                }
            }
            catch { }
        })));

        #endregion
    }

}
