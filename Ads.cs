/*
 * Shows a Chartboost interstitial when a scene loads unless "no_ads" was bought, stores the
 * "no_time" purchase as a PlayerPrefs flag, and maps keys to quitting, advancing, reloading and a
 * rate-us scene.
 */
using UnityEngine;
using ChartboostSDK;

public class Ads : MonoBehaviour {

  public static int adCount = 0;
  bool notimelimit;

  void Awake() {
    adCount += 1;
    Debug.Log("Awake: " + adCount);
    // After the increment, any count of 1 or more is reset to 0, so the adCount <= 0 checks below
    // pass.
    if (adCount >= 1) {
      adCount = 0;
    }
    if (SIS.DBManager.GetInstance()) {
      if (!SIS.DBManager.isPurchased("no_ads")) {
        if ( adCount <= 0 ) {
          Chartboost.showInterstitial(CBLocation.Default);
          Debug.Log("Ads showed");
        }
      } else {
        Debug.Log("No ads");
      }
      if (!SIS.DBManager.isPurchased("no_time")) {
        PlayerPrefs.SetInt("NoTimeLimit", 0);
        Debug.Log("Time Limit");
      } else {
        PlayerPrefs.SetInt("NoTimeLimit", 1);
        Debug.Log("No Time Limit");
      }
    } else {
      if ( adCount <= 0 ) {
        Chartboost.showInterstitial(CBLocation.Default);
        Debug.Log("No DB, Ads showed");
      }
      Debug.Log("No DBManager");
    }
  }

  public void Update() {
    if (Input.GetKeyUp(KeyCode.Escape)) {
      Application.Quit();
    }
    if (CFInput.GetKeyDown(KeyCode.Q)) {
      // Wraps to scene 0 from the second-to-last index on, keeping the last scene out of the
      // cycle; with 5 scenes, index 3 goes to 0.
      var nextLevel = Application.loadedLevel >= Application.levelCount - 2 ? 0 : Application.loadedLevel + 1;
      Application.LoadLevel(nextLevel);
    }
    if (CFInput.GetKeyDown(KeyCode.R)) {
      Application.LoadLevel(Application.loadedLevel);
    }
    if ( CFInput.GetButton("RateUs") ) {
      Application.LoadLevel(Application.levelCount - 1);
    }

  }

}
