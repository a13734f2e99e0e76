/*
 * Windows Forms members of newer .NET that the modules use and .NET Framework 4.8 lacks, supplied
 * as C# 14 extension members so the modules' lines stay as written.
 */
using System.Runtime.CompilerServices;

namespace System.Windows.Forms
{
    internal static class WindowsFormsExtensions
    {
        private static readonly ConditionalWeakTable<TextBox, string> Placeholders = new();

        extension(TextBox textBox)
        {
            /// <summary>Kept with the text box; .NET Framework's TextBox has no cue text to draw it.</summary>
            public string PlaceholderText
            {
                get => Placeholders.TryGetValue(textBox, out var text) ? text : string.Empty;
                set
                {
                    Placeholders.Remove(textBox);
                    Placeholders.Add(textBox, value ?? string.Empty);
                }
            }
        }

        extension(FolderBrowserDialog dialog)
        {
            /// <summary>.NET Framework's dialog always shows the description inside itself, so this has no effect.</summary>
            public bool UseDescriptionForTitle
            {
                get => false;
                set { }
            }

            /// <summary>The folder the dialog opens in, which .NET Framework takes from SelectedPath.</summary>
            public string InitialDirectory
            {
                get => dialog.SelectedPath;
                set => dialog.SelectedPath = value;
            }
        }
    }
}
