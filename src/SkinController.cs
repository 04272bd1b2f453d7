/*
 * Drives one skin card in the skin-selection UI. On enable, initializeSkin reads the saved lock
 * state for skinName and builds one of three views: locked (lock panel plus either one unlock
 * button or a progress counter), unlocked and equipped (larger scale, 'walk' animation), or
 * unlocked with an equip button ('idle' animation). equipSkin saves this skin as equipped and,
 * after the first initialization, calls unEquipSkin on every card in GameManager's two skin lists
 * whose name differs. As a result, only cards with the equipped name stay in the equipped view.
 * The try button follows network state through CheckInternet, and RemoveFlag hides the flag slots
 * of the Spine skeleton.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class SkinController : MonoBehaviour
{
    /// <summary>
    /// Default skins skip the saved status lookup and are always unlocked; only they toggle
    /// chooseColorPanel.
    /// </summary>
    public bool isDefaultSkin;
    public bool isLocked;
    /// <summary>
    /// The four social flags and isWatchAdSkin mark action skins: when locked, the first set flag
    /// in the order Facebook, Twitter, YouTube, Instagram, ad picks the single unlock button shown,
    /// and the same order routes doSkinAction.
    /// </summary>
    public bool isLikeFacebookSkin;
    public bool isFollowTwitterSkin;
    public bool isYoutubeSkin;
    public bool isInstagramSkin;
    public bool isTwoKillSkin;
    public bool isThreeKillSkin;
    public bool isFourKillSkin;
    public bool isFiveKillSkin;
    public bool isSixKillSkin;
    public bool isSevenKillSkin;
    public bool isEightKillSkin;
    public bool isNineKillSkin;
    public bool isTenKillSkin;
    public bool isWatchAdSkin;
    /// <summary>
    /// Key matched against the saved skinsStatus entries and equippedSkinName; the value "jazz"
    /// also triggers slot recoloring in OnEnable.
    /// </summary>
    public string skinName;
    public string header;
    public GameObject lockedPanel;
    public GameObject lockedPanelWeb;
    public GameObject equipButton;
    public GameObject equippedArea;
    public GameObject equippedTextImage;
    public GameObject progressPanel;
    public GameObject progressBackground;
    public GameObject facebookButton;
    public GameObject twitterButton;
    public GameObject youtubeButton;
    public GameObject adWatchButton;
    public GameObject bodyImage;
    public GameObject chooseColorPanel;
    public GameObject tryButton;
    public GameObject instagramButton;
    public Image jazzHand;
    public Image jazzSwordTilt;
    public Sprite background;
    public Sprite swordSprite;
    public Sprite swordGlowSprite;
    public Sprite adPopupImage;
    public Text progressText;
    public SkeletonGraphic bodyAnimation;
    /// <summary>
    /// One of the four progress targets (with slimeKill, collectPiece and hitDummy below); a locked
    /// card shows the first nonzero one against the matching saved counter.
    /// </summary>
    public int killProgressCount;
    public int scoreCount;
    public int oneGameKillCount;
    public int surviveTime;
    public int adWatchCount;
    public int adWatchCooldown;
    public int slimeKillProgressCount;
    public int collectPieceProgressCount;
    public int hitDummyProgressCount;
    public int oneGameSlimeKillCount;
    public int oneGameCollectPieceCount;
    public int oneGameHitDummyCount;
    public int teamModeScoreCount;
    public int classicScoreCount;
    public int classicKillCount;
    public int classicSurviveTime;
    public int flagScoreCount;
    public int flagKillCount;
    public int flagSurviveTime;
    public int teamScoreCount;
    public int teamKillCount;
    public int teamSurviveTime;
    public int flagHoldTime;
    public float teamModeMaxPercentage;
    public Color skinColor;

    Spine.Slot jazzEar;
    Spine.Slot jazzEar2;
    Spine.Slot jazzEyebrow;
    Spine.Slot jazzSecondColor;
    Spine.Slot jazzBody;
    Spine.Slot jazzLeg2;
    Spine.Slot jazzLeg;

    Spine.Slot flagPoleSlot;
    Spine.Slot flagSlot;
    Spine.Slot flag2Slot;
    /// <summary>
    /// Fully transparent, so RemoveFlag hides the flag attachments by color rather than by removing
    /// slots.
    /// </summary>
    Color transparent = new Color(0f, 0f, 0f, 0f);

    /// <summary>
    /// Applied to the card's RectTransform only while it shows the equipped view; every other view
    /// resets it to Vector3.one.
    /// </summary>
    Vector3 selectedScale = new Vector3(1.1f, 1.1f, 1.0f);

    /// <summary>
    /// Saved lock record for this skin, looked up by name in initializeSkin.
    /// </summary>
    SaveState.SkinStatus skinStatus;
    /// <summary>
    /// Cached so the startup frame waits reuse one yield instruction.
    /// </summary>
    WaitForEndOfFrame wfeof = new WaitForEndOfFrame();

    /// <summary>
    /// False until the first initializeSkin has finished its frame wait; while false, later enables
    /// still wait and equipSkin does not unequip other cards.
    /// </summary>
    bool firstPlay;

    private void Awake(){

        // Subscribed in Awake, so it is added once per instance; each network change from
        // GameManager then reruns CheckInternet.
        GameManager.OnMobileNetworkChanged += CheckInternet;
    }


    void OnEnable()
    {
        // The coroutine runs synchronously up to its first yield; on the first enable that is the
        // frame wait, so the jazz recoloring below happens before the card's view is set.
        StartCoroutine(initializeSkin());

        // For the jazz skin, every body-part slot plus the hand and sword-tilt images take the
        // player's saved default color, indexed into GameManager.colorList by defaultSkinColorId.
        // Needs bodyAnimation.Skeleton to exist at enable time.
        if(skinName == "jazz") {
            jazzEar = bodyAnimation.Skeleton.FindSlot("ear");
            jazzEar2 = bodyAnimation.Skeleton.FindSlot("ear2");
            jazzEyebrow = bodyAnimation.Skeleton.FindSlot("eyebrow_single");
            jazzSecondColor = bodyAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
            jazzBody = bodyAnimation.Skeleton.FindSlot("body");
            jazzLeg = bodyAnimation.Skeleton.FindSlot("leg");
            jazzLeg2 = bodyAnimation.Skeleton.FindSlot("leg2");

            jazzEar.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzEar2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzEyebrow.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzSecondColor.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzBody.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzLeg.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
            jazzLeg2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);

            jazzHand.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
            jazzSwordTilt.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
        }
    }

    GameObject _currentLockedPanel;
    /// <summary>
    /// Returns lockedPanel, caching it on first read and reading it again whenever the cache
    /// compares equal to null.
    /// </summary>
    GameObject CurrentLockedPanel
    {
        get
        {
            if (_currentLockedPanel == null)
            {
                
                _currentLockedPanel = lockedPanel;
                 
            }
            return _currentLockedPanel;
        }
    }
 

    /// <summary>
    /// Rebuilds the card from saved state. It settles isLocked, refreshes the try button, then sets
    /// panels, buttons, animation and scale for the matching view. It ends by starting RemoveFlag
    /// and, for the equipped skin, calling equipSkin so the other cards are unequipped.
    /// </summary>
    public IEnumerator initializeSkin()
    {
        // Only the first run waits three end-of-frame yields; later enables refresh at once.
        // Setting firstPlay afterwards also enables equipSkin's loop over the other cards.
        if(!firstPlay) {
            for(int i = 0; i < 3; i++) {
                yield return wfeof;
            }
            firstPlay = true;
        }


        if(isDefaultSkin)
        {
            isLocked = false;
        }
        else
        {
            // Find returns null when no record with this name exists yet.
            skinStatus = SaveManager.Instance.state.skinsStatus.Find(x => x.name == skinName);
            if(skinStatus == null)
            {
                // A missing record is created; isLocked keeps its inspector value for this run.
                SaveManager.Instance.AddSkinStatus(skinName);
            }
            else
            {
                isLocked = skinStatus.isLocked;
            }
        }

        // Runs after isLocked is settled, because the try button shows only when online and
        // locked.
        CheckInternet(GameManager.Instance.hasInternetConnection);

        if (isLocked) //shows a lock above the skin button
        {
            CurrentLockedPanel.SetActive(true);
            progressPanel.SetActive(true);
            bodyImage.SetActive(false);
            equipButton.SetActive(false);
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);

            // Action skins hide the progress panel and show only their own unlock button.
            if (isLikeFacebookSkin || isFollowTwitterSkin || isYoutubeSkin || isWatchAdSkin || isInstagramSkin)
            {
                progressPanel.SetActive(false);
                if (isLikeFacebookSkin)
                {
                    twitterButton.SetActive(false);
                    facebookButton.SetActive(true);
                    youtubeButton.SetActive(false);
                    adWatchButton.SetActive(false);
                }
                else if (isFollowTwitterSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(true);
                    youtubeButton.SetActive(false);
                    adWatchButton.SetActive(false);
                }
                else if (isYoutubeSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(false);
                    youtubeButton.SetActive(true);
                    adWatchButton.SetActive(false);
                }
                else if(isInstagramSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(false);
                    youtubeButton.SetActive(false);
                    instagramButton.SetActive(true);
                    adWatchButton.SetActive(false);
                }
                else if (isWatchAdSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(false);
                    youtubeButton.SetActive(false);
                    adWatchButton.SetActive(true);
                }

            }
            else
            {
                // Progress-based skins hide the social buttons and show the progress panel
                // instead.
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                youtubeButton.SetActive(false);
                progressPanel.SetActive(true);
            }

            // Only the first nonzero target in this chain is shown, as saved value over target:
            // e.g. 12 saved kills against a killProgressCount of 50 reads "12 / 50". A card with
            // no target set hides the counter.
            if (killProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.totalKillCount + " / " + killProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);

            }

            else if (slimeKillProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.slimeKillProgressCount + " / " + slimeKillProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }

            else if (collectPieceProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.collectPieceProgressCount + " / " + collectPieceProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }

            else if (hitDummyProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.hitDummyProgressCount + " / " + hitDummyProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }
  
            else
            {
                progressBackground.SetActive(false);
                progressText.gameObject.SetActive(false);
            }
            // Locked cards always use normal scale.
            this.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
        else
        {
            // Unlocked and currently equipped: show the equipped area, plus the color picker for
            // default skins.
            if (skinName == SaveManager.Instance.state.equippedSkinName)
            {
                CurrentLockedPanel.SetActive(false);
                equipButton.SetActive(false);
                     if (isDefaultSkin) {
                chooseColorPanel.SetActive(true);
            }
                equippedArea.SetActive(true);
                equippedTextImage.SetActive(true);
                bodyImage.SetActive(true);
                // Waits until the Spine graphic has an AnimationState before setting the looping
                // 'walk' track on track 0, since setting it earlier would dereference null.
                yield return new WaitWhile(() => bodyAnimation.AnimationState == null);
                bodyAnimation.AnimationState.SetAnimation(0, "walk", true);
                this.gameObject.GetComponent<RectTransform>().localScale = selectedScale;
            }
            else
            {
                // Unlocked but not equipped: show the equip button and loop 'idle' at normal
                // scale.
                CurrentLockedPanel.SetActive(false);
                equipButton.SetActive(true);
                if (isDefaultSkin) {
                    chooseColorPanel.SetActive(false);
                }
                equippedArea.SetActive(false);
                     equippedTextImage.SetActive(false);
                bodyImage.SetActive(true);
                yield return new WaitWhile(() => bodyAnimation.AnimationState == null);
                bodyAnimation.AnimationState.SetAnimation(0, "idle", true);
                this.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
            }
        }

        // Started separately, so hiding the flag waits for the skeleton independently of this
        // refresh.
        StartCoroutine(RemoveFlag());
        // Reapplies the equipped view through equipSkin, which also saves the name again and, with
        // firstPlay now set, unequips every other card.
        if (!isLocked && SaveManager.Instance.state.equippedSkinName == skinName)
        {
            equipSkin();
        }

    }

    /// <summary>
    /// Shows the equipped view, plays 'walk' if the animation is ready, scales the card up and
    /// saves this skin as equipped. After the first initialization it walks skinsList and
    /// skinsList2 and calls unEquipSkin on each card with a different name. For example, equipping
    /// "jazz" resets every non-jazz card to its locked or equip-button view.
    /// </summary>
    public void equipSkin()
    {
        CurrentLockedPanel.SetActive(false);
        equipButton.SetActive(false);
     
        if (isDefaultSkin) {
            chooseColorPanel.SetActive(true);
        }
        equippedArea.SetActive(true);
        equippedTextImage.SetActive(true);
        bodyImage.SetActive(true);
        // Unlike initializeSkin this does not wait; if the state is not ready yet, the animation
        // is left as it is.
        if (bodyAnimation.AnimationState != null)
        {
            bodyAnimation.AnimationState.SetAnimation(0, "walk", true);

        }
        this.gameObject.GetComponent<RectTransform>().localScale = selectedScale;
        SaveManager.Instance.SetEquippedSkinName(skinName);

        // Skipped before the first initialization completes, so cards being set up for the first
        // time do not reset each other.
        if(firstPlay) {
            for(int i = 0; i < GameManager.Instance.skinsList.Count; i++) {
                if(GameManager.Instance.skinsList[i].skinName != SaveManager.Instance.state.equippedSkinName) {
                    GameManager.Instance.skinsList[i].unEquipSkin();
                }
            }

            for(int i = 0; i < GameManager.Instance.skinsList2.Count; i++) {
                if(GameManager.Instance.skinsList2[i].skinName != SaveManager.Instance.state.equippedSkinName) {
                    GameManager.Instance.skinsList2[i].unEquipSkin();
                }
            }
        }
    }

    /// <summary>
    /// Resets a card that is not the equipped one. An unlocked card gets the equip button and
    /// 'idle'; a locked card gets the same lock, unlock-button and progress layout that
    /// initializeSkin builds. It reads isLocked as already set, so initializeSkin or unlockSkin
    /// must have run first.
    /// </summary>
    public void unEquipSkin()
    {
        if (!isLocked)
        {
            CurrentLockedPanel.SetActive(false);
            equipButton.SetActive(true);
            bodyImage.SetActive(true);
            if (bodyAnimation.AnimationState != null)
            {
                bodyAnimation.AnimationState.SetAnimation(0, "idle", true);
                  
            }
            if (isDefaultSkin) {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);
            this.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        }
        else
        {
            CurrentLockedPanel.SetActive(true);
            progressPanel.SetActive(true);
            equipButton.SetActive(false);
            bodyImage.SetActive(false);           
            if (isDefaultSkin) {
                chooseColorPanel.SetActive(false);
            }
            equippedArea.SetActive(false);
            equippedTextImage.SetActive(false);
            this.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;


            if (isLikeFacebookSkin || isFollowTwitterSkin || isYoutubeSkin || isWatchAdSkin || isInstagramSkin)
            {
                progressPanel.SetActive(false);
                if (isLikeFacebookSkin)
                {
                    twitterButton.SetActive(false);
                    facebookButton.SetActive(true);
                    youtubeButton.SetActive(false);
                    adWatchButton.SetActive(false);
                }
                else if (isFollowTwitterSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(true);
                    youtubeButton.SetActive(false);
                    adWatchButton.SetActive(false);
                }
                else if (isYoutubeSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(false);
                    youtubeButton.SetActive(true);
                    adWatchButton.SetActive(false);
                }
                else if(isInstagramSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(false);
                    youtubeButton.SetActive(false);
                    instagramButton.SetActive(true);
                    adWatchButton.SetActive(false);
                }
                else if (isWatchAdSkin)
                {
                    facebookButton.SetActive(false);
                    twitterButton.SetActive(false);
                    youtubeButton.SetActive(false);
                    adWatchButton.SetActive(true);
                }
            }
            else
            {
                facebookButton.SetActive(false);
                twitterButton.SetActive(false);
                youtubeButton.SetActive(false);
                progressPanel.SetActive(true);
            }

            // Same first-nonzero progress rule as in initializeSkin.
            if (killProgressCount != 0)
            {
                progressBackground.SetActive(true);
                progressText.text = SaveManager.Instance.state.totalKillCount + " / " + killProgressCount;
                progressText.gameObject.SetActive(true);
            }

            //SLIME KILL
            else if (slimeKillProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.slimeKillProgressCount + " / " + slimeKillProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }

            else if (collectPieceProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.collectPieceProgressCount + " / " + collectPieceProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }
                     else if (hitDummyProgressCount != 0)
            {
                progressText.text = SaveManager.Instance.state.hitDummyProgressCount + " / " + hitDummyProgressCount;
                progressBackground.SetActive(true);
                progressText.gameObject.SetActive(true);
            }
            else
            {
                progressBackground.SetActive(false);
                progressText.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Persists the unlock and clears isLocked before CheckInternet, so the try button is hidden.
    /// It then equips the skin, which also unequips the other cards.
    /// </summary>
    public void unlockSkin()
    {
        SaveManager.Instance.SetSkinStatus(skinName, false);
        isLocked = false;
        CheckInternet(GameManager.Instance.hasInternetConnection);
        equipSkin();
    }

    /// <summary>
    /// Routes the unlock button to the GameManager action for the first set flag. Ad skins pass
    /// their name, adWatchCount and this card to GetSkinAdPanel.
    /// </summary>
    public void doSkinAction()
    {
        if (isLikeFacebookSkin)
        {
            GameManager.Instance.likeFacebook(0);
        }
        else if (isFollowTwitterSkin)
        {
            GameManager.Instance.followTwitter(0);
        }
        else if (isYoutubeSkin)
        {
            GameManager.Instance.SubscribeToYoutube(0);
        }
        else if (isInstagramSkin)
        {
            GameManager.Instance.FollowInstagram(0);
        }
        else if (isWatchAdSkin)
        {
            GameManager.Instance.GetSkinAdPanel(skinName, adWatchCount, this);
        }
    }

    /// <summary>
    /// Same routing as doSkinAction, except that ad skins trigger nothing.
    /// </summary>
    public void doSkinActionWeb()
    {
        if (isLikeFacebookSkin)
        {
            GameManager.Instance.likeFacebook(0);
        }
        else if (isFollowTwitterSkin)
        {
            GameManager.Instance.followTwitter(0);
        }
        else if (isYoutubeSkin)
        {
            GameManager.Instance.SubscribeToYoutube(0);
        }
        else if (isInstagramSkin)
        {
            GameManager.Instance.FollowInstagram(0);
        }
        else if (isWatchAdSkin)
        {

        }
    }

    /// <summary>
    /// Hands this card to GameManager to open the try-skin panel.
    /// </summary>
    public void GetTrySkinPanel()
    {
        GameManager.Instance.OpenTrySkinPanel(this);
    }

    /// <summary>
    /// The try button shows only when online and still locked; cards without a try button are
    /// skipped.
    /// </summary>
    void CheckInternet(bool isOnline)
    {
        if(tryButton != null) {
            if(isOnline && isLocked) {
                tryButton.SetActive(true);
            } else {
                tryButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Waits for the skeleton, then sets the walking flag, idle flag and flag pole slots to zero
    /// alpha. Their attachments remain in the skeleton but draw invisibly.
    /// </summary>
    public IEnumerator RemoveFlag()
    {
        yield return new WaitWhile(() => bodyAnimation.Skeleton == null);

        flagSlot = bodyAnimation.Skeleton.FindSlot("flag/flag_walking_f0"); //isFlagHolding
        flag2Slot = bodyAnimation.Skeleton.FindSlot("flag/flag_idle_f0"); //idle state
        flagPoleSlot = bodyAnimation.Skeleton.FindSlot("flag/flagPole");

        flagSlot.SetColor(transparent);
        flag2Slot.SetColor(transparent);
        flagPoleSlot.SetColor(transparent);
    }

}
