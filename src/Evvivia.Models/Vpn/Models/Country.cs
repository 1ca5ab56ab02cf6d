/*
 * One country on the map: where its shape sits (X, Y) and, where the table gives them, its size.
 * The two-number form leaves the size to the shape itself (NaN). IsSelected marks the connected
 * country.
 */
using Evvivia.Models.Enums;
using Prism.Mvvm;

namespace Evvivia.Models.Vpn.Models;

public class Country : BindableBase
{
    private bool _isSelected;

    public Country(CountryAttribute countryAttribute, double x, double y)
        : this(countryAttribute, x, y, double.NaN, double.NaN)
    {
    }

    public Country(CountryAttribute countryAttribute, double x, double y, double width, double height)
    {
        CountryAttribute = countryAttribute;
        X = x;
        Y = y;
        Width = width;
        Height = height;
    }

    public CountryAttribute CountryAttribute { get; }
    public double X { get; }
    public double Y { get; }
    public double Width { get; }
    public double Height { get; }

    public bool IsSelected
    {
        get => _isSelected;
        set => SetProperty(ref _isSelected, value);
    }
}
