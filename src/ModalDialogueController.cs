/*
 * A singleton Unity overlay that queues modal dialogue GameObjects and shows one at a time. To
 * show one, it reparents the content under container, slides container in from an edge with
 * LeanTween while fading this object's backdrop Image, and later slides out the same way in
 * reverse. dialogStack keeps the shown dialogue at index 0. When a close animation ends,
 * onCloseComplete removes that entry and opens whatever is now first, or hides the overlay once
 * the stack is empty. Only one move tween id and one alpha tween id are tracked, so each new
 * animation first cancels the running pair. OnOpen, OnOpened, OnClose and OnClosed fire as a
 * dialogue starts and finishes opening and closing.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class ModalDialogueController : MonoBehaviour
{

    /// <summary>
    /// Values start at 1. For any value matching none of the four cases, such as 0, getPosition
    /// keeps the container's current position.
    /// </summary>
    public enum EModalAnimationDirection
    {
        Left = 1,
        Right,
        Top,
        Bottom
    }

    /// <summary>
    /// Waiting marks a dialogue that is queued or was pushed aside by a forced open. close() acts
    /// only on a dialogue that is Opening or Opened.
    /// </summary>
    private enum EModalState
    {
        Waiting = 0,
        Opening,
        Opened,
        Closing,
        Closed
    }

    public delegate void StateChanged(GameObject dialogue);

    public event StateChanged OnOpen;
    public event StateChanged OnOpened;
    public event StateChanged OnClose;
    public event StateChanged OnClosed;

    public static ModalDialogueController instance;

    public bool KeepOnTop = true;

    #region MODAL MEMBERS

    private class Dialogue
    {
        public GameObject content;
        /// <summary>
        /// These defaults are always replaced by open's arguments, which themselves default to 0.5
        /// transparency and 0.3 seconds each way.
        /// </summary>
        public float modalTransparency = 0.8f;
        public EModalAnimationDirection directionIn;
        public EModalAnimationDirection directionOut;
        public EModalState state;

        public float animationSpeedIn = 0.8f;
        public float animationSpeedOut = 0.8f;
        /// <summary>
        /// Seconds to wait after the open animation finishes before closing automatically; 0 or
        /// less disables this.
        /// </summary>
        public float autoClose;
        public LeanTweenType ease;
    }

    public GameObject container;
    /// <summary>
    /// While false, open ignores requests unless forceOpen is set; dialogues already queued are not
    /// affected.
    /// </summary>
    private bool active = true;
    private Dialogue currentDialog = null;
    private List<Dialogue> dialogStack = new List<Dialogue>();

    private Image background;

    #endregion

    #region ANIMATIONS MEMBERS

    /// <summary>
    /// LeanTween ids of the current move and fade, where 0 means none; cancelAnimation resets both
    /// to 0.
    /// </summary>
    private int alphaAnimationId = 0;
    private int moveAnimationId = 0;

    #endregion

    private void Awake()
    {

        // A later instance of this component would overwrite instance. The overlay starts hidden
        // until internalOpen activates it.
        instance = this;

        background = gameObject.GetComponent<Image>();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds a new array of the queued contents in stack order, so changing the array does not
    /// change the queue.
    /// </summary>
    public GameObject[] dialogues
    {
        get
        {
            GameObject[] go = new GameObject[dialogStack.Count];
            for (var i = 0; i < dialogStack.Count; i++)
            {
                var d = dialogStack[i];
                go[i] = d.content;
            }
            return go;
        }
    }

    public GameObject CurrentDialogue
    {
        get
        {
            if (currentDialog != null)
            {
                return currentDialog.content;
            }

            return null;
        }
    }

    public int count
    {
        get
        {
            return dialogStack.Count;
        }
    }

    public bool isActive
    {
        get
        {
            return active;
        }
        set
        {
            active = value;
        }
    }

    #region PUBLIC METHODS

    /// <summary>
    /// A normal open appends to the stack and shows the dialogue only if the stack was empty. For
    /// example, opening A and then B shows A, and B opens after A closes. forceOpen puts the
    /// dialogue at the front and makes it current at once, and the dialogue it displaces goes back
    /// to waiting.
    /// </summary>
    public void open(GameObject dialogue, float autoClose = 0f, EModalAnimationDirection slideInDirection = ModalDialogueController.EModalAnimationDirection.Bottom, EModalAnimationDirection slideOutDirection = ModalDialogueController.EModalAnimationDirection.Bottom, LeanTweenType ease = LeanTweenType.easeInCubic, float speedIn = 0.3f, float speedOut = 0.3f, float backgroundTransparency = 0.5f, bool forceOpen = false)
    {

        if (!active && !forceOpen)
            return;

        Dialogue newDialog = new Dialogue();
        newDialog.content = dialogue;
        newDialog.directionIn = slideInDirection;
        newDialog.directionOut = slideOutDirection;

        newDialog.autoClose = autoClose;

        newDialog.ease = ease;
        newDialog.animationSpeedIn = speedIn;
        newDialog.animationSpeedOut = speedOut;

        newDialog.modalTransparency = backgroundTransparency;

        newDialog.state = EModalState.Waiting;

        if (forceOpen)
        {
            dialogStack.Insert(0, newDialog);
            var prevDialogue = currentDialog;
            currentDialog = newDialog;
            if (prevDialogue != null)
            {
                // A closing dialogue ends in onCloseComplete, which opens the stack's first: the new one.
                if (prevDialogue.state == EModalState.Closing)
                    return;
                // The shown dialogue is set back to Waiting and stays in the stack at index 1, so
                // it can reopen later. It slides out and is hidden, and the new dialogue then
                // opens only if it is still current and waiting.
                cancelAnimation();
                prevDialogue.state = EModalState.Waiting;
                startCloseAnimation(prevDialogue, () =>
                    {
                        if(prevDialogue!=null && prevDialogue.content!=null) prevDialogue.content.SetActive(false);
                        if(currentDialog!=null && currentDialog.state == EModalState.Waiting) internalOpen(currentDialog);
                    });
            }
            else
            {
                internalOpen(newDialog);
            }
        }
        else
        {
            dialogStack.Add(newDialog);
            // Later dialogues stay queued until onCloseComplete brings each one to the front.
            if (dialogStack.Count == 1)
            {
                currentDialog = newDialog;
                internalOpen(newDialog);
            }
        }
    }

    private void internalOpen(Dialogue dialogue)
    {
        // The start point is computed before the overlay is activated and raised to the last
        // sibling, so the overlay draws above the other siblings.
        var pos = getPosition(dialogue.directionIn);

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        gameObject.transform.SetAsLastSibling();
        container.transform.localPosition = pos;

        try
        {
            dialogue.content.SetActive(true);
            // With worldPositionStays false, the content keeps its local layout values under
            // container, and it is then centred at the origin.
            dialogue.content.transform.SetParent(container.transform, false);
            dialogue.content.transform.localPosition = Vector3.zero;

            dialogue.state = EModalState.Opening;

            cancelAnimation();

            // Moving container to the origin brings the dialogue on screen, and when the move
            // completes the dialogue is marked Opened.
            moveAnimationId = LeanTween.move(container.transform as RectTransform, new Vector3(0,0,0), dialogue.animationSpeedIn).setEase(dialogue.ease).setOnComplete(() =>
                {
                    onOpenComplete(dialogue);
                }).id;

            // The fade runs 0.1 s shorter than the slide; for example, a 0.3 s slide has a 0.2 s
            // fade. setRecursive(false) limits the fade to the backdrop Image and leaves the
            // children alone.
            alphaAnimationId = LeanTween.alpha(gameObject.transform as RectTransform, dialogue.modalTransparency, dialogue.animationSpeedIn-0.1f).setFrom(0).setEase(dialogue.ease).setRecursive(false).id;

        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
            // If any step fails, the dialogue is treated as closed: it is removed from the stack
            // and the next one opens, so the queue keeps moving.
            onCloseComplete(dialogue);
        }

        if (OnOpen != null && dialogue != null && dialogue.content != null)
            OnOpen(dialogue.content);
    }

    private void onOpenComplete(Dialogue dialogue)
    {
        // The content must carry a DialogueBase component, because its type name is read here
        // without a null check.
        Debug.Log("MODAL OPENED " + dialogue.content.GetComponent<DialogueBase>().GetType().Name);
        dialogue.state = EModalState.Opened;

        if (OnOpened != null && dialogue != null && dialogue.content != null)
            OnOpened(dialogue.content);

        if (dialogue.autoClose > 0)
        {
            StartCoroutine(closeDelay(dialogue.autoClose, dialogue));
        }
    }

    /// <summary>
    /// Closes only the current dialogue, and only while it is Opening or Opened. Calls made during
    /// Closing or Waiting are ignored, so a second close during the slide-out does nothing.
    /// </summary>
    public void close()
    {
        if (currentDialog != null)
        {
            if (currentDialog.state != EModalState.Opening && currentDialog.state != EModalState.Opened)
                return;

            cancelAnimation();

            Dialogue prevDialogue = currentDialog;

            prevDialogue.state = EModalState.Closing;

            // The stack entry stays in place until the slide-out ends; onCloseComplete then
            // removes it and advances the queue.
            startCloseAnimation(prevDialogue, () =>
                {
                    onCloseComplete(prevDialogue);
                });

            if (OnClose != null && prevDialogue.content != null)
                OnClose(prevDialogue.content);
        }
    }

    /// <summary>
    /// Removes the first stack entry equal to this dialogue, hides its content, raises OnClosed,
    /// and then opens the new first entry or deactivates the overlay.
    /// </summary>
    private void onCloseComplete(Dialogue dialogue)
    {

        cancelAnimation();

        dialogue.state = EModalState.Closed;
        if (currentDialog == dialogue)
        {
            currentDialog = null;
        }

        try
        {
            for (int i = 0; i < dialogStack.Count; i++)
            {
                if (dialogStack[i] == dialogue)
                {
                    dialogStack.RemoveAt(i);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }


        if(dialogue.content!=null)
        {
            dialogue.content.SetActive(false);

            if (OnClosed != null)
                OnClosed(dialogue.content);
        }

        if (dialogStack.Count > 0)
        {
            // The next current dialogue is always index 0. After a forced open this is the forced
            // dialogue, and the one it displaced comes right after it.
            currentDialog = dialogStack[0];
            internalOpen(currentDialog);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// If the content is the current dialogue, it animates out through close(). A queued content is
    /// dropped from the stack with no events and no change to its active state.
    /// </summary>
    public void close(GameObject dialogue)
    {
        for (int i = 0; i < dialogStack.Count; i++)
        {
            var d = dialogStack[i];
            if (d.content == dialogue)
            {
                if (dialogue == currentDialog.content)
                {
                    close();
                }
                else
                {
                    dialogStack.RemoveAt(i);
                }
                break;
            }
        }

    }

    /// <summary>
    /// Drops every entry after index 0 without animations or events, then closes the shown dialogue
    /// if closeCurrent is true. With false, the current dialogue stays open on its own.
    /// </summary>
    public void closeAll(bool closeCurrent=true)
    {
        try
        {
            while (dialogStack.Count > 1)
            {
                dialogStack.RemoveAt(1);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(ex);
        }


        if (closeCurrent)
            close();
    }

    /// <summary>
    /// The slide-out always uses easeOutCubic, whatever ease the dialogue was opened with.
    /// onComplete is attached to the move only, not to the fade.
    /// </summary>
    private void startCloseAnimation(Dialogue dialogue, Action onComplete)
    {
        var pos = getPosition(dialogue.directionOut);

        moveAnimationId = LeanTween.move(container.transform as RectTransform, pos, dialogue.animationSpeedOut).setEase(LeanTweenType.easeOutCubic).setOnComplete(onComplete).id;

        alphaAnimationId = LeanTween.alpha(gameObject.transform as RectTransform, 0, dialogue.animationSpeedOut-0.1f).setFrom(dialogue.modalTransparency).setEase(LeanTweenType.easeOutCubic).setRecursive(false).id;
    }

    /// <summary>
    /// Cancelling the old tweens before starting new ones stops an earlier move from completing
    /// later and firing its open or close callback on the wrong dialogue.
    /// </summary>
    private void cancelAnimation()
    {
        if (moveAnimationId != 0)
        {
            if (LeanTween.isTweening(moveAnimationId))
            {
                Debug.Log("CANCEL MOVE TWEEN");
                LeanTween.cancel(container, moveAnimationId);
            }

            moveAnimationId = 0;
        }

        if (alphaAnimationId != 0)
        {
            LeanTween.cancel(gameObject, alphaAnimationId);
            alphaAnimationId = 0;
        }
    }

    private IEnumerator closeDelay(float delay, Dialogue dialogue)
    {
        yield return new WaitForSeconds(delay);
        // Closes only if this dialogue is still current when the delay ends, so a dialogue that
        // was already closed or pushed aside is left alone.
        if (currentDialog == dialogue)
            close();
    }

    /// <summary>
    /// Returns the point one container height or width away from the origin. For example, with a
    /// container 1920 units tall, Bottom gives (0, 1920, 0) and Top gives (0, -1920, 0).
    /// </summary>
    private Vector3 getPosition(EModalAnimationDirection direction)
    {
        var pos = container.transform.localPosition;

        var transform = container.transform as RectTransform;
        switch (direction)
        {
            case EModalAnimationDirection.Bottom:
                pos = new Vector3(0, transform.rect.height, 0);
                break;

            case EModalAnimationDirection.Top:
                pos = new Vector3(0, -transform.rect.height, 0);
                break;

            case EModalAnimationDirection.Left:
                pos = new Vector3(-transform.rect.width, 0, 0);
                break;

            case EModalAnimationDirection.Right:
                pos = new Vector3(transform.rect.width, 0, 0);
                break;
        }

        return pos;
    }

    #endregion

    #region ANIMATIONS

    // Update is called once per frame
    void Update()
    {
        // Checked every frame: if a sibling was added after the overlay, the overlay moves back to
        // last place so it keeps drawing above the rest.
        if (gameObject.activeSelf && transform.GetSiblingIndex() < transform.parent.childCount - 1 && KeepOnTop)
        {
            transform.SetAsLastSibling();
        }
    }

    #endregion
}
