/*
 * Moves a decorative sprite horizontally each frame and turns it around once it has fully left one
 * side of the screen, so it drifts back and forth.
 */
using UnityEngine;

public class ThemeObjectRenderer : MonoBehaviour 
{
    public SpriteRenderer Sprite;

    public enum Alignment
    {
        CENTER = 0,
        LEFT = 1,
        RIGHT = 2    
    }

    public float Speed = 8.0f;

    public Alignment Align = Alignment.CENTER;

    protected float screenHeight;
    protected float screenWidth;

    protected Vector3 leftMovement;
    protected Vector3 rightMovement;

    protected Vector3 movement;



	void Start () 
	{
        screenHeight = CameraExtensions.OrthographicBounds(Camera.main).size.y;
        screenWidth = CameraExtensions.OrthographicBounds(Camera.main).size.x;

        UpdateMovement();

        // LEFT starts moving right and RIGHT starts moving left. CENTER leaves movement at zero
        // until an edge check in Update sets it.
        switch (Align)
        {
            case Alignment.LEFT :
                movement = rightMovement;
                break;

            case Alignment.RIGHT :
                movement = leftMovement;
                break;
        }
	}
	
	// Update is called once per frame
    void Update () 
	{
        // The step applied here was built at the end of the previous frame, from that frame's
        // delta time.
        transform.position += movement;

        // Turns left only after the sprite's left edge passes the right screen edge, so the whole
        // sprite is off screen. The next check mirrors this on the left.
        if (transform.position.x - Sprite.bounds.size.x / 2.0f >screenWidth / 2.0f ) 
        {
            movement = leftMovement;
        }

        if(transform.position.x +  Sprite.bounds.size.x / 2.0f < -screenWidth / 2.0f)
        {
            movement = rightMovement;
        }

        UpdateMovement();
        // Keeps the direction but takes this frame's step, so the speed does not depend on frame rate.
        movement = movement.x < 0 ? leftMovement : movement.x > 0 ? rightMovement : movement;
    }

    void UpdateMovement()
    {
        // Each frame's step is deltaTime divided by Speed, so a larger Speed is slower. With Speed
        // 8 at 60 fps, a frame moves about 0.0021 units, or 0.125 units a second.
        leftMovement = Vector3.left * (Time.deltaTime / Speed);
        rightMovement = Vector3.right * (Time.deltaTime / Speed);
    }
}
