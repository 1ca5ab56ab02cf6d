/*
 * A ListView for the themed tables with keyboard commands to select all rows, clear the selection,
 * copy the selected row and copy one clicked cell, plus column sizing from EvviviaGridViewColumn
 * settings. The constructor binds keys to routed commands and the commands to private handlers,
 * each gated by its CanExecute check. Row copy walks the selected item's container for ICopyable
 * controls and joins their text, while cell copy takes the text that EvviviaListViewItem recorded
 * on the last press. Column widths are recomputed on every render size change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Evvivia.Infrastructure.Helpers;
using Evvivia.Models.Sniff.Interfaces;

namespace Evvivia.Themes.Tables.Controls {
    public class EvviviaListView : ListView {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(EvviviaListView),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Setting GridView also sets View through the callback; column sizing reads this property,
        /// so a view assigned to View directly is never sized.
        /// </summary>
        public static readonly DependencyProperty GridViewProperty =
            DependencyProperty.Register(
                "GridView",
                typeof(GridView),
                typeof(EvviviaListView),
                new PropertyMetadata(default(GridView), OnGridViewPropertyChangedCallback));

        public static readonly DependencyProperty HeaderBackgroundProperty =
            DependencyProperty.Register(
                "HeaderBackground",
                typeof(Brush),
                typeof(EvviviaListView),
                new PropertyMetadata(default(Brush)));

        public static RoutedCommand CopyCellCommand = new RoutedCommand();
        public static RoutedCommand CopyRowCommand = new RoutedCommand();
        public static RoutedCommand UnselectAllCommand = new RoutedCommand();
        public static RoutedCommand SelectAllCommand = new RoutedCommand();

        /// <summary>
        /// Display text matching the gestures bound in the constructor.
        /// </summary>
        public const string CopyRowInputGestureText = "Ctrl+C";
        public const string CopyCellInputGestureText = "Ctrl+Shift+C";
        public const string SelectAllInputGestureText = "Ctrl+A";
        public const string UnselectAllInputGestureText = "Ctrl+Shift+A"; 

        /// <summary>
        /// A row copy joins cells as 'a','b','c': the format wraps each text in quotes and the
        /// comma separates them.
        /// </summary>
        private const char ClipboardCellSeparatorChar = ',';
        private const string ClipboardCellStringFormat = "'{0}'";

        static EvviviaListView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EvviviaListView), new FrameworkPropertyMetadata(typeof(EvviviaListView)));
        }

        public EvviviaListView() {
            // Ctrl+A and Ctrl+Shift+A are separate bindings because a key gesture matches only its
            // exact modifiers; the same holds for Ctrl+C and Ctrl+Shift+C.
            InputBindings.Add(new KeyBinding(UnselectAllCommand, Key.A, ModifierKeys.Control | ModifierKeys.Shift));
            InputBindings.Add(new KeyBinding(SelectAllCommand, Key.A, ModifierKeys.Control));
            InputBindings.Add(new KeyBinding(CopyRowCommand, Key.C, ModifierKeys.Control));
            InputBindings.Add(new KeyBinding(CopyCellCommand, Key.C, ModifierKeys.Control | ModifierKeys.Shift));

            CommandBindings.Add(
                new CommandBinding(
                    UnselectAllCommand,
                    UnselectAll,
                    CanUnselectAll));

            CommandBindings.Add(
                new CommandBinding(
                    SelectAllCommand,
                    SelectAll,
                    CanSelectAll));

            CommandBindings.Add(
                new CommandBinding(
                    CopyRowCommand,
                    CopyRow,
                    CanCopyRow));

            CommandBindings.Add(
                new CommandBinding(
                    CopyCellCommand,
                    CopyCell,
                    CanCopyCell));
        }

        private void CanSelectAll(object sender, CanExecuteRoutedEventArgs e) {
            // Disabled in Single mode, where only one row can be selected.
            e.CanExecute = SelectionMode != SelectionMode.Single;
        }

        private void SelectAll(object sender, ExecutedRoutedEventArgs e) {
            SelectAll();
        }

        #region Dependency property logic

        public CornerRadius CornerRadius {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public GridView GridView {
            get => (GridView)GetValue(GridViewProperty);
            set => SetValue(GridViewProperty, value);
        }

        private static void OnGridViewPropertyChangedCallback(
            DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args) {
            // A null GridView clears View.
            if (dependencyObject is EvviviaListView listView) listView.View = args.NewValue as GridView;
        }

        public Brush HeaderBackground {
            get => (Brush)GetValue(HeaderBackgroundProperty);
            set => SetValue(HeaderBackgroundProperty, value);
        }

        protected override DependencyObject GetContainerForItemOverride() {
            return new EvviviaListViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item) {
            return item is EvviviaListViewItem;
        }

        #endregion

        #region Misc
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo) {
            base.OnRenderSizeChanged(sizeInfo);
            UpdateColumnsWidth();
        }

        /// <summary>
        /// Updates the size of the columns.
        /// </summary>
        private void UpdateColumnsWidth() {
            if (GridView == null || GridView.Columns.Any() == false) return;

            if (double.IsNaN(ActualWidth))
                Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            var starColumns = new List<GridViewColumn>();
            double otherColumnsWidth = 0;

            // OfType skips plain GridViewColumns: they keep their own Width and are not counted in
            // the space taken by fixed columns.
            foreach (var evviviaColumn in GridView.Columns.OfType<EvviviaGridViewColumn>()) {
                if (evviviaColumn.Visibility == Visibility.Collapsed) {
                    evviviaColumn.Width = 0;
                    continue;
                }

                // Star columns share the remaining width equally; the star factor is not used, so
                // 2* gets the same share as 1*.
                if (evviviaColumn.GridLength.IsStar) {
                    starColumns.Add(evviviaColumn);
                    continue;
                }

                // Any GridLength that is not star, Auto included, is used as a pixel width through
                // its Value.
                evviviaColumn.Width = evviviaColumn.GridLength.Value;
                otherColumnsWidth += evviviaColumn.Width;
            }

            // Worked case: a width of 500 with one fixed 100 column, two star columns and one
            // collapsed column leaves 400 to share, 200 each.
            var starColumnsWidth = ActualWidth - otherColumnsWidth;
            var avgColumnWidth = starColumnsWidth / starColumns.Count;

            // Every star column but the last gets the average, and the last takes whatever width
            // is left, so the star columns together end exactly at ActualWidth.
            foreach (var column in starColumns.Take(starColumns.Count - 1)) {
                column.Width = avgColumnWidth;
                otherColumnsWidth += avgColumnWidth;
            }

            // With no star columns the list is empty, so Take yields nothing, lastColumn is null
            // and no further width is set.
            var lastColumn = starColumns.LastOrDefault();
            if (lastColumn != null) lastColumn.Width = ActualWidth - otherColumnsWidth;
        }
        #endregion

        #region Input handlers

        private void CanUnselectAll(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = SelectionMode != SelectionMode.Single;
        }

        private void UnselectAll(object sender, ExecutedRoutedEventArgs e) {
            UnselectAll();
        }

        private void CanCopyRow(object sender, CanExecuteRoutedEventArgs e) {
            // Enabled only while a row is selected; with several rows selected, SelectedItem is
            // the first of them, so only that row is copied.
            e.CanExecute = SelectedItem != null;
        }

        /// <summary>
        /// 1. Finds the <see cref="EvviviaListViewItem"/> instance based on the <see cref="SelectedItem"/>
        /// 2. Finds all descendants of the visual tree which implement <see cref="ICopyable"/>
        /// 3. Formats the found items' <see cref="ICopyable.CopyableText"/>
        /// </summary>
        private void CopyRow(object sender, ExecutedRoutedEventArgs e) {
            var sb = new StringBuilder();
            // No container comes back when the selected row has not been generated; sb then stays
            // empty and the clipboard is left unchanged.
            var visualChild = ItemContainerGenerator.ContainerFromItem(SelectedItem);
            if (visualChild is EvviviaListViewItem evviviaListViewItem) {
                // Fully qualified because System.Windows.Media, which is also imported here, has
                // its own VisualTreeHelper.
                var copyableControls = Evvivia.Infrastructure.Helpers.VisualTreeHelper.FindVisualChildren<ICopyable>(evviviaListViewItem);
                if (copyableControls == null) {
                    return;
                }

                var listCopyables = copyableControls.ToList();
                if (listCopyables.Count == 0) {
                    return;
                }

                // The controls are joined in the order FindVisualChildren yields them.
                if (listCopyables.Count > 1) {
                    foreach (var copyableControl in listCopyables.Take(listCopyables.Count - 1)) {
                        sb.Append(string.Format(ClipboardCellStringFormat, copyableControl.CopyableText));
                        sb.Append(ClipboardCellSeparatorChar);
                    }
                }

                // To avoid a trailing ','
                sb.Append(string.Format(ClipboardCellStringFormat, listCopyables.Last().CopyableText));
            }

            var textToCopy = sb.ToString();
            // Empty or whitespace text never replaces what is already on the clipboard.
            if (string.IsNullOrWhiteSpace(textToCopy)) {
                return;
            }

            Clipboard.SetText(textToCopy);
        }

        /// <summary>
        /// Copies the text of the cell which was right clicked on
        /// </summary>
        private static void CopyCell(object sender, ExecutedRoutedEventArgs e) {
            // Acts only when the command's original source is a EvviviaListViewItem, whose
            // SelectedCellText comes from the last mouse press on an ICopyable in that row.
            if (e.OriginalSource is not EvviviaListViewItem item) {
                return;
            }

            if (string.IsNullOrWhiteSpace(item.SelectedCellText)) {
                return;
            }

            Clipboard.SetText(item.SelectedCellText);
        }

        private static void CanCopyCell(object sender, CanExecuteRoutedEventArgs e) {
            // Keeps the command disabled unless the source row holds non-blank SelectedCellText,
            // the same checks CopyCell makes.
            if (e.OriginalSource is not EvviviaListViewItem item) {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = string.IsNullOrWhiteSpace(item.SelectedCellText) == false;
        }
        #endregion
    }
}
