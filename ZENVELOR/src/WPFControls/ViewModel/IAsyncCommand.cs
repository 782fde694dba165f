/*
 * An ICommand that can also run as an awaitable Task, with a parameterless CanExecute.
 */
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;

namespace ZENVELOR.WPFControls.ViewModel
{
    public interface IAsyncCommand : ICommand
    {
        Task ExecuteAsync();
        bool CanExecute();

    }
}
