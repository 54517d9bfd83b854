// Stands in for what Android does on the desktop when the app's launcher icon is tapped: it
// creates the launcher activity and calls its OnCreate (through PerformCreate), which builds and
// runs the game.
static class Program
{
    static void Main()
    {
        new Toy_Blast.Activity1().PerformCreate(null);
    }
}
