// The home-screen button as an app that wants it would use it (nothing in the game places it): start the
// service stand-in on 127.0.0.1, place a TBHomeScreenButton, point it at the service and call Show().
using System;
using UnityEngine;

namespace Example;

public sealed class HomeScreenExample : IDisposable
{
    HomeScreenService service;
    TBHomeScreenButton button;

    /// <summary>show: place the button (once) and show it; hide: hide it; lock: the service asks for the parental
    /// gate; broken: the service answers with something that is not JSON (before the first show).</summary>
    public void Run(string what)
    {
        if (service == null)
        {
            service = new HomeScreenService();
            service.Start();
            Debug.Log("home-screen service stand-in at " + service.BaseURL);
        }
        switch (what)
        {
            case "lock": service.Configuration["showParentalLock"] = true; break;
            case "broken": service.RawResponse = "<html>503 Service Unavailable</html>"; break;
            case "hide": TBHomeScreenButton.Hide(); return;
            case "show": break;
            default: throw new FormatException("homescreen show|hide|lock|broken");
        }
        if (button == null)
        {
            button = new GameObject("HomeScreenButton").AddComponent<TBHomeScreenButton>();
            button.HomeScreenButtonServiceBaseURL = service.BaseURL;
        }
        TBHomeScreenButton.Show();
    }

    public void Dispose() => service?.Stop();
}
