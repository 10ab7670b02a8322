/*
 * Keeps the sword's visual layers in line with the purchased features. Each feature type maps to a
 * sprite, group of holder objects or particle system whose frame or visibility follows that
 * feature's CurrentLevel from SwordController.GetSword(). Init rebuilds the whole look at once and
 * hides the temporary fade sprites. Upgrade handles one type whose level has just risen: it plays
 * that level's sound, then starts coroutines that fade the old look into the new one and turn the
 * upgrade particles off once they finish. All the Set methods reuse actSetterFeature as scratch,
 * so after any call it holds only the last lookup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SwordIconSetter : MonoBehaviour {

    /// <summary>
    /// Live sprites for the feature slots. Their frame names are built from a prefix plus a level
    /// number.
    /// </summary>
    [SerializeField]
    private tk2dSprite SprChain, SprCombo, SprDeflect, SprDoubleBg, SprDragon, SprFreedom, SprFreeze, SprMince, SprPumpkin;
    /// <summary>
    /// One sprite per Double level. SetDouble touches indexes 0..2, so the array needs at least
    /// three entries.
    /// </summary>
    [SerializeField]
    private tk2dSprite[] SprDouble;
    [SerializeField]
    private GameObject ChainMask;
    /// <summary>
    /// Parallel arrays of holder variants, of which one index is active at a time. EnableHolder
    /// walks indexes up to 4, so each array needs five entries.
    /// </summary>
    [SerializeField]
    private GameObject[] HolderLeft, HolderRight;
    /// <summary>
    /// Temporary twins of the live sprites. AnimChangeSprite fades one in with the new frame while
    /// the live sprite fades out.
    /// </summary>
    [SerializeField]
    private tk2dSprite SprTmpPumkin;
    [SerializeField]
    private tk2dSprite SprTmpCritical;
    [SerializeField]
    private tk2dSprite SprTmpCombo;
    [SerializeField]
    private tk2dSprite SprTmpDeflect;
    [SerializeField]
    private tk2dSprite SprTmpDragon;
    [SerializeField]
    private tk2dSprite SprTmpFreedom;
    [SerializeField]
    private tk2dSprite SprTmpFreeze;
    [SerializeField]
    private tk2dSprite SprTmpMince;
    [SerializeField]
    private ParticleSystem ShineParticles;
    [SerializeField]
    private ParticleSystem BubbleParticles;
    [SerializeField]
    private ParticleSystem FreezeUpgradeParticles;
    /// <summary>
    /// Slot 0 serves single-sprite animations. AnimSwapSprites uses the slot passed as cnt, and the
    /// Lives upgrade passes 0 and 1.
    /// </summary>
    [SerializeField]
    private ParticleSystem[] UpgradeParticles;
    /// <summary>
    /// Upgrade indexes these at CurrentLevel - 1, so each array needs one clip per level that can
    /// be reached.
    /// </summary>
    [SerializeField]
    private AudioClip[] SoundsFreeze, SoundsDouble, SoundsPumpkin, SoundsCritical, SoundsCombo, SoundsDeflect, SoundsFreedom, SoundsDragon, SoundsCoins, SoundsBubble, SoundsLives;
    /// <summary>
    /// Scratch slot, overwritten by every Set method and by EnableShine.
    /// </summary>
    private SwordFeature actSetterFeature;
    /// <summary>
    /// Becomes true only after Init has finished every reset step.
    /// </summary>
    [HideInInspector]
    public bool IsInited = false;

    /// <summary>
    /// Rebuilds every layer from the current feature levels. It then hides all temporary sprites
    /// and upgrade particles, so no fade layer from an earlier upgrade stays visible.
    /// </summary>
    public void Init() {
        SetFreeze();
        SetPumpkin();
        SetDouble();
        SetDragon();
        SetChain();
        SetHolder();
        SetCombo();
        SetDeflect();
        SetFreedom();
        SetMince();
        SetBubble();
        DisableTemps();
        foreach(ParticleSystem ps in UpgradeParticles) {
            ps.gameObject.SetActive(false);
        }
        FreezeUpgradeParticles.gameObject.SetActive(false);
        IsInited = true;
    }

    public void EnableShine() {
        // The shine appears only once Freeze is owned; otherwise this call changes nothing.
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Freeze);
        if(actSetterFeature != null) {
            ShineParticles.gameObject.SetActive(true);
        }
    }
    public void DisableShine() {
        ShineParticles.gameObject.SetActive(false);
    }

    public void DisableBubbles() {
        BubbleParticles.gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-reads the Bubble level, so the bubbles stay off when the feature is not owned and their
    /// counts match the level.
    /// </summary>
    public void EnableBubbles() {
        SetBubble();
    }

    private void DisableTemps() {
        SprTmpCombo.gameObject.SetActive(false);
        SprTmpCritical.gameObject.SetActive(false);
        SprTmpDeflect.gameObject.SetActive(false);
        SprTmpDragon.gameObject.SetActive(false);
        SprTmpFreedom.gameObject.SetActive(false);
        SprTmpFreeze.gameObject.SetActive(false);
        SprTmpMince.gameObject.SetActive(false);
        SprTmpPumkin.gameObject.SetActive(false);
    }

    private void SetChain() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Critical);
        if(actSetterFeature == null) {
            SprChain.gameObject.SetActive(false);
            ChainMask.gameObject.SetActive(false);
        } else {
            ChainMask.gameObject.SetActive(true);
            SprChain.gameObject.SetActive(true);
            // The frame follows the level, e.g. level 2 selects "chain2". The mask is shown
            // together with the chain.
            SprChain.SetSprite("chain" + actSetterFeature.CurrentLevel);
        }
    }

    private void SetBubble() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Bubble);
        if(actSetterFeature == null) {
            BubbleParticles.gameObject.SetActive(false);
        } else {
            BubbleParticles.gameObject.SetActive(true);
            // Level 1 gives 3 particles at rate 3, level 2 gives 7, and level 3 gives 11.
            BubbleParticles.maxParticles = 3 + (actSetterFeature.CurrentLevel - 1) * 4;
            BubbleParticles.emissionRate = 3 + (actSetterFeature.CurrentLevel - 1) * 4;
        }
    }

    /// <summary>
    /// Holder index is 0 without Freeze, 1 with Freeze but no Lives, and otherwise 1 plus the Lives
    /// level. For example, Lives level 3 selects index 4, the last of the five.
    /// </summary>
    private void SetHolder() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Freeze);
        SwordFeature lives = SwordController.GetSword().GetFeature(SwordController.Type.Lives);
        if(actSetterFeature == null) {
             EnableHolder(0);
            ShineParticles.gameObject.SetActive(false);
        } else if(lives == null) {
            EnableHolder(1);
        } else {
            EnableHolder(1 + lives.CurrentLevel);
        }
    }

    /// <summary>
    /// Activates the pair at indx and deactivates every other index from 0 to 4.
    /// </summary>
    private void EnableHolder(int indx) {
        HolderLeft[indx].SetActive(true);
        HolderRight[indx].SetActive(true);
        for(int i = 0; i < indx; ++i) {
            HolderLeft[i].SetActive(false);
            HolderRight[i].SetActive(false);
        }
        for(int i = indx + 1; i < 5; ++i) {
            HolderLeft[i].SetActive(false);
            HolderRight[i].SetActive(false);
        }
    }

    private void SetCombo() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Combo);
        if(actSetterFeature == null) {
            SprCombo.gameObject.SetActive(false);
        } else {
            SprCombo.gameObject.SetActive(true);
            SprCombo.SetSprite("combo" + actSetterFeature.CurrentLevel);
        }
    }

    private void SetDeflect() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Deflect);
        if(actSetterFeature == null) {
            SprDeflect.gameObject.SetActive(false);
        } else {
            SprDeflect.gameObject.SetActive(true);
            SprDeflect.SetSprite("deflect" + actSetterFeature.CurrentLevel);
        }
    }

    /// <summary>
    /// Without Double, the background shows once PlayerData.CurrentLevel passes the feature's
    /// UnlockLevel, but no level sprites appear. With Double, sprites 0..CurrentLevel-1 show and
    /// the rest up to index 2 are hidden; level 2 shows two of them.
    /// </summary>
    private void SetDouble() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Double);
        if(actSetterFeature == null) {
            if(PlayerData.CurrentLevel > SwordController.FindFeatureOfType(SwordController.Type.Double).UnlockLevel) {
                SprDoubleBg.gameObject.SetActive(true);
            } else {
                SprDoubleBg.gameObject.SetActive(false);
            }
            for(int i = 0; i < SprDouble.Length; ++i) {
                SprDouble[i].gameObject.SetActive(false);
            }
        } else {
            SprDoubleBg.gameObject.SetActive(true);
            for(int i = 0; i < actSetterFeature.CurrentLevel; ++i) {
                SprDouble[i].gameObject.SetActive(true);
            }
            for(int i = actSetterFeature.CurrentLevel; i < 3; ++i) {
                SprDouble[i].gameObject.SetActive(false);
            }
        }
    }

    private void SetDragon() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Vajce);
        if(actSetterFeature == null) {
            SprDragon.gameObject.SetActive(false);
        } else {
            SprDragon.gameObject.SetActive(true);
            SprDragon.SetSprite("dragon" + actSetterFeature.CurrentLevel);
        }
    }

    private void SetFreedom() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Freedom);
        if(actSetterFeature == null) {
            SprFreedom.gameObject.SetActive(false);
        } else {
            SprFreedom.gameObject.SetActive(true);
            SprFreedom.SetSprite("freedom" + actSetterFeature.CurrentLevel);
        }
    }

    /// <summary>
    /// The freeze sprite is always visible, and its frame number is one above the level. Frame 1
    /// therefore means not owned, and level 3 gives frame 4.
    /// </summary>
    private void SetFreeze() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Freeze);
        if(actSetterFeature == null) {
            SprFreeze.SetSprite("freez1");
        } else {
            int indx = actSetterFeature.CurrentLevel + 1;
            SprFreeze.SetSprite("freez" + indx);
        }
    }

    private void SetMince() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Money);
        if(actSetterFeature == null) {
            SprMince.gameObject.SetActive(false);
        } else {
            SprMince.gameObject.SetActive(true);
            SprMince.SetSprite("mince" + actSetterFeature.CurrentLevel);
        }
    }

    /// <summary>
    /// Same scheme as SetFreeze: frame 1 when not owned, otherwise level + 1.
    /// </summary>
    private void SetPumpkin() {
        actSetterFeature = SwordController.GetSword().GetFeature(SwordController.Type.Pumpkin);
        if(actSetterFeature == null) {
            SprPumpkin.SetSprite("tekvica1");
        } else {
            int indx = actSetterFeature.CurrentLevel + 1;
            SprPumpkin.SetSprite("tekvica" + indx);
        }
    }

    /// <summary>
    /// The feature of this Type must exist and already hold its new level. Sounds are picked at
    /// CurrentLevel - 1, so the first purchase plays clip 0. A missing feature makes GetFeature's
    /// result null, and the member access throws.
    /// </summary>
    public void Upgrade(SwordController.Type Type) {
        int indx = 0;
        switch(Type) {
            case SwordController.Type.Freeze:
                ScriptAudio.PlaySound(SoundsFreeze[SwordController.GetSword().GetFeature(SwordController.Type.Freeze).CurrentLevel - 1]);
                // Uses the same level + 1 frame as SetFreeze. On the first purchase (level 1), the
                // holders also fade from index 0 to index 1, which matches SetHolder's choice once
                // Freeze is owned.
                indx = SwordController.GetSword().GetFeature(SwordController.Type.Freeze).CurrentLevel + 1;
                StartCoroutine(AnimChangeSprite(SprFreeze, SprTmpFreeze, "freez" + indx));
                if(indx - 1 == 1) {
                    StartCoroutine(AnimSwapSprites(HolderLeft[0], HolderLeft[1]));
                    StartCoroutine(AnimSwapSprites(HolderRight[0], HolderRight[1]));
                }
                break;
            case SwordController.Type.Double:
                // Reveals only the sprite for the level just reached, at index level - 1; lower
                // sprites are left as they are.
                indx = SwordController.GetSword().GetFeature(SwordController.Type.Double).CurrentLevel - 1;
                ScriptAudio.PlaySound(SoundsDouble[SwordController.GetSword().GetFeature(SwordController.Type.Double).CurrentLevel - 1]);
                StartCoroutine(AnimShowSprite(SprDouble[indx]));
                break;
            case SwordController.Type.Pumpkin:
                indx = SwordController.GetSword().GetFeature(SwordController.Type.Pumpkin).CurrentLevel + 1;
                ScriptAudio.PlaySound(SoundsPumpkin[SwordController.GetSword().GetFeature(SwordController.Type.Pumpkin).CurrentLevel - 1]);
                StartCoroutine(AnimChangeSprite(SprPumpkin, SprTmpPumkin, "tekvica" + indx));
                break;
            case SwordController.Type.Deflect:
                ScriptAudio.PlaySound(SoundsDeflect[SwordController.GetSword().GetFeature(SwordController.Type.Deflect).CurrentLevel - 1]);
                StandardUpgrade(indx, SwordController.Type.Deflect, SprDeflect, SprTmpDeflect, "deflect");
                break;
            case SwordController.Type.Freedom:
                ScriptAudio.PlaySound(SoundsFreedom[SwordController.GetSword().GetFeature(SwordController.Type.Freedom).CurrentLevel - 1]);
                StandardUpgrade(indx, SwordController.Type.Freedom, SprFreedom, SprTmpFreedom, "freedom");
                break;
            case SwordController.Type.Combo:
                ScriptAudio.PlaySound(SoundsCombo[SwordController.GetSword().GetFeature(SwordController.Type.Combo).CurrentLevel - 1]);
                StandardUpgrade(indx, SwordController.Type.Combo, SprCombo, SprTmpCombo, "combo");
                break;
            case SwordController.Type.Money:
                ScriptAudio.PlaySound(SoundsCoins[SwordController.GetSword().GetFeature(SwordController.Type.Money).CurrentLevel - 1]);
                StandardUpgrade(indx, SwordController.Type.Money, SprMince, SprTmpMince, "mince");
                break;
            case SwordController.Type.Vajce:
                ScriptAudio.PlaySound(SoundsDragon[SwordController.GetSword().GetFeature(SwordController.Type.Vajce).CurrentLevel - 1]);
                StandardUpgrade(indx, SwordController.Type.Vajce, SprDragon, SprTmpDragon, "dragon");
                break;
            case SwordController.Type.Lives:
                ScriptAudio.PlaySound(SoundsLives[SwordController.GetSword().GetFeature(SwordController.Type.Lives).CurrentLevel - 1]);
                // Fades the holder at index level into index level + 1. Reaching Lives level 1
                // moves from 1 to 2, matching SetHolder's 1 + level. The left and right sides use
                // particle slots 0 and 1 so that both play at once.
                indx = SwordController.GetSword().GetFeature(SwordController.Type.Lives).CurrentLevel + 1;
                StartCoroutine(AnimSwapSprites(HolderLeft[indx - 1], HolderLeft[indx], 0));
                StartCoroutine(AnimSwapSprites(HolderRight[indx - 1], HolderRight[indx], 1));
                break;
            case SwordController.Type.Critical:
                ScriptAudio.PlaySound(SoundsCritical[SwordController.GetSword().GetFeature(SwordController.Type.Critical).CurrentLevel - 1]);
                StandardUpgrade(indx, SwordController.Type.Critical, SprChain, SprTmpCritical, "chain", true);
                break;
            case SwordController.Type.Bubble:
                ScriptAudio.PlaySound(SoundsBubble[SwordController.GetSword().GetFeature(SwordController.Type.Bubble).CurrentLevel - 1]);
                // Bubble has no fade animation; it only reapplies the particle counts for the new
                // level.
                SetBubble();
                break;
        }
    }

    /// <summary>
    /// The tmp argument is replaced by the current level before use. Level 1 means the sprite was
    /// hidden until now, so it fades in from nothing; higher levels cross-fade from the old frame.
    /// mask re-enables ChainMask after the fade, and only the Critical upgrade passes it.
    /// </summary>
    private void StandardUpgrade(int tmp, SwordController.Type type, tk2dSprite spr, tk2dSprite tmpSpr, string spriteName, bool mask = false) {
        tmp = SwordController.GetSword().GetFeature(type).CurrentLevel;
        if(tmp > 1) {
            StartCoroutine(AnimChangeSprite(spr, tmpSpr, spriteName + tmp, mask));
        } else {
            StartCoroutine(AnimShowSprite(spr, spriteName + tmp, mask));
        }
    }

    private IEnumerator AnimChangeSprite(tk2dSprite obj, tk2dSprite tmpObj, string newSprite, bool mask = false) {
        // Freeze has its own particle system. Other sprites move slot 0 to their x and y while
        // keeping its z.
        if(obj != SprFreeze) {
            UpgradeParticles[0].gameObject.SetActive(true);
            UpgradeParticles[0].transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, UpgradeParticles[0].transform.position.z);
            UpgradeParticles[0].Play(true);
        } else {
            FreezeUpgradeParticles.gameObject.SetActive(true);
            FreezeUpgradeParticles.Play();
        }
        tmpObj.gameObject.SetActive(true);
        tmpObj.SetSprite(newSprite);
        float t = 1f;
        // Alpha drops by 2 per second of frame time, so the cross-fade lasts about half a second.
        // The temporary sprite takes obj's RGB with the opposite alpha.
        while(t > 0f) {
            obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, t);
            tmpObj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f - t);
            yield return null;
            t -= 2f * Time.deltaTime;
        }
        // The live sprite takes the new frame while fully transparent and the temp is fully
        // opaque, so the switch is not visible. One frame later the live sprite is shown and the
        // temp hidden.
        obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 0f);
        obj.SetSprite(newSprite);
        tmpObj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f);
        if(mask) {
            ChainMask.SetActive(true);
        }
        yield return null;
        obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f);
        tmpObj.gameObject.SetActive(false);
        yield return null;
        // Waits until the particle system that was started has no live particles, then deactivates
        // it.
        if(UpgradeParticles[0].gameObject.activeInHierarchy) {
            while(UpgradeParticles[0].IsAlive(true)) {
                yield return null;
            }
            UpgradeParticles[0].gameObject.SetActive(false);
        } else if(FreezeUpgradeParticles.gameObject.activeInHierarchy) {
            while(FreezeUpgradeParticles.IsAlive()) {
                yield return null;
            }
            FreezeUpgradeParticles.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Fades a hidden sprite in from alpha 0 over about half a second, keeping its current frame,
    /// with slot 0 particles at its position.
    /// </summary>
    private IEnumerator AnimShowSprite(tk2dSprite obj) {
        UpgradeParticles[0].gameObject.SetActive(true);
        UpgradeParticles[0].transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, UpgradeParticles[0].transform.position.z);
        UpgradeParticles[0].Play(true);
        obj.gameObject.SetActive(true);
        float t = 0f;
        while(t < 1f) {
            obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, t);
            yield return null;
            t += 2f * Time.deltaTime;
        }
        obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f);
        yield return null;
        if(UpgradeParticles[0].gameObject.activeInHierarchy) {
            while(UpgradeParticles[0].IsAlive(true)) {
                yield return null;
            }
            UpgradeParticles[0].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same as the overload above, but it first sets the given frame and can re-enable ChainMask
    /// once the sprite is opaque.
    /// </summary>
    private IEnumerator AnimShowSprite(tk2dSprite obj, string spriteName, bool mask = false) {
        UpgradeParticles[0].gameObject.SetActive(true);
        UpgradeParticles[0].transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, UpgradeParticles[0].transform.position.z);
        UpgradeParticles[0].Play(true);
        obj.gameObject.SetActive(true);
        obj.SetSprite(spriteName);
        float t = 0f;
        while(t < 1f) {
            obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, t);
            yield return null;
            t += 2f * Time.deltaTime;
        }
        obj.color = new Color(obj.color.r, obj.color.g, obj.color.b, 1f);
        if(mask) {
            ChainMask.SetActive(true);
        }
        yield return null;
        if(UpgradeParticles[0].gameObject.activeInHierarchy) {
            while(UpgradeParticles[0].IsAlive(true)) {
                yield return null;
            }
            UpgradeParticles[0].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Cross-fades every child sprite of obj out and every child of newObj in, so each child must
    /// carry a tk2dSprite. A cnt of 0 or more places that particle slot at newObj's first child; a
    /// negative cnt plays no particles.
    /// </summary>
    private IEnumerator AnimSwapSprites(GameObject obj, GameObject newObj, int cnt = -1) {
        newObj.SetActive(true);
        tk2dSprite[] newSprites = new tk2dSprite[newObj.transform.childCount];
        tk2dSprite[] oldSprites = new tk2dSprite[obj.transform.childCount];
        for(int i = 0; i < newObj.transform.childCount; ++i) {
            newSprites[i] = newObj.transform.GetChild(i).GetComponent<tk2dSprite>();
        }
        for(int i = 0; i < obj.transform.childCount; ++i) {
            oldSprites[i] = obj.transform.GetChild(i).GetComponent<tk2dSprite>();
        }

        if(cnt >= 0) {
            UpgradeParticles[cnt].gameObject.SetActive(true);
            UpgradeParticles[cnt].transform.position = new Vector3(newSprites[0].transform.position.x, newSprites[0].transform.position.y, UpgradeParticles[0].transform.position.z);
            UpgradeParticles[cnt].Play(true);
        }
        float t = 1f;
        while(t > 0f) {
            foreach(tk2dSprite spr in oldSprites) {
                spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, t);
            }
            foreach(tk2dSprite spr in newSprites) {
                spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1f - t);
            }
            yield return null;
            t -= 2f * Time.deltaTime;
        }
        // The old sprites get full alpha back before obj is deactivated, so the group is opaque
        // whenever it is next enabled.
        foreach(tk2dSprite spr in oldSprites) {
            spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1f);
        }
        obj.SetActive(false);
        foreach(tk2dSprite spr in newSprites) {
            spr.color = new Color(spr.color.r, spr.color.g, spr.color.b, 1f);
        }
        yield return null;
        if(cnt >= 0 && UpgradeParticles[cnt].gameObject.activeInHierarchy) {
            while(UpgradeParticles[cnt].IsAlive(true)) {
                yield return null;
            }
            UpgradeParticles[cnt].gameObject.SetActive(false);
        }
    }
}
