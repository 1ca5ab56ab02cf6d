/*
 * An ItemsControl that wraps its items in ExtendedItemsControlItem containers and, after every
 * change to its items, marks the first and last containers and recomputes a total height.
 * OnItemsChanged only queues UpdateIndexes on the dispatcher, and that method then reads the
 * generated containers, so it relies on those containers already having been created.
 */
using System.Windows;
using System.Windows.Controls;

namespace Evvivia.Themes.Tables.Controls
{
    public class ExtendedItemsControl : ItemsControl
    {
        #region Dependency properties

        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(ExtendedItemsControl),
                new PropertyMetadata(default(CornerRadius)));

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register(
                "ItemHeight",
                typeof(double),
                typeof(ExtendedItemsControl),
                new PropertyMetadata(default(double)));

        public static readonly DependencyProperty ItemsCollectionHeightProperty =
            DependencyProperty.Register(
                "ItemsCollectionHeight",
                typeof(double),
                typeof(ExtendedItemsControl),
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
        /// Points the default style key at this type, so the theme's style for ExtendedItemsControl
        /// is applied instead of the plain ItemsControl style.
        /// </summary>
        static ExtendedItemsControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ExtendedItemsControl), new FrameworkPropertyMetadata(typeof(ExtendedItemsControl)));
        }

        #region Overrides

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ExtendedItemsControlItem();
        }

        /// <summary>
        /// Items that already are ExtendedItemsControlItem serve as their own containers and are
        /// not wrapped again.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ExtendedItemsControlItem;
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            // Loaded priority runs the update after pending layout, when containers for newly
            // added items have been generated; run at once, ContainerFromIndex could still return
            // null for them.
            System.Windows.Application.Current.Dispatcher?.InvokeAsync(UpdateIndexes, System.Windows.Threading.DispatcherPriority.Loaded);
        }

        #endregion

        #region Methods

        private void UpdateIndexes()
        {
            // The height is the item count times ItemHeight: 4 items of 30 give 120, and with
            // ItemHeight left at 0 it stays 0.
            ItemsCollectionHeight = Items.Count * ItemHeight;

            // Every flag is cleared first, so a container that used to be last loses IsLast after
            // an append: adding C to [A, B] moves IsLast from B to C.
            for (var i = 0; i < Items.Count; i++)
            {
                var container = ItemContainerGenerator.ContainerFromIndex(i) as ExtendedItemsControlItem;
                if (container != null)
                {
                    container.IsFirst = false;
                    container.IsLast = false;
                }
            }

            // With a single item, the same container gets both flags; containers that are not
            // generated are skipped.
            if(ItemContainerGenerator.ContainerFromIndex(0) is ExtendedItemsControlItem firstItem) firstItem.IsFirst = true;
            if(ItemContainerGenerator.ContainerFromIndex(Items.Count - 1) is ExtendedItemsControlItem lastItem) lastItem.IsLast = true;
        }

        #endregion
    }
}
