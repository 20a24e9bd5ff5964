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
            // au premier lancement, à froid, une préparation peut dépasser la seconde par défaut
            DefaultWaitTimeout = TimeSpan.FromSeconds(10);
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
