/*
 * Code-behind for the main view: clearing a checkbox tells the bound view model to stop reading.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using DYMOScale.ViewModels;

namespace DYMOScale.Views;
public partial class MainView : UserControl
{
    public MainView()
    {
        InitializeComponent();
    }
    private void OnContinuousUnchecked(object? sender, RoutedEventArgs e)
    {
        // Does nothing unless the sender is a CheckBox and the DataContext is a MainViewModel.
        if ((sender as CheckBox)?.IsChecked == false) { (DataContext as MainViewModel)?.StopReading(); }
    }
}
