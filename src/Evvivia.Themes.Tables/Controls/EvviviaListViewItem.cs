/*
 * A ListViewItem that remembers the text of the ICopyable control last pressed inside it, which
 * the cell copy command of EvviviaListView reads. Each left or right mouse press sets
 * SelectedCellText from the pressed control or clears it to null, so the value always reflects the
 * latest press.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Evvivia.Models.Sniff.Interfaces;

namespace Evvivia.Themes.Tables.Controls {
    public class EvviviaListViewItem : ListViewItem {
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(EvviviaListViewItem),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Null by default and after any press that did not land directly on an ICopyable.
        /// </summary>
        public static readonly DependencyProperty SelectedCellTextProperty =
            DependencyProperty.Register(
                "SelectedCellText",
                typeof(string),
                typeof(EvviviaListViewItem),
                new PropertyMetadata(default(string)));

        /// <summary>
        /// Gets or sets a the <see cref="CornerRadius"/> of edges.
        /// </summary>
        public CornerRadius CornerRadius {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets the text of a selected <see cref="ICopyable"/>. <see langword="null"/> if not selected.
        /// </summary>
        public string SelectedCellText {
            get => (string)GetValue(SelectedCellTextProperty);
            set => SetValue(SelectedCellTextProperty, value);
        }

        /// <summary>
        /// Sets <see cref="SelectedCellText"/> when left clicked on an <see cref="ICopyable"/> type column.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e) {
            // Base selection handling runs first; then the press's original source, the innermost
            // element hit, decides the text.
            base.OnMouseLeftButtonDown(e);
            if (e.OriginalSource is ICopyable copyable) {
                SelectedCellText = copyable.CopyableText;
            } else {
                SelectedCellText = null;
            }
        }

        /// <summary>
        /// Sets <see cref="SelectedCellText"/> when right clicked on an <see cref="ICopyable"/> type column.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e) {
            // Base handling, which can change the selection, runs only for an unselected row, so
            // right-clicking inside an existing selection leaves that selection as it is.
            if (IsSelected == false) {
                base.OnMouseRightButtonDown(e);
            }

            // Follows the same rule as the left button, even when base handling was skipped.
            if (e.OriginalSource is ICopyable copyable) {
                SelectedCellText = copyable.CopyableText;
            } else {
                SelectedCellText = null;
            }
        }
    }
}
