/*
 * Loads an array of WeatherForecast from a static JSON file over the injected HttpClient and shows
 * it as a table, with a loading message until the data arrives.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Net.Http.Json;
using raltebex.Shared;

namespace raltebex.Client.Pages
{
    [Route("/fetchdata")]
    public class FetchData : ComponentBase
    {
        [Inject]
        private HttpClient Http { get; set; }

        /// <summary>
        /// Null until the request in OnInitializedAsync completes.
        /// </summary>
        private WeatherForecast[] forecasts;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h1>Weather forecast</h1>\r\n\r\n");
            builder.AddMarkupContent(1, "<p>This component demonstrates fetching data from the server.</p>");
            // Until the array is set the page shows only the loading message.
            if (forecasts == null)
            {
                builder.AddMarkupContent(2, "<p><em>Loading...</em></p>");
                return;
            }
            builder.OpenElement(3, "table");
            builder.AddAttribute(4, "class", "table");
            builder.AddMarkupContent(5, "<thead><tr><th>Date</th>\r\n                <th>Temp. (C)</th>\r\n                <th>Temp. (F)</th>\r\n                <th>Summary</th></tr></thead>\r\n        ");
            builder.OpenElement(6, "tbody");
            foreach (WeatherForecast forecast in forecasts)
            {
                builder.OpenElement(7, "tr");
                builder.OpenElement(8, "td");
                builder.AddContent(9, forecast.Date.ToShortDateString());
                builder.CloseElement();
                builder.AddMarkupContent(10, "\r\n                    ");
                builder.OpenElement(11, "td");
                builder.AddContent(12, forecast.TemperatureC);
                builder.CloseElement();
                builder.AddMarkupContent(13, "\r\n                    ");
                builder.OpenElement(14, "td");
                // Fahrenheit comes straight from the TemperatureF property; this page does no
                // conversion.
                builder.AddContent(15, forecast.TemperatureF);
                builder.CloseElement();
                builder.AddMarkupContent(16, "\r\n                    ");
                builder.OpenElement(17, "td");
                builder.AddContent(18, forecast.Summary);
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // The relative address resolves against the HttpClient's base address. Once the await
            // completes, the component re-renders and the table replaces the loading message. A
            // failed request throws here, and the array stays null.
            forecasts = await Http.GetFromJsonAsync<WeatherForecast[]>("sample-data/weather.json");
        }
    }
}
