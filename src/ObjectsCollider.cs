/*
 * Sorts every 2D contact into an outcome and calls a virtual hook that subclasses override; the
 * hooks here are empty. Nothing happens unless IsPhysicsEnabled is set. In that case an
 * EdgeCollider2D contact calls OnDestroyCollision. Any other contact compares the horizontal
 * distance between the two objects with a threshold chosen by this collider's own Type, then calls
 * either the hit hook or OnObjectBouncedOff. The serialized flags are plain fields behind public
 * properties; subclasses share them and read them on the other collider during a hit.
 */
using UnityEngine;

public class ObjectsCollider : MonoBehaviour {

    #region SERIALISABLE PROPERTIES

    [SerializeField]
    protected ColliderType ObjectsColliderType = ColliderType.EMPTY;

    public ColliderType Type
    {
        get { return ObjectsColliderType; }
        set { ObjectsColliderType = value; }
    }

    [SerializeField]
    protected bool _IsConnected = false;

    public bool IsConnected
    {
        get { return _IsConnected; }
        set { _IsConnected = value; }
    }

    [SerializeField]
    protected bool _IsPhysicsEnabled = false;

    public bool IsPhysicsEnabled
    {
        get { return _IsPhysicsEnabled; }
        set { _IsPhysicsEnabled = value; }
    }

    [SerializeField]
    protected bool _IsFreezed = false;

    public bool IsFreezed
    {
        get { return _IsFreezed; }
        set { _IsFreezed = value; }
    }
    [SerializeField]
    protected bool _AcceptConnection = false;

    public bool AcceptConnection
    {
        get { return _AcceptConnection; }
        set { _AcceptConnection = value; }
    }

    #endregion

    public enum ColliderType
    {
        EMPTY,
        SMIGHTY,
        FREEZE,
        KILL,
        BONUS,
        PLATE,
        COUNT
    }

    protected virtual void OnCollisionEnter2D(Collision2D collision)
    {
        try
        {

            if (collision.collider is EdgeCollider2D && IsPhysicsEnabled)
            {
                OnDestroyCollision();
            }
            else if (IsPhysicsEnabled)
            {

                // If the other object has no ObjectsCollider, the next line throws; the catch
                // below logs the exception and the contact is ignored.
                ObjectsCollider objectsCollider = collision.collider.gameObject.GetComponent<ObjectsCollider>();

                //Calculate absolute bound position

                float xObjectAbsDifference = Mathf.Abs(objectsCollider.transform.localPosition.x - transform.localPosition.x);

                // The branch is chosen by this collider's Type, not the other collider's: FREEZE
                // uses 0.5, KILL uses 0.6 and every other type uses 0.3. For a FREEZE collider at
                // x 2.0, another at 2.4 gives 0.4 and a freeze hit, while one at 2.7 gives 0.7 and
                // a bounce.
                if (ObjectsColliderType == ColliderType.FREEZE)
                {
                    if (xObjectAbsDifference < 0.5f)
                    {
                        OnFreezeCollision(objectsCollider);
                    }
                    else
                    {
                         OnObjectBouncedOff(objectsCollider);
                    }
                }
                else if (ObjectsColliderType == ColliderType.KILL)
                {
                    if (xObjectAbsDifference < 0.6f)
                    {
                        OnKillerCollision(objectsCollider);
                    }
                    else
                    {
                        OnObjectBouncedOff(objectsCollider);
                    }
                }
                else
                {
                    if (xObjectAbsDifference < 0.3f)
                    {
                        OnSmightyCollision(objectsCollider);
                    }
                    else
                    {
                        OnObjectBouncedOff(objectsCollider);
                    }
                }
                
            }
        }
        catch (System.Exception ex)
        {

            Debug.Log(ex);
        }
    }

    protected virtual void OnObjectBouncedOff(ObjectsCollider objectCollider)
    {

    }

    protected virtual void OnSmightyCollision(ObjectsCollider objectCollider)
    {

    }

    protected virtual void OnFreezeCollision(ObjectsCollider objectCollider)
    {

    }

    protected virtual void OnKillerCollision(ObjectsCollider objectCollider)
    {

    }

    protected virtual void OnDestroyCollision()
    {

    }

}
