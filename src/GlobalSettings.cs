using System;

/// <summary>
/// Build-wide settings: the client version sent to the version check, and the first server URL
/// (the version check's address), which later commands replace with the one the check answers.
/// </summary>
public static class GlobalSettings
{
    public const string version = "1.0.0";
    public const int defaultServerPort = 18080;

    /// <summary>
    /// Shows the server status overlay and debug-only menus.
    /// </summary>
    public static bool debug = false;

    /// <summary>
    /// From the setting GAME_SERVER_URL; without it, this machine at GAME_SERVER_PORT (or the
    /// default port). Always ends with '/', since command paths are appended to it.
    /// </summary>
    public static string proxy
    {
        get
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
            {
                int port;
                if (!int.TryParse(Environment.GetEnvironmentVariable("GAME_SERVER_PORT"), out port))
                    port = defaultServerPort;
                url = "http://127.0.0.1:" + port + "/";
            }
            return url.EndsWith("/") ? url : url + "/";
        }
    }

    /// <summary>
    /// Shown after the version on the title page: empty for the normal build, the server in debug.
    /// </summary>
    public static string serverHint
    {
        get { return debug ? " " + proxy : string.Empty; }
    }
}
