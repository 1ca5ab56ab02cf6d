/*
 * Tells WPF that this assembly keeps the default styles of its controls in Themes/Generic.xaml and
 * has no theme-specific dictionaries.
 */
using System.Windows;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
