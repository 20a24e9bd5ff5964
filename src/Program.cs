using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using raltebex.Client;
using raltebex.Client.Services;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");

// HttpClient à l'adresse de l'appli, un seul Commun pour l'appli, un QueryHelper neuf à chaque injection
builder.Services.AddScoped(sp => new HttpClient { BaseAddress = new Uri(builder.HostEnvironment.BaseAddress) });
builder.Services.AddSingleton<Commun>();
builder.Services.AddTransient<QueryHelper>();
builder.Services.AddScoped<ClipboardService>();
builder.Services.AddBlazoredLocalStorage();

await builder.Build().RunAsync();
