/*
 * Builds the ordered list of result-and-caption pairs for a custom message box from a WinForms
 * button set. Create first picks the results for the set, then takes each caption by position from
 * the given texts, falling back to DefaultText wherever the texts do not reach.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Seldanor.View.GUI.Dialogs;
using Seldanor.View.Language;

namespace Seldanor.View.GUI.Utilities.CustomMessageBox
{
    /// <summary>
    /// The buttons of a custom message box for a WinForms button set: the result each gives and its
    /// text, taken from the given texts in order where they are given.
    /// </summary>
    public static class MessageBoxButtonSet
    {
        public static List<KeyValuePair<CustomDialogResult, string>> Create(MessageBoxButtons buttons, string[] texts)
        {
            CustomDialogResult[] results;
            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                    results = new[] { CustomDialogResult.Yes, CustomDialogResult.No };
                    break;
                case MessageBoxButtons.YesNoCancel:
                    results = new[] { CustomDialogResult.Yes, CustomDialogResult.No, CustomDialogResult.Cancel };
                    break;
                // Any other button set, such as OKCancel or RetryCancel, yields a single OK
                // button.
                default:
                    results = new[] { CustomDialogResult.OK };
                    break;
            }

            var list = new List<KeyValuePair<CustomDialogResult, string>>();
            for (var i = 0; i < results.Length; i++)
            {
                // Texts match by index: for YesNoCancel with texts {"Save", "Discard"}, Cancel
                // gets its default caption. A null array gives all defaults, and extra texts are
                // ignored.
                var text = texts != null && i < texts.Length ? texts[i] : DefaultText(results[i]);
                list.Add(new KeyValuePair<CustomDialogResult, string>(results[i], text));
            }
            return list;
        }

        private static string DefaultText(CustomDialogResult result)
        {
            switch (result)
            {
                case CustomDialogResult.Cancel:
                    // Only Cancel uses the localized string; the other captions are fixed English
                    // text.
                    return Strings.Button_Cancel;
                case CustomDialogResult.Yes:
                    return "Yes";
                case CustomDialogResult.No:
                    return "No";
                default:
                    return "OK";
            }
        }
    }
}
