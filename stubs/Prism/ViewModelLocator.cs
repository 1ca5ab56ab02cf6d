// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.Windows;
using Prism.Ioc;

namespace Prism.Mvvm;

/// <summary>
/// With AutoWireViewModel set true, a view X.Views.YView gets X.ViewModels.YViewModel (from the
/// view's assembly, resolved from the application's container) as its DataContext.
/// </summary>
public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
        "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireViewModelChanged));

    /// <summary>The application's container, set by PrismApplication; view models are resolved from it.</summary>
    internal static IContainerProvider ContainerProvider { get; set; }

    public static void SetAutoWireViewModel(DependencyObject element, bool value)
    {
        element.SetValue(AutoWireViewModelProperty, value);
    }

    public static bool GetAutoWireViewModel(DependencyObject element)
    {
        return (bool)element.GetValue(AutoWireViewModelProperty);
    }

    private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement view || !(bool)e.NewValue || ContainerProvider == null)
            return;

        Type viewType = view.GetType();
        string viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
        string viewModelName = viewName + (viewName.EndsWith("View") ? "Model" : "ViewModel");
        Type viewModelType = viewType.Assembly.GetType(viewModelName);
        if (viewModelType != null)
            view.DataContext = ContainerProvider.Resolve(viewModelType);
    }
}
