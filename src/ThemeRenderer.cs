/*
 * Builds and scrolls a themed backdrop behind a character stack. Setting ThemeData draws a footer
 * fitted to the screen bottom, the plate sprite, the camera background color and ten decorative
 * objects in alternating columns above the footer. When a stack change meets the height condition,
 * a vertical move is queued. Moves run one at a time and shift the footer and all objects. After
 * each move, objects that left the screen are recycled to the other end. Most methods catch and
 * log their own exceptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ThemeRenderer : MonoBehaviour 
{
    public SmightyStack Stack;

    public SpriteRenderer Footer;
    public SpriteRenderer StackPlate;

    public SpriteRenderer Background; 

    protected Theme themeData;
    protected Data data;


    /// <summary>
    /// Roughly ordered bottom to top. Draw adds objects upward, and relocation appends recycled
    /// objects to the end or inserts them at the front.
    /// </summary>
    protected List<ThemeObjectRenderer> themeObjects;

    protected float screenWidth;
    protected float screenHeight;

    /// <summary>
    /// Queue of pending offsets. The first entry is the move currently running and is removed when
    /// its footer tween completes.
    /// </summary>
    protected List<float> moveStack;


    public float MoveDistance = 0.2f;
    public float MoveSpeed = 0.3f;

    protected enum MoveDirection
    {
        UP = 0,
        DOWN = 1
    };

    public Theme ThemeData
    {
        get { return themeData; }
        set
        {
            themeData = value;
            Draw();
        }
    }

	void Awake () 
	{
        try
        {
            data = Data.getInstance();

            Stack.ON_ADDED += OnSmightyAdded;
            Stack.ON_REMOVED += OnSmightyRemoved;

            themeObjects = new List<ThemeObjectRenderer>();

            moveStack = new List<float>();

            screenHeight = CameraExtensions.OrthographicBounds(Camera.main).size.y;
            screenWidth = CameraExtensions.OrthographicBounds(Camera.main).size.x;
        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void Draw()
    {
        try
        {
            Footer.sprite = themeData.footerSprite;
            // Scales the footer uniformly to the screen width, then rests its bottom edge on the
            // screen bottom. For example, a screen width of 10 and a sprite width of 5 give scale
            // 2.
            float footerScale = screenWidth / Footer.bounds.size.x;
            Footer.transform.localScale = new Vector3(footerScale, footerScale, footerScale);
            Footer.transform.position = new Vector3(0.0f, -screenHeight / 2.0f + Footer.bounds.size.y / 2.0f, 0.0f);

            StackPlate.sprite = themeData.plateSprite;

            Color backgroundColor = new Color();
            ColorUtility.TryParseHtmlString(themeData.backgroundColor, out backgroundColor);
            Camera.main.backgroundColor = backgroundColor;

            ThemeObjectRenderer.Alignment currentAlignment = ThemeObjectRenderer.Alignment.LEFT;

            // The ten objects alternate LEFT, RIGHT, LEFT and so on. Each starts within half its
            // width inside its own side edge, so it drifts toward the opposite side.
            for (int i = 0; i < 10; i++)
            {
                GameObject themeObjectHolder = Instantiate(Resources.Load<GameObject>("ThemeObjectRenderer"));
                ThemeObjectRenderer themeObject = themeObjectHolder.GetComponent<ThemeObjectRenderer>();

                themeObject.Sprite.sprite = RandomObject(themeData.objects).sprite;
                themeObject.Align = currentAlignment;
                // Speed between 4 and 8. A larger value moves slower in ThemeObjectRenderer.
                themeObject.Speed = UnityEngine.Random.Range(4.0f, 8.0f);
                Debug.Log("THEME RENEDERER SPEED - " + themeObject.Speed);

                float xPos = currentAlignment == ThemeObjectRenderer.Alignment.LEFT ?
                    -screenWidth / 2.0f + Random.Range(0.0f, themeObject.Sprite.bounds.size.x / 2.0f) :
                    screenWidth / 2.0f - Random.Range(0.0f, themeObject.Sprite.bounds.size.x / 2.0f);

                // Object i sits i+1 sprite heights above the footer's top plus up to 2 random
                // units. With 1-unit sprites, the first object lands about 1 to 3 units above the
                // footer.
                float yPos = Footer.transform.position.y + (Footer.bounds.size.y / 2.0f) + themeObject.Sprite.bounds.size.y * (i + 1) + Random.Range(0, 2.0f);

                themeObjectHolder.transform.position = new Vector3(xPos, yPos, 0);

                themeObjects.Add(themeObject);

                currentAlignment = currentAlignment == ThemeObjectRenderer.Alignment.LEFT ? ThemeObjectRenderer.Alignment.RIGHT : ThemeObjectRenderer.Alignment.LEFT;
            }
        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

    #region smighties

    void OnSmightyAdded(SmightyCharacterCollider smighty)
    {
        try
        {
            // Queues a move only when StackHeight minus the saved character count is at most 2,
            // for example height 7 with 5 characters. Adding a character moves the scene down.
            if(Stack.StackHeight - data.playerData.smighties.Count <= 2)
            {
                moveStack.Add(MoveDistance * -1.0f);
                // Starts at once only if the queue was empty before this entry. Otherwise the
                // running move's completion starts it.
                if (moveStack.Count == 1)
                {
                    Move(MoveDistance * -1.0f);
                }
            }

        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
        }
        
    }

    void OnSmightyRemoved(SmightyCharacterCollider smighty)
    {
        try
        {
            // Same condition as for additions, but the offset is positive, so removals move the
            // scene up.
            if(Stack.StackHeight - data.playerData.smighties.Count <= 2)
            {
                moveStack.Add(MoveDistance);
                if(moveStack.Count == 1)
                {
                    Move(MoveDistance);
                }
            }

        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
        }
        
    }
    #endregion

    void Move(float ammount)
    {
        try
        {
            Vector3 movePos = new Vector3(Footer.transform.position.x, Footer.transform.position.y + ammount, Footer.transform.position.z);
            // Only the footer tween drives the queue. The object tweens start together with it and
            // use the same duration.
            LeanTween.move(Footer.gameObject, movePos, MoveSpeed).setOnComplete(() =>
            {
                try
                {
                    // Recycling runs after the move, when visibility reflects the new positions. A
                    // downward move recycles objects that ended up below.
                    RelocateUnsuedObjects(ammount < 0 ? MoveDirection.DOWN : MoveDirection.UP);
                    // Drops the finished head, then starts the next queued offset if there is one.
                    moveStack.RemoveAt(0);
                    if (moveStack.Count > 0)
                    {
                        Move(moveStack[0]);
                    }
                }
                catch(System.Exception ex)
                {
                    Debug.Log(ex);
                }
            });

            for (int i = 0; i < themeObjects.Count; i++)
            {
                // Each target is the object's position when the move starts, plus the amount.
                movePos = new Vector3(themeObjects[i].transform.position.x, themeObjects[i].transform.position.y + ammount, themeObjects[i].transform.position.z);
                LeanTween.move(themeObjects[i].gameObject, movePos, MoveSpeed);
            }
        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void RelocateUnsuedObjects(MoveDirection direction)
    {
        try
        {
            List<ThemeObjectRenderer> Unsued = new List<ThemeObjectRenderer>();


            for (int i = 0; i < themeObjects.Count; i++)
            {
                // Candidates are objects that no camera renders, and only those on the side the
                // scene moved toward, judged by y relative to the world origin.
                if (!themeObjects[i].Sprite.isVisible)
                {
                    if(direction == MoveDirection.DOWN)
                    {
                        if(themeObjects[i].transform.position.y < 0)
                        {
                            Unsued.Add(themeObjects[i]);
                        }
                    }
                    if(direction == MoveDirection.UP)
                    {
                        if(themeObjects[i].transform.position.y > 0)
                        {
                            Unsued.Add(themeObjects[i]);
                        }
                    }
                }
            }


            // Downward moves stack recycled objects above the last listed object, and upward moves
            // place them below the screen bottom. The anchor is read once, so the i+1 offset keeps
            // several recycled objects apart.
            Vector3 pos = direction == MoveDirection.DOWN ? themeObjects[themeObjects.Count - 1].transform.position : new Vector3(0, - screenHeight / 2.0f, 0);
            ThemeObjectRenderer.Alignment currentAlignment = direction == MoveDirection.DOWN ? themeObjects[themeObjects.Count - 1].Align : themeObjects[0].Align;


            for (int i = 0; i < Unsued.Count; i++)
            {
                // The alignment flips before each placement, so the columns alternate starting
                // opposite the anchor's side.
                currentAlignment = currentAlignment == ThemeObjectRenderer.Alignment.LEFT ? ThemeObjectRenderer.Alignment.RIGHT : ThemeObjectRenderer.Alignment.LEFT;

                float xPos = currentAlignment == ThemeObjectRenderer.Alignment.LEFT ?
                    -screenWidth / 2.0f + Random.Range(0.0f, Unsued[i].Sprite.bounds.size.x / 2.0f) :
                    screenWidth / 2.0f - Random.Range(0.0f, Unsued[i].Sprite.bounds.size.x / 2.0f);

                    


                float yPos = 0;

                float offset = i + 1;

                if (direction == MoveDirection.DOWN)
                {

                    

                    yPos = pos.y + (Unsued[i].Sprite.bounds.size.y * offset) + Random.Range(0, 2.0f);
                    // Moving the object to the end keeps the list's last entry the top object for
                    // the next downward relocation.
                    themeObjects.Remove(Unsued[i]);
                    themeObjects.Add(Unsued[i]);
                    Unsued[i].transform.position = new Vector3(xPos, yPos, 0);
                    Unsued[i].Align = currentAlignment;
                }
                else
                {
                    yPos = pos.y - (Unsued[i].Sprite.bounds.size.y * offset + Random.Range(0, 2.0f));

                    // An upward placement at or below the footer's top is skipped. That object
                    // keeps its position and list slot until a later move.
                    if(yPos > Footer.transform.position.y + Footer.bounds.size.y / 2.0f)
                    {
                        themeObjects.Remove(Unsued[i]);
                        themeObjects.Insert(0, Unsued[i]);
                        Unsued[i].transform.position = new Vector3(xPos, yPos, 0);
                        Unsued[i].Align = currentAlignment;
                    }
                }
            }
        }
        catch(System.Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Returns a uniformly chosen element. Each object appears 100 times, so 3 objects give 300
    /// entries and each is picked with chance 1/3. An empty array leaves the list empty, so
    /// indexing throws and Draw's catch logs it.
    /// </summary>
    ThemeObject RandomObject(ThemeObject[] objects)
    {
        List<ThemeObject> drawList = new List<ThemeObject>();
        for (int i = 0; i < 100; i++)
        {
            for(int j = 0; j < objects.Length; j++)
            {
                drawList.Add(objects[j]);
            }
        }
        int rand = Random.Range(0, drawList.Count);

        return drawList[rand];
    }
}
