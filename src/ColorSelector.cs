/*
 * Paints one saved skin color from GameManager's colorList onto seven named slots of a Spine
 * SkeletonGraphic preview and onto three UI Images, and lets the player step through the list. On
 * each enable, starter waits for the skeleton, looks up the slots and applies the color index
 * stored in SaveManager. getNextColor and getPrevColor move colorId with wrap-around, save it and
 * repaint the same ten targets. Both use the slot fields that only starter fills, so they depend
 * on starter having finished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using UnityEngine.UI;

public class ColorSelector : MonoBehaviour
{
    /// <summary>
    /// Slot handles cached by starter.
    /// </summary>
    Spine.Slot jazzEar, jazzEar2, jazzEyebrow, jazzSecondColor, jazzBody,jazzLeg2,jazzLeg;
    public Image bodyColor;
    public Image swordTiltColor;
    public Image handColor;
    public SkeletonGraphic jazzAnimation;
    /// <summary>
    /// Index into GameManager.Instance.colorList, kept within 0..Count-1 by the wrap-around logic.
    /// </summary>
    int colorId;
    private void OnEnable()
    {
        StartCoroutine(starter());
    }

    IEnumerator starter()
    {
        // The SkeletonGraphic may not have built its Skeleton when this object enables; waiting
        // keeps FindSlot from running on a null skeleton.
        yield return new WaitWhile(() => jazzAnimation.Skeleton == null);
        jazzEar = jazzAnimation.Skeleton.FindSlot("ear");
        jazzEar2 = jazzAnimation.Skeleton.FindSlot("ear2");
        jazzEyebrow = jazzAnimation.Skeleton.FindSlot("eyebrow_single");
        jazzSecondColor = jazzAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
        jazzBody = jazzAnimation.Skeleton.FindSlot("body");
        jazzLeg = jazzAnimation.Skeleton.FindSlot("leg");
        jazzLeg2 = jazzAnimation.Skeleton.FindSlot("leg2");

        // Synced from the save, so stepping continues from the stored color.
        colorId = SaveManager.Instance.state.defaultSkinColorId;

        jazzEar.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzEar2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzEyebrow.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzSecondColor.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzBody.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzLeg.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        jazzLeg2.SetColor(GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId]);
        bodyColor.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
        swordTiltColor.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
        handColor.color = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
    }
    public void getNextColor()
    {
        // Wraps past the end; for example, with 5 colors index 4 goes to 0.
        if (colorId == GameManager.Instance.colorList.Count - 1)
        {
            colorId = 0;
        }
        else
        {
            colorId++;
        }
        // The new index is saved before repainting.
        SaveManager.Instance.SetDefaultSkinColor(colorId);
        jazzEar.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEar2.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEyebrow.SetColor(GameManager.Instance.colorList[colorId]);
        jazzSecondColor.SetColor(GameManager.Instance.colorList[colorId]);
        jazzBody.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg2.SetColor(GameManager.Instance.colorList[colorId]);
        bodyColor.color = GameManager.Instance.colorList[colorId];
        swordTiltColor.color = GameManager.Instance.colorList[colorId];
        handColor.color = GameManager.Instance.colorList[colorId];
    }


    public void getPrevColor()
    {
        // Wraps below zero; for example, with 5 colors index 0 goes to 4.
        if (colorId == 0)
        {
            colorId = GameManager.Instance.colorList.Count - 1;
        }
        else
        {
            colorId--;
        }
        SaveManager.Instance.SetDefaultSkinColor(colorId);
        jazzEar.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEar2.SetColor(GameManager.Instance.colorList[colorId]);
        jazzEyebrow.SetColor(GameManager.Instance.colorList[colorId]);
        jazzSecondColor.SetColor(GameManager.Instance.colorList[colorId]);
        jazzBody.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg.SetColor(GameManager.Instance.colorList[colorId]);
        jazzLeg2.SetColor(GameManager.Instance.colorList[colorId]);
        bodyColor.color = GameManager.Instance.colorList[colorId];
        swordTiltColor.color = GameManager.Instance.colorList[colorId];
        handColor.color = GameManager.Instance.colorList[colorId];
    }
}
