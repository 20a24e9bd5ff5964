// Remplaçant (stand-in) de login.microsoftonline.com, graph.microsoft.com et api.onedrive.com.
// Usage : dotnet run --project stubs/onedrive -- --port 5443
using raltebex.Stubs.Onedrive;

int port = 5443;
int i = Array.IndexOf(args, "--port");
if (i >= 0) port = int.Parse(args[i + 1]);
string graines = Path.Combine(AppContext.BaseDirectory, "seed");
WebApplication app = Serveur.construire(port, graines, out string stockage);
Console.WriteLine("remplaçant OneDrive sur https://127.0.0.1:" + port + ", dossier " + stockage);
app.Run();
