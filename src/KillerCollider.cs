/*
 * Reports killer hits as events, like the freezing collider, when this collider's Type is KILL. A
 * Used flag limits ON_KILL to one call per enabled instance, while ON_DESTROY is raised on every
 * accepted hit and on every edge contact.
 */
using UnityEngine;

public class KillerCollider : ObjectsCollider
{

    public delegate void Kill(KillerCollider killer);
    public delegate void BouncedOff(ObjectsCollider objectCollider);
    public delegate void DestroyKiller(KillerCollider killer);

    public event DestroyKiller ON_DESTROY;
    public event Kill ON_KILL;
    public event BouncedOff ON_BOUNCED_OFF;

    // Use this for initialization
    void Start()
    {

    }

    protected override void OnKillerCollision(ObjectsCollider objectCollider)
    {
        if (objectCollider.AcceptConnection)
        {
            // A character hit also plays its bounced-off effect, through the SmightyCharacter
            // component on that character's object.
            if(objectCollider is SmightyCharacterCollider)
            {
                objectCollider.GetComponent<SmightyCharacter>().PlayBouncedOffEffect();
            }

            if (ON_KILL != null)
            {
                if(!Used)
                    ON_KILL(this);
            }

            // Set even when ON_KILL has no listeners, so a listener added later gets no kill until
            // OnEnable clears the flag.
            Used = true;

            Destroy();
        }
    }

    protected override void OnObjectBouncedOff(ObjectsCollider objectCollider)
    {
        if (ON_BOUNCED_OFF != null)
        {
            ON_BOUNCED_OFF(objectCollider);
        }
    }

    protected override void OnDestroyCollision()
    {
        Destroy();
    }

    protected bool Used = false;

    // A pooled killer is reused: its kill is counted again once it is active again.
    void OnEnable()
    {
        Used = false;
    }

    private void Destroy()
    {
        this.transform.rotation = Quaternion.identity;

        if (ON_DESTROY != null)
        {
            ON_DESTROY(this);
        }
    }

}
