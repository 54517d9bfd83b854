// Stands in for what Android does on the desktop when the app's launcher icon is tapped: it
// creates the launcher activity and calls its OnCreate (through PerformCreate), which builds and
// runs the game. The device has the app store, which opens `market` links.
static class Program
{
    static void Main()
    {
        var activity = new Toy_Blast.Activity1();
        activity.PackageManager.InstalledSchemes.Add("market");
        activity.PerformCreate(null);
    }
}
