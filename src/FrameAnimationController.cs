/*
 * Plays sprite animations by looking up an AnimationGroup for an ANIMATIONTYPE and passing its
 * frames, frame rate and loop count to a FramePlayer. Enabling the object starts defaultAni. Each
 * ChangeAnimation replaces the stored completion callback and restarts the player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimationGroup
{
    public ANIMATIONTYPE type = ANIMATIONTYPE.Idle;
    public List<Sprite> sequence = new List<Sprite>();
    public float frameRate = 20f;
    public int playTime = -1;
}
public class FrameAnimationController : MonoBehaviour
{
    public FramePlayer player;
    public List<AnimationGroup> allAnimations;

    public ANIMATIONTYPE defaultAni = ANIMATIONTYPE.Idle;
    Dictionary<int, AnimationGroup> mAnimationMap = new Dictionary<int, AnimationGroup>();
    Callback mCallback;
    ANIMATIONTYPE mCurrType = ANIMATIONTYPE.Idle;
    ANIMATIONTYPE mWaitAniTp;

    private void OnEnable()
    {
        ChangeAnimation(defaultAni);
    }

    public void ChangeAnimation(ANIMATIONTYPE aNIMATIONTYPE)
    {
        ChangeAnimation(aNIMATIONTYPE, null);
    }
    public void ChangeAnimation(ANIMATIONTYPE aNIMATIONTYPE, Callback callback)
    {
        mCallback = callback;
        NowChange((ushort)aNIMATIONTYPE);
    }

    public Dictionary<int, AnimationGroup> AnimationMap
    {
        get
        {
            // Filled only while empty, so later edits to allAnimations are not seen. Entries that
            // share a type overwrite earlier ones under the same ushort key.
            if (mAnimationMap.Count <= 0)
            {
                foreach (var item in allAnimations)
                {
                    mAnimationMap[(ushort)item.type] = item;
                }
            }
            return mAnimationMap;
        }
    }

    void NowChange(int aniid)
    {
        // On an inactive object the type is only recorded; nothing plays.
        if (!gameObject.activeSelf)
        {
            mWaitAniTp = (ANIMATIONTYPE)(ushort)aniid;
            return;
        }

        // An unknown type leaves the player untouched, though the callback has already been
        // replaced.
        if (AnimationMap.ContainsKey(aniid))
        {
            AnimationGroup ag = AnimationMap[aniid];
            mWaitAniTp = (ANIMATIONTYPE)(ushort)aniid;
            mCurrType = (ANIMATIONTYPE)(ushort)aniid;
            // Stops the player from deactivating this object when its loops run out.
            player.autoDisable = false;
            player.frameRate = ag.frameRate;
            player.playTime = ag.playTime;
            player.Play(ag.sequence, () =>
            {
                // Read when playback ends, so the callback from the latest ChangeAnimation is the
                // one that runs.
                if (mCallback != null)
                {
                    mCallback();
                }
            });
        }
    }
}
