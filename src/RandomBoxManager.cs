/*
 * Shows a random box on a timer, using static state only. Init applies the daily reset and starts
 * a coroutine that adds frame time while no popup is open. After 150 seconds the box is shown
 * once: it needs a playable video ad and fewer than 15 boxes seen, and it slides in, waits and
 * slides out. Every outcome, shown or refused, calls ResetTime, which restarts the 150-second
 * count and clears the showing flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio;

public class RandomBoxManager : MonoBehaviour {

    /// <summary>
    /// Measured in seconds of accumulated Time.deltaTime, excluding time spent with a popup open.
    /// </summary>
    private const float ACTIVATION_TIME = 150;

    private static bool isTimerActive = true;
    public static bool IsTimerActive
    {
        get { return isTimerActive; }
    }

    private static GameObject randomBox;
    /// <summary>
    /// Guards against starting a second show while elapsedTime stays at or above the threshold.
    /// Only ResetTime clears it.
    /// </summary>
    private static bool isShowing;
    private static float elapsedTime;

    public static void Init(GameObject box)
    {
        ResetRandomBoxRestrictions();

        isShowing = false;

        randomBox = box;
        elapsedTime = 0;

        TaskManager.StartCoroutine(CoActivateTimer());
    }

    public static void ResetTime()
    {
        isShowing = false;
        elapsedTime = 0;
    }

    public static void StopTimer()
    {
        isTimerActive = false;
    }

    public static void ShowRandomBox()
    {
        // No box is shown, or counted, unless a video ad can play; else the 150s wait starts again.
        if (PriveLio.Context.AdManager.IsPossibleToShowVideo() == false)
        {
            ResetTime();
            return;
        }

        // Daily cap: once the stored count reaches 15, the box is refused until
        // ResetRandomBoxRestrictions zeroes the count.
        if (PlayerPrefs.GetInt("RANDOM_BOXES_SEEN") >= 15)
        {
            ResetTime();
            return;
        }

        // The count is raised before the animation starts, so a box counts as seen as soon as it
        // is shown.
        PlayerPrefs.SetInt("RANDOM_BOXES_SEEN", PlayerPrefs.GetInt("RANDOM_BOXES_SEEN") + 1);
        Debug.Log(PlayerPrefs.GetInt("RANDOM_BOXES_SEEN"));

        TaskManager.StartCoroutine(CoBoxAnimation());
    }

    private static IEnumerator CoBoxAnimation()
    {
        var sendBox = new TweenParms().Prop("localPosition", new Vector3(-4.8f, 7, randomBox.transform.position.z));
        var retrieveBox = new TweenParms().Prop("localPosition", new Vector3(-9, 7, randomBox.transform.position.z));

        randomBox.SetActive(true);
        HOTween.To(randomBox.transform, 0.5f, sendBox);

        // The 5.5-second wait covers the 0.5-second slide-in plus about 5 seconds on screen; the
        // slide back to x = -9 then takes the next 0.5 seconds.
        yield return new WaitForSeconds(5.5f);

        HOTween.To(randomBox.transform, 0.5f, retrieveBox);

        yield return new WaitForSeconds(0.5f);

        randomBox.SetActive(false);

        ResetTime();
    }

    private static IEnumerator CoActivateTimer()
    {
        // Init sets this to true, so a timer stopped by StopTimer runs again only after a new
        // Init.
        isTimerActive = true;
        while (true)
        {
            if (isTimerActive == false)
                yield break;

            // While a popup is open the loop only waits a frame, so no time is added.
            if (Scene.IsPopupOpen())
            {
                yield return new WaitForEndOfFrame();
                continue;
            }

            elapsedTime += Time.deltaTime;

            if (elapsedTime >= ACTIVATION_TIME)
            {
                if (isShowing == false)
                {
                    isShowing = true;

                    ShowRandomBox();
                }
            }

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// The count resets only after at least a full 24 hours since the stored time, and the time is
    /// rewritten only then, or on the first start.
    /// </summary>
    private static void ResetRandomBoxRestrictions()
    {
        // The first run falls back to the current time, making the difference about zero. The date
        // is stored and parsed with DateTime's default string format.
        string finalSeenTime = PlayerPrefs.GetString("RANDOM_BOX_FINAL_DATE", System.DateTime.Now.ToString());
        Debug.Log(finalSeenTime);

        var sinceFinalSeen = System.DateTime.Now - System.DateTime.Parse(finalSeenTime);

        // Days counts whole days, so 23h59m gives 0 and no reset, while 24h or more gives a reset.
        if (sinceFinalSeen.Days > 0)
            PlayerPrefs.SetInt("RANDOM_BOXES_SEEN", 0);

        if (sinceFinalSeen.Days > 0 || !PlayerPrefs.HasKey("RANDOM_BOX_FINAL_DATE"))
            PlayerPrefs.SetString("RANDOM_BOX_FINAL_DATE", System.DateTime.Now.ToString());
    }
}
