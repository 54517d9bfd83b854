// Stands in for MonoGame's Android Microsoft.Xna.Framework.AndroidGameActivity on the desktop:
// the activity a MonoGame game runs in; finishing it ends the game.
using Android.App;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
        public override void Finish()
        {
            base.Finish();
            game?.Exit();
        }
    }
}
