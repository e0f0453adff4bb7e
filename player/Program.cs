// The start: does the engine's part (screen, scenes, frame loop, a finger) and runs the game from
// its first scene, "Logo", until the village ("SLG") is reached or maxFrames pass. Prints each
// scene change; the game's log goes to the console as it logs. Starts the game server stand-in in
// process unless GAME_SERVER_URL names one. In the village it runs until the chat has had its
// first try (SLGgameManager arms ChatRoom's timer for 17 s) and says whether it connected.
// Exit code 0 when the village was reached.
using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Player
{
    public static class Program
    {
        const int maxFrames = 3000;
        // Frames the village runs before the program ends: 20 s of game time, past the chat's
        // first connect at 17 s.
        const int villageFrames = 600;

        // The phone: its screen (landscape), its side of the sign-in, and the game's scenes.
        public static void setUp()
        {
            Screen.width = 1280;
            Screen.height = 720;
            Screen.dpi = 320f;
            Phone.install();
            Scenes.register();
        }

        public static int Main()
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
            {
                string port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
                string url = GameServer.Server.start(string.IsNullOrEmpty(port) ? 0 : int.Parse(port));
                // The game's first server (GlobalSettings.proxy) is this one.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
                Console.WriteLine("player: game server stand-in at " + url);
            }

            setUp();
            SceneManager.LoadScene("Logo");
            Finger finger = new Finger();
            Stopwatch clock = Stopwatch.StartNew();
            string scene = null;
            int villageFrame = -1, frames = 0;
            for (int frame = 1; frame <= maxFrames; frame++)
            {
                Engine.runFrame();
                frames = frame;
                string now = SceneManager.GetActiveScene().name;
                if (now != scene)
                {
                    scene = now;
                    Console.WriteLine("player: scene " + scene + " (frame " + frame + ", " + Time.time.ToString("0.0") + " s game time)");
                    if (scene == "SLG") villageFrame = frame;
                }
                if (villageFrame > 0 && frame - villageFrame >= villageFrames) break;
                finger.look(scene);
                // Requests time out after 29 s of frame time: frames leave the server time to answer.
                Thread.Sleep(5);
            }
            Console.WriteLine("player: " + (villageFrame > 0 ? "reached the village and ran " + (frames - villageFrame) + " frames there" : "did not reach the village")
                + " in " + clock.Elapsed.TotalSeconds.ToString("0.0") + " s; " + Engine.scriptExceptions.Count + " script exceptions");
            if (villageFrame > 0)
            {
                ChatRoom chat = DatabaseManager.getRuntime().chatRoom;
                Console.WriteLine("player: chat " + (chat.isConnected ? "connected to " : "did not connect to ") + chat.server + ":" + chat.port);
            }
            Engine.quit();
            return villageFrame > 0 ? 0 : 1;
        }
    }

    // The player's finger: taps what the title page asks for, as a player looking at the screen
    // would (through the game's Raycaster): the start button, then the recommended country and its
    // confirm button when a new member is asked for a country.
    public class Finger
    {
        int wait;
        bool confirmed;

        public void look(string scene)
        {
            if (wait > 0) { wait--; return; }
            if (scene != "Title") return;
            TitlePage page = UnityEngine.Object.FindObjectOfType<TitlePage>();
            if (page == null) return;
            if (!page.startClick.isHiding())
            {
                Console.WriteLine("player: taps the title to start");
                tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
                return;
            }
            SelectCountryPanel panel = page.countryPanel;
            if (confirmed || panel.transform.localPosition != Vector3.zero) return;
            int country = panel.recomandCountry;
            UIButton confirm = country == 1 ? panel.comfirm1 : country == 2 ? panel.comfirm2 : panel.comfirm3;
            UIIcon logo = country == 1 ? panel.countryLogo1 : country == 2 ? panel.countryLogo2 : panel.countryLogo3;
            if (confirm.collider2D.enabled)
            {
                Console.WriteLine("player: confirms country " + country);
                tap(confirm.transform.position);
                confirmed = true;
            }
            else
            {
                // Tapping the chosen country again while it slides is ignored by the panel.
                Console.WriteLine("player: picks the recommended country, " + country);
                tap(logo.transform.position);
            }
        }

        void tap(Vector3 world)
        {
            tap((Vector2)Camera.main.WorldToScreenPoint(world));
        }

        void tap(Vector2 screen)
        {
            Input.press(screen);
            Input.release();
            wait = 30;
        }
    }
}
