/*
 * Shows a fixed set of Country items as a ListBox. The static constructor builds one shared list,
 * and each instance binds its own empty ObservableCollection as ItemsSource, then fills it once
 * Loaded fires. Both key handlers are empty overrides that skip the base ListBox handling.
 * Highlighting is driven through the static SelectCountry, not through the list's own selection.
 */
namespace Evvivia.Themes.Map.Controls
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using Models;
    using Models.Vpn.Models;

    /// <summary>
    /// Represents a custom list box control for displaying countries on a map.
    /// </summary>
    public partial class MapListBox : ListBox
    {
        private static readonly IEnumerable<Country> Countries;

        private readonly ObservableCollection<Country> CountriesCollection;

        static MapListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapListBox), new FrameworkPropertyMetadata(typeof(MapListBox)));
            Countries = GetCountries();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapListBox" /> class.
        /// </summary>
        public MapListBox()
        {
            CountriesCollection = new ObservableCollection<Country>();
            ItemsSource = CountriesCollection;
            Loaded += OnLoaded;
        }
        
        /// <summary>
        /// Handles the KeyDown event to prevent arrow key navigation.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
        }

        /// <summary>
        /// Handles the PreviewKeyDown event to prevent arrow key navigation.
        /// </summary>
        protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
        {
        }
        
        /// <summary>
        /// Handles the Loaded event and asynchronously adds countries.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Fills once: a later Loaded, after an unload, finds the countries already there.
            Loaded -= OnLoaded;
            // Each add is queued as its own dispatcher operation at Loaded priority. The
            // collection therefore grows one item at a time, and higher-priority work such as
            // rendering can run between adds.
            foreach (var country in Countries)
            {
                // Asynchronously add countries
                Dispatcher.InvokeAsync(() => CountriesCollection.Add(country), DispatcherPriority.Loaded);
            }
        }
    }
}
