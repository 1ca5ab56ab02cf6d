/*
 * A display-only control for one traffic figure: an icon geometry, a caption, a value with its
 * units, and a direction setting. All of these are plain dependency properties with no change
 * callbacks. The class holds no logic of its own, so how the pieces are arranged is decided
 * entirely by the default style keyed by this type.
 */
namespace Evvivia.Themes.TrafficControls.Controls;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

public class TrafficLabel : Control
{
    public static readonly DependencyProperty GeometryProperty
        = DependencyProperty.Register(
            nameof(Geometry),
            typeof(Geometry),
            typeof(TrafficLabel),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty UnitsProperty
        = DependencyProperty.Register(
            nameof(Units),
            typeof(string),
            typeof(TrafficLabel),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// A string rather than a number, so the caller does any rounding and unit conversion itself,
    /// for example passing "12.5" with Units set to "MB".
    /// </summary>
    public static readonly DependencyProperty ValueProperty
        = DependencyProperty.Register(
            nameof(Value),
            typeof(string),
            typeof(TrafficLabel),
            new PropertyMetadata(null)
        );

    public static readonly DependencyProperty CaptionProperty
        = DependencyProperty.Register(
            nameof(Caption),
            typeof(string),
            typeof(TrafficLabel),
            new PropertyMetadata(null)
        );

    /// <summary>
    /// Defaults to LeftToRight. It is separate from the inherited FlowDirection property, so
    /// changing it mirrors nothing unless the template uses it.
    /// </summary>
    public static readonly DependencyProperty DirectionProperty
        = DependencyProperty.Register(
            nameof(Direction),
            typeof(FlowDirection),
            typeof(TrafficLabel),
            new PropertyMetadata(FlowDirection.LeftToRight)
        );

    static TrafficLabel() =>
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(TrafficLabel),
            new FrameworkPropertyMetadata(typeof(TrafficLabel))
        );

    public Geometry Geometry
    {
        get => (Geometry)GetValue(GeometryProperty);
        set => SetValue(GeometryProperty, value);
    }

    public string Units
    {
        get => (string)GetValue(UnitsProperty);
        set => SetValue(UnitsProperty, value);
    }

    public string Value
    {
        get => (string)GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    public string Caption
    {
        get => (string)GetValue(CaptionProperty);
        set => SetValue(CaptionProperty, value);
    }

    public FlowDirection Direction
    {
        get => (FlowDirection)GetValue(DirectionProperty);
        set => SetValue(DirectionProperty, value);
    }
}
