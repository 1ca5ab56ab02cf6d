// Part of a small stand-in for the Prism library, written from this program's callers.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Prism.Ioc;

namespace Prism.Regions;

public interface IRegionManager
{
    IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
}

/// <summary>
/// Fills each ContentControl that carries a region name with a new instance of the view registered
/// for that name, whichever of the two comes first.
/// </summary>
public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    // Shared by every instance: the attached property's callback has no instance to go through.
    private static readonly Dictionary<string, Type> ViewTypes = new Dictionary<string, Type>();
    private static readonly Dictionary<string, List<WeakReference<ContentControl>>> Controls =
        new Dictionary<string, List<WeakReference<ContentControl>>>();

    /// <summary>The application's container, set by PrismApplication; views are resolved from it.</summary>
    internal static IContainerProvider ContainerProvider { get; set; }

    public static void SetRegionName(DependencyObject target, string regionName)
    {
        target.SetValue(RegionNameProperty, regionName);
    }

    public static string GetRegionName(DependencyObject target)
    {
        return (string)target.GetValue(RegionNameProperty);
    }

    public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
    {
        ViewTypes[regionName] = viewType;

        if (Controls.TryGetValue(regionName, out List<WeakReference<ContentControl>> controls))
        {
            controls.RemoveAll(reference => !reference.TryGetTarget(out _));
            foreach (WeakReference<ContentControl> reference in controls.ToArray())
            {
                if (reference.TryGetTarget(out ContentControl control) && GetRegionName(control) == regionName)
                    Fill(control, viewType);
            }
        }
        return this;
    }

    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ContentControl control || e.NewValue is not string regionName)
            return;

        if (!Controls.TryGetValue(regionName, out List<WeakReference<ContentControl>> controls))
        {
            controls = new List<WeakReference<ContentControl>>();
            Controls.Add(regionName, controls);
        }
        controls.RemoveAll(reference => !reference.TryGetTarget(out _));
        controls.Add(new WeakReference<ContentControl>(control));

        if (ViewTypes.TryGetValue(regionName, out Type viewType))
            Fill(control, viewType);
    }

    private static void Fill(ContentControl control, Type viewType)
    {
        if (ContainerProvider != null)
            control.Content = ContainerProvider.Resolve(viewType);
    }
}
