// Stand-in for the app's job-management back end (IFSAuth and IFSJobManagement behind
// /MagicXPI/MgWebRequester.dll). Usage: dotnet run -- [data.json] --urls http://127.0.0.1:5080
//
// Users in the default data.json (user / password: top-level accounts; user permissions):
//   solo   / solo123   : 1001 "Harbor View Tower" (CJ) only -> straight to the menu; every permission
//                       (BOM, BOM release, VAS, VAS release, VAS cart): VAS posts "Release".
//   multi  / multi123  : 2000 "Northwind Builders" (C -> CJ 2001, CJ 2002) and 3000 "Pat Lee" (E ->
//                       C 2000, C 4000 -> CJ 4001 "Lakeside Marina", no ship-tos); BOM and VAS and
//                       VAS cart but no BOM or VAS release: VAS posts "Submit".
//   viewer / viewer123 : 1001 only, no BOM/VAS permission at all (buttons disabled).
// Version summary kept for the app name "Project Management" (builds 1, cutoff 1).
namespace Mellavio.Server;

public static class Program
{
    public static void Main(string[] args)
    {
        string? url = null, dataFile = null;
        for (int i = 0; i < args.Length; i++)
        {
            var a = args[i];
            if (a == "--urls" && i + 1 < args.Length) url = args[++i];
            else if (a.StartsWith("--urls=")) url = a["--urls=".Length..];
            else if (a.StartsWith("--")) { if (!a.Contains('=')) i++; }
            else dataFile ??= a;
        }
        ServerApp.Build(dataFile, url).Run();
    }
}
