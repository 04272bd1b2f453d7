/*
 * Shows a fading copy of a ninja's head. When the object is enabled it picks the blink sprite and
 * tint for the owner's skin. setShadowActive then places it, moves it under a shared parent and
 * starts a coroutine that lowers its alpha to zero. When the fade ends, the object goes back under
 * the owner's blinkHeads and deactivates itself, ready to be enabled again. skinName is set on
 * enable and shared with the fade, so the extra eye sprite fades only for the jazz skin;
 * setShadowActive must run after enabling, since the coroutine needs an active object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadShadow : MonoBehaviour {

    public Ninja ownerNinja;
    public GameObject jazzEye;

    /// <summary>
    /// Working copy of the sprite colour whose alpha the fade lowers step by step; it keeps the
    /// skin tint set in SetHeadShadowSprite.
    /// </summary>
    private Color tempColor;
    /// <summary>
    /// White with the same alpha, used for the jazz eye so it fades in step with the head while
    /// staying untinted.
    /// </summary>
    private Color whiteColor;
    private SpriteRenderer spriteRenderer;
    private string skinName;
    private float initialAlpha;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Run on every enable, so a reused head picks up the owner's current skin and the current game
    /// mode.
    /// </summary>
    private void OnEnable()
    {
        SetHeadShadowSprite();
    }

    private void SetHeadShadowSprite()
    {
        // In TEAM mode every head uses the jazz look whatever skin is equipped, which lets the
        // tint below carry the ninja colour.
        if (GameManager.Instance.gameMode == GameManager.GameMode.TEAM)
        {
            skinName = "jazz";
        }
        else
        {
            skinName = ownerNinja.equippedSkin.skinName;
        }

        switch (skinName)
        {
            case "amon":
                spriteRenderer.sprite = GameManager.Instance.amonBlinkSprite;
                break;
            case "bud":
                spriteRenderer.sprite = GameManager.Instance.budBlinkSprite;
                break;
            case "calif":
                spriteRenderer.sprite = GameManager.Instance.califBlinkSprite;
                break;
            case "curl":
                spriteRenderer.sprite = GameManager.Instance.curlBlinkSprite;
                break;
            case "hanzo":
                spriteRenderer.sprite = GameManager.Instance.hanzoBlinkSprite;
                break;
            case "jazz":
                spriteRenderer.sprite = GameManager.Instance.jazzBlinkSprite;
                break;
            case "spike":
                spriteRenderer.sprite = GameManager.Instance.spikeBlinkSprite;
                break;
            case "zomb":
                spriteRenderer.sprite = GameManager.Instance.zombBlinkSprite;
                break;
            case "boo":
                spriteRenderer.sprite = GameManager.Instance.booBlinkSprite;
                break;
            case "maddoc":
                spriteRenderer.sprite = GameManager.Instance.maddocBlinkSprite;
                break;
            case "oneeye":
                spriteRenderer.sprite = GameManager.Instance.oneeyeBlinkSprite;
                break;
            case "punk":
                spriteRenderer.sprite = GameManager.Instance.punkBlinkSprite;
                break;
            case "squint":
                spriteRenderer.sprite = GameManager.Instance.squintBlinkSprite;
                break;
            case "vamp":
                spriteRenderer.sprite = GameManager.Instance.vampBlinkSprite;
                break;
            case "washer":
                spriteRenderer.sprite = GameManager.Instance.washerBlinkSprite;
                break;
            case "frank":
                spriteRenderer.sprite = GameManager.Instance.frankBlinkSprite;
                break;
            case "mummy":
                spriteRenderer.sprite = GameManager.Instance.mummyBlinkSprite;
                break;
            case "witch":
                spriteRenderer.sprite = GameManager.Instance.witchBlinkSprite;
                break;
            case "ginger":
                spriteRenderer.sprite = GameManager.Instance.gingerBlinkSprite;
                break;
            case "santa":
                spriteRenderer.sprite = GameManager.Instance.santaBlinkSprite;
                break;
            case "moose":
                spriteRenderer.sprite = GameManager.Instance.mooseBlinkSprite;
                break;
            case "devil":
                spriteRenderer.sprite = GameManager.Instance.devilBlinkSprite;
                break;
            case "native":
                spriteRenderer.sprite = GameManager.Instance.nativeBlinkSprite;
                break;
            case "sheriff":
                spriteRenderer.sprite = GameManager.Instance.sheriffBlinkSprite;
                break;
            case "tribal":
                spriteRenderer.sprite = GameManager.Instance.tribalBlinkSprite;
                break;
            // An unmatched name leaves whatever sprite the renderer already had.
            default:
                break;
        }

        // Only jazz is tinted with the ninja colour and shows the separate eye; other skins reset
        // to white so a tint left from an earlier use does not remain.
        if (skinName == "jazz")
        {
            spriteRenderer.color = ownerNinja.ninjaColor;
            jazzEye.SetActive(true);
        }
        else
        {
            spriteRenderer.color = Color.white;
            jazzEye.SetActive(false);
        }
    }

    public void setShadowActive(float alphaValue, Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        // Reparented so the shadow stays where it was placed instead of following the ninja;
        // fadeOut moves it back under the owner when done.
        transform.parent = GameManager.Instance.idleBlinkHeadsParent;
        // The alpha is applied on top of the colour chosen on enable, so a jazz head keeps its
        // ninja tint while fading.
        tempColor = spriteRenderer.color;
        tempColor.a = alphaValue;
        whiteColor = Color.white;
        whiteColor.a = alphaValue;
        spriteRenderer.color = tempColor;

        if(skinName == "jazz")
        {
            jazzEye.GetComponent<SpriteRenderer>().color = whiteColor;
        }

        StartCoroutine(fadeOut());
    }

    IEnumerator fadeOut()
    {
        // Step count is headShadowFadeOutTime * 100, one step per 0.01 s wait, each removing
        // initialAlpha divided by that count so alpha ends near zero; e.g. time 0.5 and alpha 0.8
        // give 50 steps of 0.016. Each wait lasts at least one frame, so the real fade can run
        // longer than the set time.
        initialAlpha = tempColor.a;
        for (int i = 0; i < GameManager.Instance.headShadowFadeOutTime * 100; i++)
        {
            tempColor.a -= initialAlpha / (GameManager.Instance.headShadowFadeOutTime * 100);
            whiteColor.a -= initialAlpha / (GameManager.Instance.headShadowFadeOutTime * 100);
            spriteRenderer.color = tempColor;

            if (skinName == "jazz")
            {
                jazzEye.GetComponent<SpriteRenderer>().color = whiteColor;
            }
            yield return new WaitForSeconds(0.01f);
        }

        // Returns the head to its owner's blinkHeads and deactivates it so it can be enabled and
        // used again.
        this.transform.parent = this.ownerNinja.blinkHeads.transform;
        this.gameObject.SetActive(false);
    }
}
