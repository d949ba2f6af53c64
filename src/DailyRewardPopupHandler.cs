/*
 * Runs a daily check-in track. Each slot in daily stands for one day since REWARD_START. Each
 * day's outcome is kept in PlayerPrefs as REWARD_ plus the day number, and the current day pays
 * coins through PriveLio.Wallet.Gain. OnEnterPopup picks a status for each slot and passes it to
 * SetDailyRewardUI. That method draws missed and claimed slots at once and starts the
 * CoDailyReward coroutine for the slot claimed on this entry.
 */
using PriveLio;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using System;
using System.Collections;
using UnityEngine;

public class DailyRewardPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    /// <summary>
    /// FUTURE is used here for a missed (FAIL) slot, drawn as a closed gift. PAST is a slot claimed
    /// on an earlier entry. TODAY is the slot claimed now, which is animated.
    /// </summary>
    private enum STATUS { PAST, TODAY, FUTURE };
    /// <summary>
    /// One slot per day, indexed by days since REWARD_START. Each slot needs children named Check,
    /// Gift, Gift_Opened, Coin (with Icon and Count), New, Text, Bg and Dust. They are found by
    /// name, so a missing child throws when .gameObject is read.
    /// </summary>
    public GameObject[] daily;
    /// <summary>
    /// Hidden on every entry and switched on only when the gift opens in CoDailyReward.
    /// </summary>
    public GameObject coloredPapaer;
    public GameObject confirmButton;
    
    public GameObject desc1, desc2;
    public void DoDataExchange()
    {

    }

    public void OnEnterPopup(object param)
    {
        PlayerPrefs.SetString("REWARD_CHECK", "OK");
        PlayerPrefs.Save();
        
        // REWARD_TIME stays "NONE" until the first entry, and each later claim overwrites it with
        // the claim time.
        string startTime = PlayerPrefs.GetString("REWARD_START", "NONE");
        string rewardTime = PlayerPrefs.GetString("REWARD_TIME", "NONE");

        coloredPapaer.SetActive(false);

        //처음
        if (rewardTime.Equals("NONE"))
        {

            // Copying the start into REWARD_TIME sends later entries to the elapsed-days branch
            // instead of back here.
            PlayerPrefs.SetString("REWARD_TIME", startTime);
            PlayerPrefs.Save();

            PlayerPrefs.SetString("REWARD_0", "REWARD");
            PlayerPrefs.Save();
            SetDailyRewardUI(0, STATUS.TODAY);

            int reward = GetRewardCoin(0);
            PriveLio.Wallet.Gain("coin", reward, "daily");
        }
        else
        {
            

            // Days elapsed since the start. For example, a start three days and a few hours ago
            // gives elapsed.Days = 3, so slots 0 to 3 are walked.
            TimeSpan elapsed = DateTime.Now - DateTime.Parse(startTime);
            // The loop stops at the last of the seven slots when elapsed.Days is 7 or more.
            for (int i = 0; i < elapsed.Days + 1 && i < daily.Length; ++i)
            {
                //데이터 없음
                if (PlayerPrefs.GetString("REWARD_" + i, "NONE").Equals("NONE"))
                {
                    //체크인
                    if (i == elapsed.Days)
                    {
                        // Reached only when slot i is today and has no record. For example, with a
                        // start two days and some hours ago and no records, slots 0 and 1 become
                        // FAIL and slot 2 becomes REWARD and pays 150 coins. Because REWARD is
                        // stored, a reopen on the same day draws PAST and pays nothing.
                        PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.ToString());
                        PlayerPrefs.SetString("REWARD_" + i, "REWARD");
                        PlayerPrefs.Save();
                        SetDailyRewardUI(i, STATUS.TODAY);
                        int reward = GetRewardCoin(i);
                        PriveLio.Wallet.Gain("coin", reward, "daily");
                    }
                    //실패
                    else
                    {
                        // A past day with no record was missed. Storing FAIL makes later entries
                        // draw it the same way through the stored-data branch.
                        SetDailyRewardUI(i, STATUS.FUTURE);
                        PlayerPrefs.SetString("REWARD_" + i, "FAIL");
                        PlayerPrefs.Save();
                    }
                }
                //데이터 있음
                else
                {
                    // The slot already has a value, so the FAIL default is not used. Any stored
                    // value other than FAIL is drawn as claimed.
                    string check = PlayerPrefs.GetString("REWARD_" + i, "FAIL");
                    //실패
                    if (check.Equals("FAIL"))
                    {
                        SetDailyRewardUI(i, STATUS.FUTURE);
                    }
                    //받음
                    else
                    {
                        SetDailyRewardUI(i, STATUS.PAST);
                    }
                    
                }
            }
        }
    }
    /// <summary>
    /// Day d in 0 to 6 pays 50 * (d + 1), so day 3 gives 200 and day 6 gives 350. Any other value,
    /// negatives included, gives 0.
    /// </summary>
    public static int GetRewardCoin(int day)
    {
        int reward = 0;
        switch (day)
        {
            case 0:
                reward = 50;
                break;
            case 1:
                reward = 100;
                break;
            case 2:
                reward = 150;
                break;
            case 3:
                reward = 200;
                break;
            case 4:
                reward = 250;
                break;
            case 5:
                reward = 300;
                break;
            case 6:
                reward = 350;
                break;
        }
        return reward;
    }
    
    /// <summary>
    /// TODAY only starts the coroutine and returns at once. FUTURE and PAST set each child's
    /// visibility and colour directly. Slots the caller never reaches keep their scene look.
    /// </summary>
    private void SetDailyRewardUI(int index, STATUS status)
    {
        if (status == STATUS.TODAY)
        {
            StartCoroutine(CoDailyReward(index));
        }
        else if (status == STATUS.FUTURE)
        {
            daily[index].transform.Find("Check").gameObject.SetActive(false);
            daily[index].transform.Find("Gift_Opened").gameObject.SetActive(false);
            daily[index].transform.Find("Coin").gameObject.SetActive(false);
            daily[index].transform.Find("New").gameObject.SetActive(false);
            daily[index].transform.Find("Gift").gameObject.SetActive(true);
            daily[index].transform.Find("Text").gameObject.SetActive(true);
            daily[index].transform.Find("Text").gameObject.GetComponent<tk2dTextMesh>().color = new Color(1f, 1f, 1f, 1f);
            daily[index].transform.Find("Bg").gameObject.SetActive(true);
            daily[index].transform.Find("Bg").gameObject.GetComponent<tk2dSprite>().color = new Color(43f / 255f, 48f / 255f, 63f / 255f, 1f);
        }
        else if (status == STATUS.PAST)
        {
            daily[index].transform.Find("Gift_Opened").gameObject.SetActive(false);
            daily[index].transform.Find("Gift").gameObject.SetActive(false);
            daily[index].transform.Find("New").gameObject.SetActive(false);
            daily[index].transform.Find("Check").gameObject.SetActive(true);
            daily[index].transform.Find("Coin").gameObject.SetActive(true);
            GameObject coinObj = daily[index].transform.Find("Coin").gameObject;
            coinObj.SetActive(true);

            tk2dSprite coinSprite = coinObj.transform.Find("Icon").GetComponent<tk2dSprite>();
            Color c = coinSprite.color;
            // Claimed coins are dimmed to alpha 43/255, about 0.17. This is the same value
            // CoDailyReward ends on, so an earlier claim matches one just animated.
            c.a = 43f / 255f;
            coinSprite.color = c;

            daily[index].transform.Find("Text").gameObject.SetActive(true);
            daily[index].transform.Find("Text").gameObject.GetComponent<tk2dTextMesh>().color = new Color(126f / 255f, 139f / 255f, 194f / 255f, 1f);
            daily[index].transform.Find("Bg").gameObject.SetActive(true);
            daily[index].transform.Find("Bg").gameObject.GetComponent<tk2dSprite>().color = new Color(28f / 255f, 32f / 255f, 44f / 255f, 1f);
        }
    }

    /// <summary>
    /// Plays the claim as a timed sequence: wait out the popup's PopupAnimation.ShowDuration, swap
    /// Text for New, squash the gift, open it with sound, pop in the coin and its count, then
    /// settle into the PAST look and show confirmButton. It needs a PopupAnimation on the same
    /// object, and callback runs last when given.
    /// </summary>
    private IEnumerator CoDailyReward(int index, Action callback = null)
    {
        confirmButton.SetActive(false);

        daily[index].transform.Find("Text").gameObject.SetActive(true);
        daily[index].transform.Find("New").gameObject.SetActive(false);
        daily[index].transform.Find("Dust").gameObject.SetActive(false);
        daily[index].transform.Find("Bg").gameObject.SetActive(true);
        
        yield return new WaitForSeconds(GetComponent<PopupAnimation>().ShowDuration);
        daily[index].transform.Find("New").gameObject.FadeInRecursively(0.5f);
        daily[index].transform.Find("Text").gameObject.FadeOutRecursively(0.5f);

        yield return new WaitForSeconds(0.3f);
        GameObject gift = daily[index].transform.Find("Gift").gameObject;
        EaseType easeType = EaseType.EaseInOutCubic;
        // X scale goes to 1.1 over 0.3 s. Y heads toward 0.8 starting 0.1 s later, and when that
        // tween ends the scale returns to (1, 1, 1) over another 0.3 s.
        TweenParms parmsX = new TweenParms().Prop("localScale", new PlugVector3X(1.1f, easeType, false));
        HOTween.To(gift.transform, 0.3f, parmsX);

        yield return new WaitForSeconds(0.1f);
        TweenParms parmsY = new TweenParms().Prop("localScale", new PlugVector3Y(0.8f, easeType, false));
        parmsY.OnComplete(new TweenDelegate.TweenCallback(() =>
        {
            HOTween.To(gift.transform, 0.3f, "localScale", Vector3.one * 1.0f);
        }));
        HOTween.To(gift.transform, 0.3f, parmsY);


        yield return new WaitForSeconds(0.7f);
        BMSoundHelper.Play("giftbox_open");

        coloredPapaer.SetActive(true);
        daily[index].transform.Find("Dust").gameObject.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        BMSoundHelper.Play("giftbox_reward");
        
        gift.FadeOut(0.5f);
        daily[index].transform.Find("Gift_Opened").gameObject.FadeIn(0.5f);

        yield return new WaitForSeconds(0.4f);

        //REWARD
        GameObject coinObj = daily[index].transform.Find("Coin").gameObject;
        coinObj.SetActive(true);
        // Zero scale lets Popup grow the coin from nothing. The icon gets full alpha for the
        // reveal and is dimmed again at the end.
        coinObj.transform.localScale = Vector3.zero;
        tk2dSprite coinSprite = coinObj.transform.Find("Icon").GetComponent<tk2dSprite>();
        coinSprite.scale = Vector3.one;
        Color c = coinSprite.color;
        c.a = 1f;
        coinSprite.color = c;

        GameObject coinCount = coinObj.transform.Find("Count").gameObject;
        coinCount.SetActive(false);

        coinObj.Popup(0.5f);
        yield return new WaitForSeconds(0.1f);
        daily[index].transform.Find("Gift_Opened").gameObject.FadeOut(0.5f);
        yield return new WaitForSeconds(0.4f);
        coinCount.SetActive(true);
        coinCount.transform.Find("Bg").gameObject.PopupFadeIn(0.5f);
        coinCount.transform.Find("Text").gameObject.PopupFadeIn(0.5f);

        yield return new WaitForSeconds(0.5f);
        daily[index].transform.Find("Bg").gameObject.FadeOutRecursively(0.5f);
        daily[index].transform.Find("Check").gameObject.FadeIn(0.5f);
        yield return new WaitForSeconds(0.5f);
        // Bg has just faded out, so setting the claimed colour at alpha 0 and fading in ends on
        // the colour a PAST draw uses.
        daily[index].transform.Find("Bg").gameObject.GetComponent<tk2dSprite>().color = new Color(28f / 255f, 32f / 255f, 44f / 255f, 0f);
        daily[index].transform.Find("Bg").gameObject.FadeInRecursively(0.5f);
        c = coinSprite.color;
        c.a = 43f / 255f;
        coinSprite.gameObject.FadeInRecursively(0.5f, c.a);


        yield return new WaitForSeconds(0.2f);
        desc1.gameObject.Blink(0.5f);
        desc2.gameObject.Blink(0.5f);
        confirmButton.SetActive(true);

        if (callback != null)
        {
            callback.Invoke();
        }
    }

    public void OnLeavePopup()
    {

    }

    /// <summary>
    /// Both close handlers play the button sound and close this popup by its scene name.
    /// </summary>
    void OnClosePopup()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("DailyRewardPopup");
    }

    void OnEscape()
    {
        BMSoundHelper.Play("button");
        Scene.ClosePopup("DailyRewardPopup");
    }
}
