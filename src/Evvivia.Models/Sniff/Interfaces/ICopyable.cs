/*
 * A control whose text the table views copy to the clipboard.
 */
namespace Evvivia.Models.Sniff.Interfaces;

public interface ICopyable
{
    string CopyableText { get; }
}
