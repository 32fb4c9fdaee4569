/*
 * Holds a text for binding and offers a command that copies that text to the system clipboard
 * through a relay command.
 */
namespace Seldanor.View.GUI.ViewModels
{
    using System.Windows;
    using System.Windows.Input;

    using Seldanor.View.GUI.Utilities;

    public class AnnotationViewModel : ViewModelBase
    {
        public string ContentText { get; set; }

        public ICommand Copy { get; set; }

        public AnnotationViewModel()
        {
            Copy = new RelayCommand(CopyExecuted);
        }

        private void CopyExecuted(object o)
        {
            Clipboard.SetText(ContentText);
        }
    }
}
