/*
 * A ListBox with ExtendedListBoxItem containers that keeps ItemsCollectionHeight and the IsFirst
 * and IsLast flags of its containers up to date. Each change to the items queues UpdateIndexes on
 * the application dispatcher. That method multiplies the count by ItemHeight, clears the flags on
 * every generated container and then sets them on the containers at both ends.
 */
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Evvivia.Themes.Tables.Controls
{
    public class ExtendedListBox : ListBox
    {
        #region Dependency properties

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ExtendedListBox),
                new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(
                "ItemHeight",
                typeof(double),
                typeof(ExtendedListBox),
                new PropertyMetadata(default(double)));

        public static readonly DependencyProperty ItemsCollectionHeightProperty =
            DependencyProperty.Register(
                "ItemsCollectionHeight",
                typeof(double),
                typeof(ExtendedListBox),
                new PropertyMetadata(default(double)));

        #endregion

        #region Properties
        
        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double ItemHeight
        {
            get => (double)GetValue(ItemHeightProperty);
            set => SetValue(ItemHeightProperty, value);
        }

        public double ItemsCollectionHeight
        {
            get => (double)GetValue(ItemsCollectionHeightProperty);
            set => SetValue(ItemsCollectionHeightProperty, value);
        }

        #endregion

        /// <summary>
        /// Makes the control pick up the theme style keyed by ExtendedListBox rather than the
        /// ListBox default.
        /// </summary>
        static ExtendedListBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedListBox), new FrameworkPropertyMetadata(typeof(ExtendedListBox)));
        }

        #region Overrides

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExtendedListBoxItem();
        }

        /// <summary>
        /// An ExtendedListBoxItem placed in Items directly serves as its own container.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ExtendedListBoxItem;
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Deferred to Loaded priority, so the update sees the containers produced by the
            // layout that follows the change.
            Application.Current.Dispatcher?.InvokeAsync(UpdateIndexes, DispatcherPriority.Loaded);
        }

        #endregion

        #region Methods
        
        private void UpdateIndexes()
        {
            // For example, 10 items with an ItemHeight of 24 give 240.
            ItemsCollectionHeight = Items.Count * ItemHeight;

            // Clearing before setting matters after a removal too: removing C from [A, B, C]
            // leaves B to be marked last and no stale flag behind.
            for (var i = 0; i < Items.Count; i++)
            {
                var container = ItemContainerGenerator.ContainerFromIndex(i) as ExtendedListBoxItem;
                if (container != null)
                {
                    container.IsFirst = false;
                    container.IsLast = false;
                }
            }

            if(ItemContainerGenerator.ContainerFromIndex(0) is ExtendedListBoxItem firstItem) firstItem.IsFirst = true;
            // Index Count - 1 is the last item; with one item it is index 0, so that single
            // container carries both flags.
            if(ItemContainerGenerator.ContainerFromIndex(Items.Count - 1) is ExtendedListBoxItem lastItem) lastItem.IsLast = true;
        }

        #endregion
    }
}
