// Stand-ins for the outside code that the scripts call besides Unity: the touch-control input
// plug-in (CFInput), the on-screen message plug-in (ScoreFlash), the in-app purchase store
// (SIS.DBManager) and the ad service (ChartboostSDK). They print what they would show.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SIS
{
    // Billing stand-in: every id is unpaid unless a test's own call adds it to purchased.
    public class DBManager : MonoBehaviour
    {
        public static HashSet<string> purchased = new HashSet<string>();
        public static DBManager GetInstance() => GameObject.scene.Select(o => o.GetComponent<DBManager>()).FirstOrDefault(d => d);
        public static bool isPurchased(string id) => purchased.Contains(id);
    }
}

namespace ChartboostSDK
{
    public enum CBLocation
    {
        Default
    }

    public static class Chartboost
    {
        public static void showInterstitial(CBLocation location) => Console.WriteLine("Chartboost: interstitial shown at " + location);
    }
}

// Hands the touch controls on to the keyboard and buttons of Input.
public static class CFInput
{
    public static bool GetKeyDown(KeyCode key) => Input.GetKeyDown(key);
    public static bool GetButton(string name) => Input.GetButton(name);
}

public static class ScoreFlash
{
    public static void Push(object message) => Console.WriteLine("ScoreFlash: " + message);
}
