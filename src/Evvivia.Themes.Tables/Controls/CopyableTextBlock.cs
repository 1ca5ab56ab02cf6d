/*
 * A TextBlock carrying a separate CopyableText string, exposed through ICopyable, which the list
 * view reads when copying rows or clicked cells.
 */
using System.Windows;
using System.Windows.Controls;
using Evvivia.Models.Sniff.Interfaces;

namespace Evvivia.Themes.Tables.Controls
{
    public class CopyableTextBlock : TextBlock, ICopyable
    {
        public static readonly DependencyProperty CopyableTextProperty =
            DependencyProperty.Register(
                "CopyableText", 
                typeof(string), 
                typeof(CopyableTextBlock), 
                new PropertyMetadata(default(string)));

        /// <summary>
        /// Kept apart from Text, so the copied string can differ from what is shown; null until
        /// set.
        /// </summary>
        public string CopyableText
        {
            get => (string)GetValue(CopyableTextProperty);
            set => SetValue(CopyableTextProperty, value);
        }
    }
}
