/*
 * Plays the try-skin spinner. On enable it restarts the looping Spine animation and runs
 * SpinCards, which marks try mode and speeds the animation up to four times over two seconds.
 * After a wait it picks the outcome: the first try ever is free, recorded in PlayerPrefs, and
 * later tries are free only when no rewarded ad is loaded. StopCards then stops the animation at a
 * per-outcome phase and starts the try game or shows the ad.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine;
using DG.Tweening;

public class TrySkin : MonoBehaviour
{
    public bool isFreeTry;
    public SkeletonGraphic ballAnim;

    bool isFirstTry;

    void Awake() {
        isFirstTry = PlayerPrefs.GetInt("isFirstTry", 1) == 1;
    }

    void OnEnable() {
        ballAnim.AnimationState.ClearTracks();
        ballAnim.AnimationState.SetAnimation(0, "animation", true);
        ballAnim.Skeleton.SetToSetupPose();
        StartCoroutine(SpinCards());
    }

    IEnumerator SpinCards() {

        GameManager.Instance.isInTryMode = true;

        yield return new WaitForSeconds(1f);

        DOTween.To(() => ballAnim.timeScale, x => ballAnim.timeScale = x, 4f, 2f);

        yield return new WaitForSeconds(4f);

        // Waits for the current track entry to complete before choosing the outcome.
        yield return new WaitUntil(() => ballAnim.AnimationState.GetCurrent(0).IsComplete);

        if(isFirstTry) {
            isFirstTry = false;
            PlayerPrefs.SetInt("isFirstTry", 0);
            isFreeTry = true;
        } else if(AdManager.Instance.IsRewardedAdLoaded()) {
            isFreeTry = false;
        } else {
            isFreeTry = true;
        }

        if(isFreeTry) {
            DOTween.To(() => ballAnim.timeScale, x => ballAnim.timeScale = x, 0.05f, 2.38f).OnComplete(() => {
                StartCoroutine(StopCards(true));
            });
        } else {
            DOTween.To(() => ballAnim.timeScale, x => ballAnim.timeScale = x, 0.05f, 2.02f).OnComplete(() => {
                StartCoroutine(StopCards(false));
            });
        }
    }

    IEnumerator StopCards(bool isFreeCard) {
        if(!isFreeCard) {
            // TrackTime modulo 1 gives the fractional second of track time; each outcome freezes
            // once it passes its own threshold.
            yield return new WaitUntil(() => ballAnim.AnimationState.GetCurrent(0).TrackTime % 1f > 0.266666680f);
        } else {
            yield return new WaitUntil(() => ballAnim.AnimationState.GetCurrent(0).TrackTime % 1f > 0.766666650f);
        }
        ballAnim.timeScale = 0f;

        yield return new WaitForSeconds(1.5f);

        if (isFreeTry) {
            AnalyticManager.SendEvent("GD_TrySkin_Free_Used");
            GameManager.Instance.TrySkinGameStarter();
        } else {
            GameManager.Instance.ShowOutOfFlowIncentivizedAd();
        }
    }
}
