/*
 * Stacks character pieces by joining one onto another with two hinge joints when they touch. Awake
 * sets the type to SMIGHTY, so the base class routes contacts within 0.3 horizontally to
 * OnSmightyCollision. That method either connects the pieces, pushes this piece away from a frozen
 * one, or reports a bounce, raising ON_CONNECTED or ON_BOUNCED_OFF. Destroy undoes the joints and
 * flags and raises ON_DESTROY.
 */
using UnityEngine;
using System.Collections;

public class SmightyCharacterCollider : ObjectsCollider {

    public delegate void Connected(SmightyCharacterCollider smighty);
    public delegate void BouncedOff(ObjectsCollider objectCollider);

    public delegate void DestroySmighty(SmightyCharacterCollider smighty);

    public event Connected ON_CONNECTED;
    public event BouncedOff ON_BOUNCED_OFF;

    public event DestroySmighty ON_DESTROY;

    public PhysicsMaterial2D BouncingMaterial;
    public PhysicsMaterial2D FrictionMaterial;

    public HingeJoint2D LeftMotor;
    public HingeJoint2D RightMotor;

    private void Awake()
    {
        ObjectsColliderType = ColliderType.SMIGHTY;
    }

    protected override void OnSmightyCollision(ObjectsCollider objectCollider)
    {
        // On connection, the accepting role moves from the other collider to this one, so this
        // piece, not the one below it, takes the next connection.
        if(objectCollider.AcceptConnection &&  !IsConnected && !objectCollider.IsFreezed)
        {
            Debug.Log("SMIGHTY CONNECTED");

            ConnectCollider(objectCollider);

            objectCollider.AcceptConnection = false;
            this.AcceptConnection = true;
            this._IsConnected = true;

            if (ON_CONNECTED != null)
            {
                ON_CONNECTED(this);
            }
        }
        else if(objectCollider.IsFreezed)
        {
            Debug.Log("SMIGHTY FREEZE BOUNCED OFF");

            // The push is 300 along x, away from the frozen collider, plus 300 upward: with the
            // frozen collider at x 1 and this one at x 2, the force is (300, 300).
            this.GetComponent<Rigidbody2D>().AddForce(new Vector2(objectCollider.transform.position.x < this.transform.position.x ? 300f : -300f, 300f));

            OnObjectBouncedOff(objectCollider);
        }
        else if (!IsConnected && objectCollider.IsConnected && !objectCollider.AcceptConnection && !(objectCollider is SmightyStackPlateCollider))
        {
            Debug.Log("SMIGHTY BOUNCED OFF");

            OnObjectBouncedOff(objectCollider);
        }
    }

    protected override void OnObjectBouncedOff(ObjectsCollider objectCollider)
    {
        if(ON_BOUNCED_OFF != null)
        {
            ON_BOUNCED_OFF(objectCollider);
        }
    }

    public void ConnectCollider(ObjectsCollider objectCollider)
    {
        Rigidbody2D physics = this.gameObject.GetComponent<Rigidbody2D>();
        BoxCollider2D boxCollider = GetComponent<BoxCollider2D>();
        BoxCollider2D objectCollider2D = objectCollider.GetComponent<BoxCollider2D>();

        transform.rotation = objectCollider.transform.rotation;

        // Places this piece on top of the other one: with the other at y 3 and a box height of 1,
        // y becomes 3 + 0.5 + 0.1 = 3.6, and z is kept.
        transform.localPosition = new Vector3(objectCollider.transform.localPosition.x, objectCollider.transform.localPosition.y + GetComponent<BoxCollider2D>().size.y/2f + 0.1f, transform.localPosition.z);
        transform.SetAsLastSibling();

        // The anchors are this box's bottom edge and the other box's top edge, each raised by 0.5;
        // with heights of 1 and zero offsets they come to 0 and 1.
        float yCenterBoxCollider = (-boxCollider.size.y / 2f) + boxCollider.offset.y + 0.5f;
        float yCenterPlatformCollider = (objectCollider2D.size.y / 2f) + objectCollider2D.offset.y  + 0.5f;

        LeftMotor.connectedBody = objectCollider.GetComponent<Rigidbody2D>();
        RightMotor.connectedBody = objectCollider.GetComponent<Rigidbody2D>();

        LeftMotor.anchor = new Vector2(0, yCenterBoxCollider);
        RightMotor.anchor = new Vector2(0, yCenterBoxCollider);

        LeftMotor.connectedAnchor = new Vector2(0, yCenterPlatformCollider);
        RightMotor.connectedAnchor = new Vector2(0, yCenterPlatformCollider);


        LeftMotor.useMotor = false;
        RightMotor.useMotor = false;

        LeftMotor.enabled = true;
        RightMotor.enabled = true;

        // The negative scale reverses world gravity and multiplies it by 45, while heavy drag
        // damps the joined piece.
        physics.gravityScale = -45;
        physics.drag = 17;
        physics.angularDrag = 17;

        GetComponent<BoxCollider2D>().sharedMaterial = FrictionMaterial;
    }

    public void Destroy()
    {
        LeftMotor.connectedBody = null;
        RightMotor.connectedBody = null;

        LeftMotor.enabled = false;
        RightMotor.enabled = false;

        this.transform.rotation = Quaternion.identity;

        this.IsConnected = false;
        this.AcceptConnection = false;
        this.IsFreezed = false;

        if (ON_DESTROY != null)
        {
            ON_DESTROY(this);
        }
    }

    protected override void OnDestroyCollision()
    {
        // An edge contact only resets a loose piece, one that is neither joined nor open to joins.
        if (!this._IsConnected && !this._AcceptConnection && this._IsPhysicsEnabled)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Waits delay seconds, then runs updateAction; like any coroutine it only runs when started
    /// with StartCoroutine.
    /// </summary>
    IEnumerator Timer(float delay, System.Action updateAction)
    {
        yield return new WaitForSeconds(delay);
        updateAction();
    }
}
