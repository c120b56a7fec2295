/*
 * Pointer handler for a UI element. Pressing tweens its scale to 0.9 and releasing tweens it back
 * to 1, each over 0.3 seconds and each with an optional callback. A click calls onClick first and
 * then plays the sound chosen by m_audioType. Each callback gets this button's GameObject.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler
{
    /// <summary>
    /// This nested enum hides the global AudioType inside this class, so the sound calls below
    /// spell out global::AudioType.
    /// </summary>
    public enum AudioType
    {
        None,
        Button,
        Button1,
        Button2
    }

    public delegate void VoidDelegate(GameObject go);
    public VoidDelegate onClick; //单击
    public VoidDelegate onDown; //点击 
    public VoidDelegate onUp; //抬起

    /// <summary>
    /// Defaults to Button1; None matches no switch case, so no sound plays.
    /// </summary>
    private AudioType m_audioType = AudioType.Button1;

    private void OnEnable()
    {
    }

    public void SetAudioType(AudioType _type)
    {
        m_audioType = _type;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The tween starts on every press; if a release comes within 0.3 seconds, its tween takes
        // over.
        gameObject.transform.DOScale(0.9f, 0.3f);
        if (onDown != null)
        {
            onDown(gameObject);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        gameObject.transform.DOScale(1.0f, 0.3f);
        if (onUp != null)
        {
            onUp(gameObject);
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
        // The sound plays after the click callback and only on a full click, not on press or
        // release alone.
        switch (m_audioType)
        {
            case AudioType.Button:
                SEHAudioManager.Instance.PlayAudio("Button", false, true, global::AudioType.Sound);
                break;
            case AudioType.Button1:
                SEHAudioManager.Instance.PlayAudio("Button1", false, true, global::AudioType.Sound);
                break;
            case AudioType.Button2:
                SEHAudioManager.Instance.PlayAudio("Button2", false, true, global::AudioType.Sound);
                break;
        }
    }
    public virtual void OnPointerExit(PointerEventData eventData)
    {
    }

    /// <summary>
    /// Assigning replaces any handler bound earlier rather than adding to it, and passing null
    /// removes the handler.
    /// </summary>
    public virtual void OnBindEventClick(VoidDelegate vd)
    {
        this.onClick = vd;
    }

    public virtual void OnBindEventDown(VoidDelegate vd)
    {
        this.onDown = vd;

    }

    public virtual void OnBindEventUp(VoidDelegate vd)
    {
        this.onUp = vd;
    }
}
