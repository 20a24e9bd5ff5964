using Blazored.LocalStorage;
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace raltebex.Client.Services
{
    //service d'accès bas niveau à l'API du navigateur. ici,c'est le clipboard
    public class ClipboardService
    {
        private readonly IJSRuntime _jsRuntime;

        public ClipboardService(IJSRuntime jsRuntime)
        {
            _jsRuntime = jsRuntime;
        }

        /// <summary>
        /// Completes when the browser's writeText promise settles; a rejection comes back here as a
        /// JS exception.
        /// </summary>
        public ValueTask WriteTextAsync(string text)
        {
            return _jsRuntime.InvokeVoidAsync("navigator.clipboard.writeText", text);
        }
    }
}
