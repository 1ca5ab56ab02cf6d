/*
 * Extends the WPF Image with three dependency properties that styles, templates and bindings can
 * set; the CLR properties below only wrap GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Evvivia.Themes.Map.Controls;

public class MapImage : Image
{
    /// <summary>
    /// Each name given via nameof must match its wrapper property, or XAML and bindings will not
    /// resolve it.
    /// </summary>
    public static readonly DependencyProperty PenBrushProperty = DependencyProperty.Register(nameof(PenBrush), typeof(Brush), typeof(MapImage), new PropertyMetadata(default(Brush)));
    /// <summary>
    /// The default must be a double, written 0.0, because an int literal fails registration.
    /// </summary>
    public static readonly DependencyProperty PenThicknessProperty = DependencyProperty.Register(nameof(PenThickness), typeof(double), typeof(MapImage), new PropertyMetadata(0.0));
    public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Brush), typeof(MapImage), new PropertyMetadata(default(Brush)));

    /// <summary>
    /// XAML and bindings bypass these wrappers, so put extra logic in metadata callbacks.
    /// </summary>
    public Brush PenBrush
    {
        get => (Brush)GetValue(PenBrushProperty);
        set => SetValue(PenBrushProperty, value);
    }

    public double PenThickness
    {
        get => (double)GetValue(PenThicknessProperty);
        set => SetValue(PenThicknessProperty, value);
    }

    public Brush Fill
    {
        get => (Brush)GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }
}
