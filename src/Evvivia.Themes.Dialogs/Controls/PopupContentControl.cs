/*
 * A content control that stretches every element in Children to its own rendered size, so overlays
 * cover it fully. It resizes them whenever items are added and whenever its own size changes.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Evvivia.Themes.Dialogs.Controls;

public class PopupContentControl : ContentControl
{
    public static readonly DependencyProperty ChildrenProperty = DependencyProperty.Register(nameof(Children),
        typeof(ObservableCollection<FrameworkElement>), typeof(PopupContentControl),
        new FrameworkPropertyMetadata(new ObservableCollection<FrameworkElement>(),
            FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

    public ObservableCollection<FrameworkElement> Children
    {
        get => (ObservableCollection<FrameworkElement>)GetValue(ChildrenProperty);
        set => SetValue(ChildrenProperty, value);
    }

    static PopupContentControl()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupContentControl),
            new FrameworkPropertyMetadata(typeof(PopupContentControl)));
    }

    public PopupContentControl()
    {
        // Each instance gets its own collection; the metadata default would be shared by all.
        Children = new ObservableCollection<FrameworkElement>();
        // Subscribes to the collection present at construction, so a collection assigned later
        // through Children is not watched here.
        Children.CollectionChanged += ChildrenOnCollectionChanged;
    }

    private void ChildrenOnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Removals carry no NewItems, so they skip the resize; added children are sized at once.
        if (e.NewItems == null) return;
        RenderChildren();
    }

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);

        RenderChildren();
    }

    private void RenderChildren()
    {
        foreach (var child in Children)
        {
            // Sets a fixed size from the host's actual size. Example: an 800×600 host gives each
            // child 800 by 600. Before the first layout both values are 0, so children added then
            // stay at zero size until the host's size changes.
            child.Height = ActualHeight;
            child.Width = ActualWidth;
            child.UpdateLayout();
        }

        UpdateLayout();
    }
}
