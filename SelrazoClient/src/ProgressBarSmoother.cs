/*
 * Offers an attached SmoothValue property: each change starts a 750 ms animation of the
 * ProgressBar's Value from the old number to the new one. Binding to SmoothValue instead of Value
 * therefore makes the bar glide.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SelrazoClient
{
    public class ProgressBarSmoother
    {
        public static readonly DependencyProperty SmoothValueProperty =
            DependencyProperty.RegisterAttached(
                "SmoothValue",
                typeof(double),
                typeof(ProgressBarSmoother),
                new PropertyMetadata(0.0, OnSmoothValueChanged));

        public static double GetSmoothValue(DependencyObject obj)
        {
            return (double)obj.GetValue(SmoothValueProperty);
        }

        public static void SetSmoothValue(DependencyObject obj, double value)
        {
            obj.SetValue(SmoothValueProperty, value);
        }

        private static void OnSmoothValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var da = new DoubleAnimation((double)e.OldValue, (double)e.NewValue, new Duration(TimeSpan.FromMilliseconds(750)));
            (d as ProgressBar).BeginAnimation(ProgressBar.ValueProperty, da, HandoffBehavior.Compose);
        }
    }
}
