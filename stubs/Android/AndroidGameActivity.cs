// Stands in for MonoGame's Android Microsoft.Xna.Framework.AndroidGameActivity on the desktop:
// the activity a MonoGame game runs in.
using Android.App;

namespace Microsoft.Xna.Framework
{
    public class AndroidGameActivity : Activity
    {
    }
}
