/*
 * Shows a busy state only after a delay: setting IsBusy starts a dispatcher timer, and its tick
 * after BeginTime (one second by default) sets IsBusyRuning to true. Clearing IsBusy stops the
 * timer and resets IsBusyRuning, so work that ends before the delay never turns IsBusyRuning on.
 * IsBusyRuning is coerced to follow IsBusy, so it can be true only while IsBusy is.
 */
using System.Windows;
using System;
using System.Windows.Controls;

namespace FTM.UI.Common.PeopleFilterDialogWPF.Busyindicator
{
    public class BusyIndicator : ContentControl
    {
        #region IsBusy DependencyProperty

        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register(
            "IsBusy",
            typeof(bool),
            typeof(BusyIndicator),
            new PropertyMetadata(false, new PropertyChangedCallback(OnBusyChanged)));

        private static void OnBusyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var busyIndicator = d as BusyIndicator;
            if (busyIndicator == null)
            {
                return;
            }
            if ((bool)e.NewValue)
            {
                busyIndicator.timer.Start();
            }
            else
            {
                // Coercion is not re-run when IsBusy changes, so IsBusyRuning has to be reset here
                // explicitly.
                busyIndicator.timer.Stop();
                busyIndicator.IsBusyRuning = false;
            }
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        #endregion IsBusy DependencyProperty

        #region IsBusyRuning DependencyProperty

        public static readonly DependencyProperty IsBusyRuningProperty = DependencyProperty.Register(
            "IsBusyRuning",
            typeof(bool),
            typeof(BusyIndicator),
            new PropertyMetadata(false, null, OnCoerceValue));

        private static object OnCoerceValue(DependencyObject d, Object baseValue)
        {
            var busyIndicator = d as BusyIndicator;
            if (busyIndicator != null)
            {
                // Any value written to IsBusyRuning is replaced by IsBusy, so the timer's true
                // holds only while busy and a true written while idle becomes false.
                return busyIndicator.IsBusy;
            }
            return baseValue;
        }

        public bool IsBusyRuning
        {
            get { return (bool)GetValue(IsBusyRuningProperty); }
            set { SetValue(IsBusyRuningProperty, value); }
        }

        #endregion IsBusyRuning DependencyProperty

        #region Description

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description", 
            typeof(string),
            typeof(BusyIndicator), 
            new PropertyMetadata(string.Empty));
        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        #endregion Description        

        #region BeginTime

        public static readonly DependencyProperty BeginTimeProperty = DependencyProperty.Register(
            "BeginTime",
            typeof(TimeSpan),
            typeof(BusyIndicator),
            new PropertyMetadata(TimeSpan.FromSeconds(1), OnBegingTimeChanged));

        private static void OnBegingTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var busyIndicator = d as BusyIndicator;
            if (busyIndicator == null)
            {
                return;
            }
            // Keeps the timer's interval in step with BeginTime; the constructor sets the starting
            // interval, since this callback does not run for the default value.
            busyIndicator.timer.Interval = (TimeSpan)e.NewValue;
        }

        public TimeSpan BeginTime
        {
            get { return (TimeSpan)GetValue(BeginTimeProperty); }
            set { SetValue(BeginTimeProperty, value); }
        }

        #endregion BeginTime

        System.Windows.Threading.DispatcherTimer timer;

        public BusyIndicator()
        {
            // Lets the control pick up a theme style keyed to its own type.
            DefaultStyleKey = typeof(BusyIndicator);

            timer = new System.Windows.Threading.DispatcherTimer() { Interval = BeginTime };
            // The timer repeats while busy, but after the first tick each later tick sets a value
            // that is already true.
            timer.Tick += (s, a) =>
                {
                    IsBusyRuning = true;
                };
        }
    }
}
