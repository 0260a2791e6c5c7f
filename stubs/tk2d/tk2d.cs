// Stand-in for 2D Toolkit's sprite animation (tk2d): clips of frames played at their fps, frame events and completion.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    public string eventInfo = "";
    public bool triggerEvent;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode
    {
        Loop,
        Once,
    }

    public string name;
    public float fps = 30f;
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public WrapMode wrapMode = WrapMode.Loop;
}

/// <summary>A library of clips. An asset in tk2d: not [Serializable] here, so clones share it by reference.</summary>
public class tk2dSpriteAnimation
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimationClip GetClipByName(string name) => Array.Find(clips, c => c != null && c.name == name);
}

public class tk2dSprite : MonoBehaviour
{
    [field: SerializeField]
    public bool FlipX { get; set; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public tk2dSpriteAnimation Library;

    // Events are not serialized: a clone starts with no listeners.
    [NonSerialized]
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;
    [NonSerialized]
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    tk2dSpriteAnimationClip currentClip;
    bool playing;
    float clipTime;
    int shownFrame;

    public bool IsPlaying(string name) => playing && currentClip != null && currentClip.name == name;

    /// <summary>Starts the clip at frame 0; does nothing when it is already playing.</summary>
    public void Play(string name)
    {
        if (IsPlaying(name))
        {
            return;
        }
        var clip = Library?.GetClipByName(name);
        if (clip == null)
        {
            Debug.LogError("Unable to find clip named '" + name + "' in library");
            return;
        }
        currentClip = clip;
        playing = true;
        clipTime = 0f;
        shownFrame = -1;
        Engine.Print("tk2d " + gameObject.name + ": " + name);
    }

    void Update()
    {
        var clip = currentClip;
        if (!playing || clip.frames == null || clip.frames.Length == 0)
        {
            return;
        }
        int count = clip.frames.Length;
        // The first step shows frame 0; later ones advance at the clip's fps.
        if (shownFrame >= 0)
        {
            clipTime += Time.deltaTime * clip.fps;
        }
        int target = (int)(clipTime + 1e-4f);
        // Shows each frame passed, raising the events of the frames shown.
        while (shownFrame < target)
        {
            shownFrame++;
            if (shownFrame >= count)
            {
                if (clip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
                {
                    playing = false;
                    shownFrame = count - 1;
                    AnimationCompleted?.Invoke(this, clip);
                    return;
                }
                shownFrame -= count;
                target -= count;
                clipTime -= count;
            }
            var frame = clip.frames[shownFrame];
            if (frame.triggerEvent || !string.IsNullOrEmpty(frame.eventInfo))
            {
                AnimationEventTriggered?.Invoke(this, clip, shownFrame);
                if (clip != currentClip || !playing)
                {
                    return;
                }
            }
        }
    }
}
