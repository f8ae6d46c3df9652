/*
 * An empty view model that has only BaseViewModel's change notification.
 */
namespace Welriza.PRINETRA.WPF.ViewModels
{
    public class LoginViewModel : BaseViewModel
    {
    }
}
