using Blazored.LocalStorage;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using raltebex.Client.Services;

namespace raltebex.Tests
{
    // les services que Program.cs enregistre, avec la petite base dans com.bd
    public abstract class Contexte : BunitContext
    {
        protected readonly Commun com = new Commun();

        protected Contexte()
        {
            JSInterop.Mode = JSRuntimeMode.Loose;
            com.bd = Donnees.petitebase();
            Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri("http://localhost/") });
            Services.AddSingleton(com);
            Services.AddTransient<QueryHelper>();
            Services.AddScoped<ClipboardService>();
            Services.AddBlazoredLocalStorage();
        }

        protected NavigationManager nav { get { return Services.GetRequiredService<NavigationManager>(); } }
    }
}
