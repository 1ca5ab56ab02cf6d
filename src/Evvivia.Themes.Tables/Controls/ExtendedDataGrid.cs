/*
 * Extends the WPF DataGrid so that a copy puts either the whole current row or only the current
 * cell on the clipboard. CopyRow and CopyCell set the _isRow flag and then run the standard Copy
 * command. During that copy the grid raises CopyingRowClipboardContent, and its handler trims the
 * row content according to the flag. The mouse overrides decide which rows are selected and which
 * cell is current, and a later cell copy reads that cell.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvivia.Infrastructure.Helpers;
using Serilog;

namespace Evvivia.Themes.Tables.Controls {
    [System.Obsolete("Use Evvivia List View")]
    public class ExtendedDataGrid : DataGrid {
        public static RoutedCommand CopyCellCommand = new RoutedCommand();
        public static RoutedCommand CopyRowCommand = new RoutedCommand();
        /// <summary>
        /// Set just before each copy and read by OnCopyingRowClipboardContent: true keeps the row,
        /// false narrows it to the current cell.
        /// </summary>
        private bool _isRow;

        public ExtendedDataGrid() {
            CommandBindings.Add(
                new CommandBinding(
                    CopyCellCommand,
                    CopyCell,
                    CanCopyCell));

            CommandBindings.Add(
                new CommandBinding(
                    CopyRowCommand,
                    CopyRow,
                    CanCopyRow));

            // The DataGrid naturally copies the whole row, including cells that are off-screen.
            CopyingRowClipboardContent += OnCopyingRowClipboardContent;
        }

        private void OnCopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e) {
            if (!(sender is DataGrid dg))
                return;

            if (_isRow) {
                // A row copy drops cells whose Content is null and keeps the rest in their order.
                var result = e.ClipboardRowContent
                              .Where(c => c.Content != null)
                              .ToList();

                e.ClipboardRowContent.Clear();
                e.ClipboardRowContent.AddRange(result);
            } else {
                // Other selected rows add nothing, so only the current cell's row is copied.
                if (!Equals(e.Item, CurrentCell.Item)) {
                    e.ClipboardRowContent.Clear();
                    return;
                }

                // If the current cell does not show a TextBlock, a warning is logged and the row
                // content goes out unchanged.
                if (CurrentCell.Column?.GetCellContent(CurrentCell.Item) is not TextBlock currentCellContent) {
                    Log.Warning("Could not get cell contents");
                    return;
                }

                var currentCellContentText = currentCellContent.Text?.Trim(); // the text of interest
                // The cell is matched by its text, and the first clipboard cell whose content
                // string equals the trimmed shown text wins; with two cells reading "5" in one
                // row, the first of them is copied.
                var result = e.ClipboardRowContent
                              .FirstOrDefault(a => a.Content?.ToString().Equals(currentCellContentText) == true);

                if (result == default(DataGridClipboardCellContent)) {
                    Log.Warning("Couldn't resolve cell contents");
                    return;
                }

                e.ClipboardRowContent.Clear();
                e.ClipboardRowContent.Add(result);
            }
        }

        private void CanCopyRow(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        private void CopyRow(object sender, ExecutedRoutedEventArgs e) {
            // The flag must be set before Copy runs, because the clipboard event fires during that
            // call.
            _isRow = true;
            ApplicationCommands.Copy.Execute(null, this);
        }


        private void CopyCell(object sender, ExecutedRoutedEventArgs e) {
            _isRow = false;
            ApplicationCommands.Copy.Execute(null, this);
        }

        private void CanCopyCell(object sender, CanExecuteRoutedEventArgs e) {
            e.CanExecute = true;
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e) {
            DataGridRow dataGridRow = VisualTreeHelper.FindParent<DataGridRow>(e.OriginalSource as DependencyObject);

            if (dataGridRow != null && e.ChangedButton == MouseButton.Left) {
                // A left press anywhere in a row toggles that row's selection and is marked handled,
                // so the grid's own click selection does not run for row clicks; the pressed cell
                // becomes CurrentCell, which a later cell copy reads. The right button goes on to
                // OnMouseRightButtonDown.
                dataGridRow.IsSelected = !dataGridRow.IsSelected;
                DataGridCell dataGridCell = VisualTreeHelper.FindParent<DataGridCell>(e.OriginalSource as DependencyObject);
                if(dataGridCell != null) CurrentCell = new DataGridCellInfo(dataGridCell.DataContext, dataGridCell.Column);
                e.Handled = true;
            } else {
                base.OnPreviewMouseDown(e);
            }
        }

        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) {
            base.OnMouseRightButtonDown(e);
            DataGridRow dataGridRow = VisualTreeHelper.FindParent<DataGridRow>(e.OriginalSource as DependencyObject);
            DataGridCell dataGridCell = VisualTreeHelper.FindParent<DataGridCell>(e.OriginalSource as DependencyObject);

            // In Single mode the clicked row replaces the selection, and otherwise it is added to
            // it; in both modes the clicked cell becomes CurrentCell, which a later cell copy
            // reads.
            if (SelectionMode == DataGridSelectionMode.Single) {
                if(dataGridRow != null) SelectedItem = dataGridRow.DataContext;
                if(dataGridCell != null) CurrentCell = new DataGridCellInfo(dataGridCell.DataContext, dataGridCell.Column);
            } else {
                if(dataGridRow != null) dataGridRow.IsSelected = true;
                if(dataGridCell != null) CurrentCell = new DataGridCellInfo(dataGridCell.DataContext, dataGridCell.Column);
            }
        }
    }
}
