/*
 * Walks the WPF visual tree: every descendant of a given type, or the nearest ancestor of one.
 */
using System.Collections.Generic;
using System.Windows;
using MediaVisualTreeHelper = System.Windows.Media.VisualTreeHelper;

namespace Evvivia.Infrastructure.Helpers;

public static class VisualTreeHelper
{
    /// <summary>
    /// Yields matches depth-first: each child comes before its own descendants, and a match's
    /// descendants are still searched. A null parent yields nothing.
    /// </summary>
    public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent)
    {
        if (parent == null)
            yield break;

        for (var i = 0; i < MediaVisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = MediaVisualTreeHelper.GetChild(parent, i);
            if (child is T match)
                yield return match;

            foreach (var descendant in FindVisualChildren<T>(child))
                yield return descendant;
        }
    }

    /// <summary>
    /// Starts at the child's parent, so the child itself never counts even when it is a T; returns
    /// null for a null child or when no ancestor is a T.
    /// </summary>
    public static T FindParent<T>(DependencyObject child) where T : DependencyObject
    {
        var parent = child == null ? null : MediaVisualTreeHelper.GetParent(child);
        while (parent != null && parent is not T)
            parent = MediaVisualTreeHelper.GetParent(parent);

        return parent as T;
    }
}
