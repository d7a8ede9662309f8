/*
 * Base for view models, giving them property change notification through ObservableObject.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DYMOScale.ViewModels;

public class ViewModelBase : ObservableObject
{
}
