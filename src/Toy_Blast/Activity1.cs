using Android.App;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework;
using Penguin_Rescue;

namespace Toy_Blast
{
    /// <summary>
    /// The launcher activity: creates the game, sets its view as content and runs it.
    /// </summary>
    public class Activity1 : AndroidGameActivity
    {
        public static Activity1 _instance;
        internal ScreenManager game;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _instance = this;
            game = new ScreenManager(this);
            SetContentView((View)game.Services.GetService(typeof(View)));
            game.Run();
        }
    }
}
