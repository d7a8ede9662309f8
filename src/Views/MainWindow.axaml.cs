/*
 * Window that uses a main view model as its data context and passes itself in as TopLvl, which the
 * view model reads for clipboard access.
 */
using Avalonia.Controls;
using DYMOScale.ViewModels;

namespace DYMOScale.Views;

public partial class MainWindow : Window
{
    public MainWindow() : this(new MainViewModel())
    {
    }

    public MainWindow(MainViewModel vm)
    {
        DataContext = vm;
        vm.TopLvl = this;

        InitializeComponent();
    }
}
