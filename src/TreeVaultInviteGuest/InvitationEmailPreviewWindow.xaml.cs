/*
 * Shows an e-mail template held by an InvitationEmailPreviewViewModel in the mailTemplate viewer,
 * swapping placeholder words in its text for UI elements. When the DataContext becomes such a view
 * model, a weak handler on its MailTemplate property is added and any current template is rendered
 * at once. Each later change re-renders it. Rendering restyles top-level paragraphs and shows the
 * document, then uses FindReplacementTag to locate each tag's Run and splice in the matching
 * resource element. On unload the viewer is given an empty document.
 */
using FTM.Shared;
using FTM.UI.Common.TreeVaultInviteGuest.ViewModels;
using FTM.UI.WindowCustomizer;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using Microsoft.Web.WebView2.Core;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using static FTM.Shared.Utils;

namespace FTM.UI.Common.TreeVaultInviteGuest
{
    /// <summary>
    /// Interaction logic for InvitationEmailPreviewWindow.xaml
    /// </summary>

    public partial class InvitationEmailPreviewWindow : Window
    {
        /// <summary>
        /// Tag words searched for in the template text. Each is also the resource key of the
        /// FrameworkElement that replaces it, so a tag with no such resource stays as plain text.
        /// </summary>
        private static readonly string[] ReplacementTags = new[] { "document_name", "owner_name", "guest_email" };

        public InvitationEmailPreviewWindow()
        {
            this.InitializeComponent();

            DataContextChanged += SendInvitationEmailDialog_DataContextChanged;
            Unloaded += OnUnloaded;
        }

        protected override void OnSourceInitialized(EventArgs e) {
            base.OnSourceInitialized(e);
            WindowHelper.HideIcon(this);
        }

        private void SendInvitationEmailDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue is InvitationEmailPreviewViewModel vm)
            {
                // PropertyChangedEventManager holds the handler weakly and only forwards changes
                // of MailTemplate, so the subscription does not keep this window alive through the
                // view model.
                PropertyChangedEventManager.AddHandler(vm, OnMailTemplateChanged, nameof(InvitationEmailPreviewViewModel.MailTemplate));
                if (vm.MailTemplate != null)
                {
                    // Renders a template that was set before this DataContext arrived, since no
                    // change event will come for it.
                    OnMailTemplateChanged(vm, null);
                }
            }
        }

        private void OnMailTemplateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (DataContext is InvitationEmailPreviewViewModel vm && vm.MailTemplate != null)
            {
                var flowDocument = vm.MailTemplate;
                try
                {
                    foreach (var p in flowDocument.Blocks.OfType<Paragraph>())
                    {
                        // Only top-level Paragraph blocks take the viewer's FontSize and
                        // FontFamily. Paragraphs nested in sections or lists keep their own.
                        p.FontSize = mailTemplate.FontSize;
                        p.FontFamily = mailTemplate.FontFamily;
                    }
                    this.mailTemplate.Document = flowDocument;

                    foreach (var replacementTag in ReplacementTags)
                    {
                        // Only the first Run containing the tag is handled, so a tag that appears
                        // twice is replaced once.
                        var tracker = this.FindReplacementTag(flowDocument.Blocks, replacementTag);

                        if (tracker != null)
                        {
                            if (this.mailTemplate.TryFindResource(replacementTag) is FrameworkElement inlineUIElement)
                            {
                                // Insert a "replace me" inline and then copy "tracker" into an actual inline UI element and delete the tracked run
                                var trackedTextIndexBegin = tracker.Text.IndexOf(replacementTag);
                                // Example: run text "Dear owner_name, welcome" with tag owner_name
                                // gives index 5, pre-text "Dear " and post-text ", welcome". The
                                // run keeps "Dear ", the element is inserted right after it, and a
                                // new Run holding ", welcome" follows the element.
                                var preTextEnd = tracker.Text.Substring(0, trackedTextIndexBegin);
                                var postTextBegin = tracker.Text.Substring(trackedTextIndexBegin + replacementTag.Length);

                                tracker.Text = preTextEnd;
                                // Constructing the container and the Run with a TextPointer
                                // inserts them into the document at that position. The centered
                                // baseline lines the element up with the surrounding text.
                                var inlineUI = new InlineUIContainer(inlineUIElement, tracker.ElementEnd) { BaselineAlignment = BaselineAlignment.Center };
                                var trackerAfterInline = new Run(postTextBegin, inlineUI.ElementEnd);
                            }
                        }
                    }
                }
                catch
                {
                    //handle global strings that are null, but may not be. Want to leave the current mail template text as-is.
                }
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // unhook rtf, because it likes to hold memory
            mailTemplate.Document = new FlowDocument();
        }

        /// <summary>
        /// Depth-first search through Paragraph inlines, Section blocks and Span inlines that
        /// returns the first Run whose Text contains the given text, or null. Other elements, such
        /// as InlineUIContainer, give no children and are passed over. A tag split across two Runs
        /// is not matched.
        /// </summary>
        public Run FindReplacementTag(IEnumerable<TextElement> elements, string text)
        {
            if (elements == null) return null;
            Run foundRun = null;
            foreach (var el in elements) {
                IEnumerable<TextElement> inlines = null;
                if (el is Run run) {
                    if (!run.Text.Contains(text))
                        continue;

                    return run;
                } else if (el is Paragraph p) {
                    inlines = p.Inlines;
                } else if (el is Section s) {
                    inlines = s.Blocks;
                } else if (el is Span span) {
                    inlines = span.Inlines;
                }

                foundRun = FindReplacementTag(inlines, text);
                if (foundRun != null) {
                    return foundRun;
                }
            }

            return null;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is the clicked Hyperlink in the document. Links without a NavigateUri
            // are ignored; others open by absolute URI through OpenUrlInBrowser.
            if (e.OriginalSource is Hyperlink link && link.NavigateUri != null)
            {
                OpenUrlInBrowser(link.NavigateUri.AbsoluteUri);
            }
        }
    }
}
