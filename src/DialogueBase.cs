/*
 * Base for modal dialogues. Assigning ModalDialogueController subscribes four lifecycle handlers;
 * each ignores events for other dialogue objects and forwards matching ones to a virtual hook that
 * subclasses override. Between being opened and starting to close, the dialogue routes the escape
 * key to the virtual OnClose. Open and close also play a UI sound, and every handler logs and
 * swallows its exceptions.
 */
using UnityEngine;
using Mitatro;

public class DialogueBase : MonoBehaviour
{
    internal EDialogueType type;
    public EDialogueType Type { get { return type; } set { type = value; } }

    [SerializeField]
    protected ModalDialogueController controller;
    public ModalDialogueController ModalDialogueController
    {
        get { return controller; }

        // Every assignment adds the four handlers without removing any from a previous controller,
        // so assigning the same controller twice makes each hook run twice. A null value throws on
        // the first subscription, and that exception is only logged.
        set 
        {
            try
            {
                controller = value;

                controller.OnOpen += OnOpen;
                controller.OnOpened += OnOpened;
                controller.OnClose += OnClose;
                controller.OnClosed += OnClosed;
            }

            catch(System.Exception e)
            {
                Debug.Log(e);
            }
            
        }
    }

    void OnOpen(GameObject dialogue)
    {
        try
        {
            // Events for other GameObjects are ignored, so several dialogues can listen to one
            // controller.
            if (dialogue == gameObject)
            {
                OnModalDialogueOpen();

                SoundManager.instance.Play("UIMove", 0, 0.3F, ESoundChannel.FX);
            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
        }
        
    }

    void OnOpened(GameObject dialogue)
    {
        try
        {
            if (dialogue == gameObject)
            {
                // Escape is subscribed once the dialogue is fully opened and removed when closing
                // starts, so it is only heard while the dialogue is open.
                TouchDetector.OnKeyEscape += OnTouchDetector;

                OnModalDialogueOpened();
            }
        }

        catch (System.Exception e)
        {
            Debug.Log(e);
        }
       
    }

    void OnClose(GameObject dialogue)
    {
        try
        {
            if (dialogue == gameObject)
            {
                TouchDetector.OnKeyEscape -= OnTouchDetector;
                OnModalDialogueClose();

                SoundManager.instance.Play("UIMove", 0, 0.3F, ESoundChannel.FX);
            }
        }

        catch (System.Exception e)
        {
            Debug.Log(e);
        }
        
    }

    void OnClosed(GameObject dialogue)
    {
        try
        {
            if (dialogue == gameObject)
            {
                OnModalDialogueClosed();

            }
        }
        catch(System.Exception e)
        {
            Debug.Log(e);
        }
       
    }


    protected virtual void OnModalDialogueOpen()
    {

    }

    protected virtual void OnModalDialogueOpened()
    {

    }

    protected virtual void OnModalDialogueClose()
    {

    }

    protected virtual void OnModalDialogueClosed()
    {

    }


    /// <summary>
    /// This overload is separate from the private OnClose(GameObject); it is the one the escape key
    /// reaches.
    /// </summary>
    protected virtual void OnClose()
    {

    }

    protected virtual void OnDestroy()
    {

        try
        {
            // If controller is null, the first removal throws and the escape unsubscription below
            // is skipped.
            controller.OnOpen -= OnOpen;
            controller.OnOpened -= OnOpened;
            controller.OnClose -= OnClose;
            controller.OnClosed -= OnClosed;
            TouchDetector.OnKeyEscape -= OnTouchDetector;
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

    private void OnTouchDetector()
    {
        try
        {
            OnClose();
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }
    }

}
