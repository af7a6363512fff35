/*
 * Exposes the LoginRequest it is given as LoginData, keeping that same instance, so edits through
 * the view model change the request itself.
 */
using Procure.Requests;

namespace Procure.ViewModels
{
    public class LoginViewModel
    {
        public LoginRequest LoginData { get; set; }

        public LoginViewModel(LoginRequest request)
        {
            LoginData = request;
        }
    }
}
