/*
 * Code-behind for a family tree node control that turns mouse, touch and stylus input on its main
 * button into shared commands, passing the button's CommandParameter and the button itself as the
 * target. Two dependency properties default to true. Changes to ShowStickyNotes are pushed into
 * the FamilyNodeViewModel held in DataContext, while ShowExtendedToolTip gates the handlers that
 * keep the color list's selection in step with the mouse. Template parts are looked up by name in
 * MainBtn's template when each event fires.
 */
namespace FTM.UI.Common.FamilyNode
{
    using System.Windows;

    using MyFamily.Shared;
    using MyFamily.Shared.Data;

    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for FamilyNodeView.xaml
    /// </summary>
    public partial class FamilyNodeView
    {
        /// <summary>
        /// A change reaches the view model only if DataContext is already a FamilyNodeViewModel at
        /// that moment; this callback does not run again when DataContext is assigned later.
        /// </summary>
        public static readonly DependencyProperty ShowStickyNotesProperty =
            DependencyProperty.Register("ShowStickyNotes", typeof(bool), typeof(FamilyNodeView),
            new FrameworkPropertyMetadata(true, OnShowStickyNotesChanged));

        public static readonly DependencyProperty ShowExtendedToolTipProperty =
           DependencyProperty.Register("ShowExtendedToolTip", typeof(bool), typeof(FamilyNodeView),
           new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Fixes Width at 80 and leaves Height to XAML or layout.
        /// </summary>
        public FamilyNodeView()
        {
            this.InitializeComponent();
            this.Width = 80;
        }

        public FamilyNodeView(int height, int width)
        {
            this.InitializeComponent();
            this.Height = height;
            this.Width = width;
        }

        /// <summary>
        /// Raises NodeClicked before NodeRightClicked, so the click is dispatched before the
        /// right-click handlers run.
        /// </summary>
        private void MainBtn_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            EventCommands.NodeClicked.Execute((sender as Button).CommandParameter, sender as Button);
            EventCommands.NodeRightClicked.Execute((sender as Button).CommandParameter, sender as Button);
        }

        private void MainBtn_OnTouchUp(object sender, TouchEventArgs e)
        {
            EventCommands.NodeClicked.Execute((sender as Button).CommandParameter, sender as Button);
        }

        /// <summary>
        /// Only a RightTap raises NodeRightClicked; other stylus gestures are ignored here. Unlike
        /// the mouse path, no NodeClicked is raised first.
        /// </summary>
        private void MainBtn_OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            if (e.SystemGesture == SystemGesture.RightTap)
            {
                EventCommands.NodeRightClicked.Execute((sender as Button).CommandParameter, sender as Button);
            }
        }

        /// <summary>
        /// NodeClicked runs again before NodeDoubleClicked, so a double click is also dispatched as
        /// a click.
        /// </summary>
        private void MainBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            EventCommands.NodeClicked.Execute((sender as Button).CommandParameter, sender as Button);
            EventCommands.NodeDoubleClicked.Execute((sender as Button).CommandParameter, sender as Button);
        }

        public bool ShowStickyNotes
        {
            get { return (bool)this.GetValue(ShowStickyNotesProperty); }
            set { this.SetValue(ShowStickyNotesProperty, value); }
        }

        public static void OnShowStickyNotesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FamilyNodeView view = d as FamilyNodeView;

            if (view != null)
            {
                FamilyNodeViewModel familyNodeViewModel = view.DataContext as FamilyNodeViewModel;

                if (familyNodeViewModel != null)
                {
                    bool newValue;

                    // A non-bool new value leaves the view model unchanged.
                    if (e.NewValue is bool)
                    {
                        newValue = (bool)e.NewValue;
                        familyNodeViewModel.ShowStickyNotes = newValue;
                    }
                }
            }
        }

        public bool ShowExtendedToolTip
        {
            get { return (bool)this.GetValue(ShowExtendedToolTipProperty); }
            set { this.SetValue(ShowExtendedToolTipProperty, value); }
        }


        /// <summary>
        /// The sender here is the group color area rather than the button, so MainBtn's parameter
        /// and MainBtn itself are used to report a node click.
        /// </summary>
        private void GroupColorOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            EventCommands.NodeClicked.Execute(this.MainBtn.CommandParameter, this.MainBtn);
        }

        private void extendedToolTip_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.ShowExtendedToolTip)
            {
                // The null-conditional covers a button with no template, and the later null check
                // covers a template without an "lbColors" part.
                var colorList = (this.MainBtn.Template?.FindName("lbColors", this.MainBtn) as ListBox);

                if (colorList != null)
                {
                    foreach (var item in colorList.Items)
                    {
                        if (colorList.ItemContainerGenerator.ContainerFromItem(item) is ListBoxItem listBoxItem)
                        {
                            // Each item stays selected only while it is under the mouse. For
                            // example, leaving the tooltip while over the second color leaves only
                            // that item selected. Items without a generated container are skipped,
                            // and SetCurrentValue keeps any binding on IsSelected.
                            listBoxItem.SetCurrentValue(ListBoxItem.IsSelectedProperty, listBoxItem.IsMouseOver);
                        }
                    }
                }
            }
        } 
        
        private void colorHint_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is ListBoxItem listBoxItem)
            {
                if (this.ShowExtendedToolTip)
                {
                    if (this.MainBtn.Template?.FindName("extendedToolTip", this.MainBtn) is FrameworkElement extendedToolTip)
                    {
                        // When the pointer leaves a color hint but is still inside the extended
                        // tooltip, the hint stays selected.
                        if (extendedToolTip.IsMouseOver == true)
                        {
                            listBoxItem.SetCurrentValue(ListBoxItem.IsSelectedProperty, true);
                        }
                    }
                }
            }
        }

        private void StickyNote_Click(object sender, RoutedEventArgs e)
        {
            Button theButton = sender as Button;
            var viewModel = theButton?.DataContext as FamilyNodeViewModel;

            // Only a person implementing IStickyNoteContainer raises StickyNoteClicked. A null
            // button, view model or person also fails this test, so nothing is raised.
            if (viewModel?.Person is IStickyNoteContainer)
            {
                EventCommands.StickyNoteClicked.Execute(viewModel.Person, theButton);
            }
        }
    }
}
