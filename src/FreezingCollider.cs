/*
 * Turns the base collider's hook calls into events: a freeze hit on a collider that accepts
 * connections raises ON_FREEZE and then ON_DESTROY, a bounce raises ON_BOUNCED_OFF, and an edge
 * contact raises ON_DESTROY alone. The freeze hook only runs when this collider's Type is FREEZE.
 */
using UnityEngine;

public class FreezingCollider : ObjectsCollider {

    public delegate void Freeze(FreezingCollider freezer);
    public delegate void BouncedOff(ObjectsCollider objectCollider);
    public delegate void DestroyFreezer(FreezingCollider freezer);

    public event Freeze ON_FREEZE;
    public event BouncedOff ON_BOUNCED_OFF;
    public event DestroyFreezer ON_DESTROY;

    protected override void OnFreezeCollision(ObjectsCollider objectCollider)
    {
        // A freeze hit on a collider that refuses connections does nothing, not even a bounce
        // event.
        if (objectCollider.AcceptConnection)
        {
            if (ON_FREEZE != null)
            {
                ON_FREEZE(this);
            }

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

    /// <summary>
    /// Leaves the object in place: it only resets the rotation and hands this instance to
    /// ON_DESTROY listeners.
    /// </summary>
    private void Destroy()
    {
        this.transform.rotation = Quaternion.identity;

        if (ON_DESTROY != null)
        {
            ON_DESTROY(this);
        }
    }

}
