/*
 * Runs a picture-reveal game. Each round takes a downloaded or bundled image and rescales it to
 * the screen, then builds five stacked grids of coloured squares (BallsMesh) whose colours average
 * patches of that image. Touches remove squares from the top four grids, and a draggable bomb
 * clears a square area. When only the bottom grid remains, it fades out while the full image fades
 * in. A tap then shows an ad and starts the next round. The StartGame coroutine is a state machine
 * driven by gameStatus. Input arrives through TouchHelper events, OnGUI and Update. bg must be set
 * before grids are built, because BallsMesh samples it through Instance.GetColor.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BallManager : MonoBehaviour
{
    public const string urlKeys = "http://files.example/files/ballsAppKeys.txt";
    public const string flickrTag = "nature";
 
    /// <summary>
    /// Number of grid layers. Ball size halves per layer, and only layers 0 to 3 can be removed by
    /// touch or bomb, so layer 4 always stays until the end-of-round fade.
    /// </summary>
    private const int maxBallDepth = 5;

    public GameObject ballPrefab;

    public Color[] Colors;

    /// <summary>
    /// Set in Awake. BallsMesh reads it to sample colours, so no grid may be built before Awake
    /// runs.
    /// </summary>
    private static BallManager instance;

    private GameStatus gameStatus;


    private Image bgImage;
    private Text text;

    private Texture2D bg;
    private Sprite bgFon;

    private Color bgColor;

    private bool gameProgress;
    private bool singleGame;

    private List<Texture2D> singleTextures;


    /// <summary>
    /// Name of the last bundled texture shown, so the next single-game round picks a different one.
    /// </summary>
    private string singleName = string.Empty;


    public Sprite bgTexture;
    

    public static BallManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Persisted in PlayerPrefs, with 5 bombs when the key has never been written.
    /// </summary>
    public int BombCount
    {
        get { return PlayerPrefs.GetInt("bomb_count", 5); }
        set
        {
            PlayerPrefs.SetInt("bomb_count", value);
        }
    }

    private Material ballMaterial;

	// Use this for initialization

    void Awake()
    {
        // Caches the menu background sprite and colour so Update and the shop can restore them
        // after the game replaces the background.
        ballsMesh = new List<BallsMesh>();
        ballMaterial = Resources.Load("ball_new", typeof(Material)) as Material;
        instance = this;


	    bgImage = GameObject.Find("Canvas").transform.FindChild("bg").GetComponent<Image>();

        bgFon = bgImage.sprite;
        bgColor = bgImage.color;


        text = bgImage.transform.FindChild("text").GetComponent<Text>();


        bomb = Resources.Load("Textures/bomb", typeof(Texture2D)) as Texture2D;
        // GUI rects start at the top-left. On a 1080-pixel-high screen the bomb button is a
        // 162-pixel square at (21.6, 10.8).
        var margin = Screen.height * 0.01f;
        var size = Screen.height*0.15f;

        boomBaseRect = new Rect(margin*2, margin, size, size);
        boomRect = boomBaseRect;

    }

	void Start () {




	    // Drag and touch-down both go to OnTouchDown, so sliding a finger keeps erasing squares
	    // along its path.
	    TouchHelper.Instance.OnDrag += OnTouchDown;
        TouchHelper.Instance.OnTouchDown += OnTouchDown;
        TouchHelper.Instance.OnTouchUp += OnTouchUp;

	    
	    


       // A false result from InitListImages switches the game to the three bundled textures
       // instead of downloads.
       singleGame = !ImageGetter.Instance.InitListImages();
        AdMobSelector.Instance.RefreshAd();
            

    }

    void ClearBg()
    {
        bgImage.sprite = null;
        bgImage.color = Color.black;
    }

    void SetBg(Texture2D texture, float alpha = 1)
    {
        bgImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        bgImage.color = new Color(Color.white.r, Color.white.g, Color.white.b, alpha);
    }



    public int smallBalCount;


    private float gameStartTime;

    /// <summary>
    /// True once smallBalCount is at most 150, the manager has at most 200 children, and more than
    /// 20 seconds have passed since the round started.
    /// </summary>
    public bool EndGame
    {
        get { return Instance.smallBalCount <= 150 && Instance.transform.childCount <= 200 && Time.time - gameStartTime > 20 ; }
    }

    /// <summary>
    /// Stored inverted: 0 means show. An unset key therefore reads as true, and setting true writes
    /// 0.
    /// </summary>
    public bool AdsShow
    {
        get { return PlayerPrefs.GetInt("adsShow1", 0) == 0; }
        set { PlayerPrefs.SetInt("adsShow1", value ? 0 : 1 ); }
    }


    enum GameStatus
    {
        Awake,
        DownloadImage,
        DoneDownloadImage,
        Game,
        DoneGame,
    }

    public Button[] buttons; 
    /// <summary>
    /// Hides the menu buttons, loads the bundled textures when no URL list is available, then
    /// starts the loading-text and game coroutines side by side.
    /// </summary>
    public void StartGameButton()
    {


        gameStatus = GameStatus.Awake;

        foreach (var button in buttons)
        {
            button.interactable = false;
            button.image.active = false;
        }

        gameProgress = true;


        if (singleGame)
        {
            singleTextures = new List<Texture2D>();

            for (int i = 1; i <= 3; i++)
            {
                singleTextures.Add(Resources.Load(string.Format("Textures/girls/{0}", i)) as Texture2D);
            }

        }


        StartCoroutine(UpdateText());

        StartCoroutine(StartGame());

    }


    /// <summary>
    /// Loops while gameProgress is set, moving gameStatus through Awake, DownloadImage,
    /// DoneDownloadImage, Game and DoneGame. TapBackground moves DoneGame back to Awake.
    /// </summary>
    IEnumerator StartGame()
    {

        // Downloads cannot start until ImageGetter has filled its URL list.
        while (ImageGetter.Instance.urlImages.Count == 0 && !singleGame)
        {
            yield return null;
        }

        WWW www = null;
        var currentImageUrl = string.Empty;

        yield return new WaitForSeconds(1);

        while (gameProgress)
        {
            if (gameStatus == GameStatus.Awake)
            {
                if (!singleGame && ImageGetter.Instance.urlImages.Count > 0)
                {
                    text.text = "Loading...";

                    // The chosen URL is removed so the same image is not drawn again in later
                    // rounds.
                    var index = Random.Range(0, ImageGetter.Instance.urlImages.Count);

                    currentImageUrl = ImageGetter.Instance.urlImages[index];

                    ImageGetter.Instance.urlImages.RemoveAt(index);



                    gameStatus = GameStatus.DownloadImage;

                    Debug.Log("start download");

                    Debug.Log(currentImageUrl);

                    www = new WWW(currentImageUrl);

                    yield return null;

                }
                else
                {
                    // With bundled textures, or with no URLs left, the download step is skipped.
                    gameStatus = GameStatus.DoneDownloadImage;
                }
                
            }


            if (gameStatus == GameStatus.DownloadImage)
            {
                yield return www;
                gameStatus = GameStatus.DoneDownloadImage;

                Debug.Log("done download");
            }

            if (gameStatus == GameStatus.DoneDownloadImage)
            {

                Debug.Log("start game");

                gameStartTime = Time.time;

                smallBalCount = 0;

                Texture2D texture = null;

                if (!singleGame)
                {
                    texture = www.texture;
                }
                else
                {
                    // Random order among the textures whose name differs from the last one. With
                    // three textures, two candidates remain.
                    texture = singleTextures.Where(t => t.name != singleName).OrderBy(t => Random.value).FirstOrDefault();

                    singleName = texture.name;
                }

                yield return new WaitForEndOfFrame();


                ClearBg();

                bg = texture;

                 var rows = 3;

                var columns = 5;

                // widthAllBalls and heightAllBalls here only feed the texture rescale;
                // CreateStartBalls recomputes the layout itself.
                widthAllBalls = Screen.height / rows *0.9f * columns;
               float heightAllBalls = Screen.height / rows * 0.9f * rows;
                // Scales the texture so one pixel roughly matches one screen pixel, which GetColor
                // needs because it indexes bg with screen coordinates. At 1920×1080, widthAllBalls
                // is 1620 and heightAllBalls is 972, so an 800×600 image becomes 1782×972.
                var deltaW = widthAllBalls / bg.width;
                var deltaH = heightAllBalls / bg.height;

                TextureScale.Bilinear(bg,(int)(bg.width*deltaW*1.1f),(int)(bg.height*deltaH));
                





                CreateStartBalls();
               
                // CreateStartBalls adds five layer children. Only when more than one exists does
                // the round begin; otherwise this state repeats on the next loop pass.
                if (this.transform.childCount > 1)
                {

                    text.text = string.Empty;
                    gameStatus = GameStatus.Game;
                    

                }
                yield return null;
            }


            if (gameStatus == GameStatus.Game)
            {


                // Layers 0 to 3 are destroyed as they empty, so one child, the bottom layer, means
                // the picture is uncovered.
                while (this.transform.childCount > 1)
                {
                    yield return null;
                }

               
                if (gameProgress)
                {
                    SetBg(bg, 0);


                    var lastChild = transform.GetChild(0);

                    // Lerping toward 1.1 and −0.1 pushes the alphas past 1 and 0 in finite time,
                    // so the loop ends. Lerping toward exactly 1 and 0 would only approach them.
                    while (bgImage.color.a < 1 && lastChild.renderer.material.GetColor("_TintColor").a > 0)
                    {
                        bgImage.color = new Color(bgImage.color.r, bgImage.color.g, bgImage.color.b, Mathf.Lerp(bgImage.color.a, 1.1f, Time.deltaTime * 2));

                        var childColor = lastChild.renderer.material.GetColor("_TintColor");
                        lastChild.renderer.material.SetColor("_TintColor", new Color(childColor.r, childColor.g, childColor.b, Mathf.Lerp(childColor.a, -0.1f, Time.deltaTime * 2)));

                        yield return null;

                    }


                   
                    // Removes the faded bottom layer so the next round starts with no children.
                    Destroy(transform.GetChild(0).gameObject);

                    Debug.Log("done game");


                    gameStatus = GameStatus.DoneGame;

                    yield return new WaitForSeconds(2f);
                }
            }

            yield return null;
        }

    }

    /// <summary>
    /// While loading, cycles the text through "Loading..", "Loading..." and "Loading." every 0.3
    /// seconds. points starts at 1 and is bumped before drawing, so two dots come first.
    /// </summary>
    IEnumerator UpdateText()
    {

        var points = 1;

        while (true)
        {

            if (gameStatus == GameStatus.DownloadImage || gameStatus == GameStatus.Awake)
            {
                text.text = "Loading";
                points = points == 3 ? 1 : points + 1;

                for (int i = 0; i < points; i++)
                {
                    text.text += ".";
                }

                yield return new WaitForSeconds(.3f);
            }
           


            yield return null;

        }




    }



    /// <summary>
    /// Builds five layers covering the same area. Columns double and size halves each step, so
    /// columns × size stays constant.
    /// </summary>
    void CreateStartBalls()
    {

        var rows = 3;

        var columns = 5;

        // World-unit ball size, so three rows fill 80% of the orthographic camera height.
        var size = Camera.main.orthographicSize * 2 / rows * 0.8f;


        widthAllBalls = Screen.height / rows * 0.9f * columns;

        // Shrinks the grid when it would overflow the screen width. On 1024×768, widthAllBalls is
        // 256 × 0.9 × 5 = 1152 > 972.8, and delta is |1 − 1152/1024 × 1.05| ≈ 0.181, so size and
        // width both shrink by about 18% (width to about 943).
        if (widthAllBalls > Screen.width * 0.95f)
        {

            var delta = Mathf.Abs(1f - widthAllBalls / Screen.width * 1.05f);

            size -= size * delta;

            widthAllBalls -= widthAllBalls * delta;
        }




        // Centres the grid on the manager's origin. Because columns × size is constant, every
        // layer reuses this offset.
        var offset = new Vector2(0 - columns * size / 2, 0 - rows * size / 2);

        for (int i = 0; i < maxBallDepth; i++)
        {

            // Every cell starts filled. The layers run 3×5, 6×10, 12×20, 24×40 and 48×80.
            AddNewMesh(i, offset, Enumerable.Repeat(true, rows * columns).ToArray(), size, columns, rows);

            rows *= 2;
            columns *= 2;

            size /= 2;

        }
    }

    /// <summary>
    /// Spawns a prefab ball at the given ball's place, half its parent's scale, and tints every
    /// child except "glow". It then destroys the old parent and discards the new ball once its
    /// scale drops below 0.1.
    /// </summary>
    void CreateNewBall(Transform ball, Color color)
    {

        GameObject go = Instantiate(ballPrefab, ball.position, ball.rotation) as GameObject;
        go.transform.SetParent(transform);



        go.transform.localScale = new Vector3(ball.parent.localScale.x / 2, ball.parent.localScale.y / 2, ball.parent.localScale.z / 2);


        foreach (Transform child in go.transform)
        {

            if (child.name != "glow")
                child.GetComponent<SpriteRenderer>().color = color;

        }


        if (ball != null)
            Destroy(ball.parent.gameObject);


        if (go.transform.localScale.x < 0.1)
        {

            Destroy(go);
        }


    }

    /// <summary>
    /// Touches are ignored while a bomb is being dragged or the shop is open.
    /// </summary>
    void OnTouchDown(Vector2 pos, int finger)
    {


        if (bombUsed || openShop)
        {
            return;
        }


        // Ignores touches in the side bands beyond the grid. At 1920 wide with widthAllBalls 1620,
        // x below 150 or above 1770 is skipped.
        var widthBorders = (Screen.width - widthAllBalls);

        if (pos.x < widthBorders / 2 || pos.x > Screen.width - widthBorders / 2)
        {
            return;
        }




        // Meshes are tried in creation order, layer 0 first, so a touch removes a square from the
        // topmost layer that still has one at that point.
        foreach (var mesh in ballsMesh)
        {
            if (mesh.DepthLevel < 4 && mesh.DeleteBall(pos))
            {

                if (mesh.Vertices.Count == 0)
                {
                    Destroy(mesh.GameObject);
                    ballsMesh.Remove(mesh);
                }

                // Returning right after Remove keeps the foreach from continuing over the changed
                // list.
                return;
            }
        }
    }

    private List<BallsMesh> ballsMesh;

    private float widthAllBalls;

    /// <summary>
    /// Wraps each layer in its own child GameObject so it can be destroyed once empty and counted
    /// through transform.childCount.
    /// </summary>
    void AddNewMesh(int depth, Vector2 offset, bool[] balls, float size, int columnCount, int rowCount)
    {

        var go = new GameObject();

        go.name = "balls_" + depth;

        go.transform.SetParent(transform);

        // z is the depth index, so each layer sits one unit further along z than the one above it.
        go.transform.localPosition = new Vector3(offset.x, offset.y, depth);

        var ballsMesh = new BallsMesh(go, ballMaterial, depth, offset, size, columnCount, rowCount);

        ballsMesh.CreateMesh(balls, size);

        this.ballsMesh.Add(ballsMesh);


    }

    void UpdateMesh()
    {
    }

    public float LastTimeTap;

    /// <summary>
    /// Releasing a dragged bomb detonates it only if it has moved over one world unit from where
    /// the drag began. Either way, the icon returns to its corner.
    /// </summary>
    void OnTouchUp(Vector2 pos, int finger)
    {

        LastTimeTap = Time.time;

        if (bombUsed)
        {
            if (Vector2.Distance(Camera.main.ScreenToWorldPoint(pos), startBombPos) > 1)
            {
                Boom(pos);

            }


            boomRect = boomBaseRect;


            bombUsed = false;
        }


        TapBackground();

    }


 

    /// <summary>
    /// Applies a blast to layers 0 to 3, removing hit squares and collecting emptied layers.
    /// Emptied layers are destroyed after the loop so the list is not changed while being iterated.
    /// </summary>
    public void Boom(Vector2 pos)
    {


        const float boomSize = 8;

        var ballsMeshRemove = new List<BallsMesh>();
         foreach (var mesh in this.ballsMesh)
        {
            if (mesh.DepthLevel < 4)
            {
                // The radius shrinks with depth, so layer 0 gets 8*0.65 = 5.2 and layer 1 gets
                // 3.38, matching the halving ball size.
                var boomRadius = boomSize * Mathf.Pow(0.65f, mesh.DepthLevel + 1);

                mesh.Boom(pos,boomRadius);


                if (mesh.Vertices.Count == 0)
                {
                    ballsMeshRemove.Add(mesh);
                }
            }
        }



        foreach (var ballsRemove in ballsMeshRemove)
        {

            Destroy(ballsRemove.GameObject);

            this.ballsMesh.Remove(ballsRemove);
        }


        // One bomb is spent per detonation, whether or not anything was hit.
        BombCount--;
    }

    /// <summary>
    /// Averages the colour of a square block of bg near a world position. size is the block side in
    /// pixels.
    /// </summary>
    public Color GetColor(Vector3 position, float size)
    {

        var pointToScreen = Camera.main.WorldToScreenPoint(position);

        // The sample window is clamped to stay on the screen and on the rescaled texture, which
        // is narrower than the screen area covered by balls on screens wider than about 2:1.
        pointToScreen.x = Mathf.Clamp(pointToScreen.x, size, Mathf.Min(Screen.width - size, bg.width));
        pointToScreen.y = Mathf.Clamp(pointToScreen.y, size, Screen.height - size);


        // The block runs from size pixels left of and below the point up to the point itself.
        var colors =
            bg.GetPixels((int)pointToScreen.x - (int)size,
                (int)pointToScreen.y - (int)size, (int)size, (int)size);


        var r = 0f;

        var g = 0f;

        var b = 0f;

        foreach (var c in colors)
        {

            r += c.r;
            g += c.g;
            b += c.b;
        }



        // Alpha is left at the Color default of 1, so squares are opaque.
        return new Color(r / colors.Length, g / colors.Length, b / colors.Length);
    }


   /// <summary>
   /// Acts only after a round has finished: shows an ad and sets Awake, which StartGame picks up on
   /// its next pass to load the next image.
   /// </summary>
   public void TapBackground()
    {
        if (!gameProgress)
            return;

        if (gameStatus == GameStatus.DoneGame)
        {
            ShowAd();
            gameStatus = GameStatus.Awake;
        }
    }

    /// <summary>
    /// An AdMob interstitial takes priority. An AdColony video is shown only when no interstitial
    /// is ready.
    /// </summary>
    void ShowAd()
    {
        Debug.Log("show ad");

        if (AdMobSelector.Instance.isAvailable())
        {
            AdMobSelector.Instance.ShowInterstitial();
        } else if (AdColony.IsVideoAvailable("YOUR_ADCOLONY_ZONE_ID"))
        {
            AdColony.ShowVideoAd("YOUR_ADCOLONY_ZONE_ID");
        }
    }

    public Animator menuAnimator;

    public CanvasGroup shopCanvas;

    private Rect boomRect;

    private Rect boomBaseRect;

    private Texture2D bomb;

    private bool bombUsed;

    private bool openShop;

    /// <summary>
    /// Draws the bomb button and its counter only during play with the shop closed.
    /// </summary>
    void OnGUI()
    {


        if (gameProgress && gameStatus == GameStatus.Game && !openShop)
        {




            // RepeatButton returns true every frame it is held. The bombUsed check records the
            // start position only on the first of those frames.
            if (GUI.RepeatButton(boomRect, bomb, GUIStyle.none))
            {

                if (BombCount > 0)
                {
                    if (!bombUsed)
                    {
                       startBombPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        
                        bombUsed = true;

                       



                    }

                }
                else
                {

                    
                    // With no bombs, a press opens the shop: it restores the menu background,
                    // hides all layers and switches the menu panel, with ShopCallback receiving
                    // the result.
                    if (!openShop)
                    {
                        openShop = true;
                        SetBg(bgFon.texture,1);

                        bgImage.color = bgColor;
                        foreach (Transform child in transform)
                        {
                            child.gameObject.SetActive(false);

                        }

                        MenuManager.Instance.SwtichPanel(1, ShopCallback);



                    }
                }


            }
           
            var style = new GUIStyle();

            style.alignment = TextAnchor.MiddleLeft;
            style.fontSize = Mathf.RoundToInt(Screen.height*0.04f);
            style.normal.textColor = Color.white;
            style.fontStyle = FontStyle.Bold;


            // The count is hidden while the bomb is being dragged away from its corner.
            if (!bombUsed)
                GUI.Label(
                    new Rect(boomBaseRect.x + Screen.height * 0.08f, boomBaseRect.y + Screen.height * 0.035f,
                        Screen.height * 0.3f, Screen.height * 0.1f),
                    BombCount.ToString(), style);

            


        }
    }

   

    /// <summary>
    /// Index 0 returns from the shop to the round still waiting in StartGame: layers are shown
    /// again and the background goes back to black.
    /// </summary>
    void ShopCallback(int index)
    {

        if (index == 0)
        {

            foreach (Transform child in transform)
            {
                child.gameObject.SetActive(true);

            }

            ClearBg();

            openShop = false;


            foreach (var button in buttons)
            {
                button.interactable = false;
                button.image.active = false;
            }

            bgImage.color = Color.black;
        }


    }

    private Vector2 startBombPos;
	// Update is called once per frame
	void Update () {

	    // Escape quits from the menu. During a game it tears the round down and returns to the
	    // menu.
	    if (Input.GetKeyDown(KeyCode.Escape))
	    {

	        if (!gameProgress)
	        {
	            Application.Quit();
	        }
	        else
	        {
	            ClearBg();

	            ballsMesh.Clear();

	            gameProgress = false;

	            // Stops both StartGame and UpdateText, so gameStatus stays wherever it was until
	            // the next StartGameButton.
	            StopAllCoroutines();

	            SetBg(bgFon.texture, 1);

	            MenuManager.Instance.menuTextBomb.text = BombCount.ToString();
                bgImage.color = bgColor;

	            foreach (var button in buttons)
	            {
	                button.interactable = true;
	                button.image.active = true;
	            }


	            foreach (Transform child in transform)
	            {
	                Destroy(child.gameObject);
	            }
	        }



	    }

	    if (bombUsed)
	    {
	        // With t = deltaTime × 30, at 60 fps the icon closes half the gap to the pointer each
	        // frame.
	        boomRect.x = Mathf.Lerp(boomRect.x, Input.mousePosition.x - boomRect.width / 2, Time.deltaTime*30);


            // GUI y grows downward while Input.mousePosition y grows upward, so the y value is
            // flipped.
            boomRect.y = Mathf.Lerp(boomRect.y, Screen.height - Input.mousePosition.y - boomRect.height / 2, Time.deltaTime * 30);
	    }



    }
}



/// <summary>
/// One grid layer. Balls holds a filled flag per cell in row-major order. Vertices and Colors hold
/// four entries per filled cell in cell order, so a cell's quad starts at four times the number of
/// filled cells before it. DeleteBall and Boom keep that mapping by trimming both lists and
/// flipping Balls together.
/// </summary>
class BallsMesh {
    public GameObject GameObject { get; private set; }
    public int DepthLevel { get; private set; }
    public bool[] Balls { get; set; }
    public List<Vector3> Vertices { get; set; }
    public List<int> Triangles { get; set; }
    public List<Vector2> Uv { get; set; }
    public List<Color> Colors { get; set; }
    public float Size { get; private set; }
    public Vector2 Offset { get; private set; }
    public int ColumnCount { get; set; }
    public int RowCount { get; set; }

    private Material material;

    public BallsMesh(GameObject gameObject, Material material, int depthLevel, Vector2 offset, float size, int columnCount, int rowCount)
    {
        this.GameObject = gameObject;
        this.material = material;
        this.DepthLevel = depthLevel;
        this.Offset = offset;
        this.Size = size;
        this.ColumnCount = columnCount;
        this.RowCount = rowCount;
    }


    /// <summary>
    /// Allocates fresh lists and builds the mesh. It must run before DeleteBall, Boom or
    /// UpdateMesh(false), which expect the lists to exist.
    /// </summary>
    public void CreateMesh(bool[] balls, float size)
    {
        this.Triangles = new List<int>();
        this.Uv = new List<Vector2>();
        this.Colors = new List<Color>();
        this.Vertices = new List<Vector3>();


        this.Size = size;

        this.Balls = balls;

        UpdateMesh();
    }

    /// <summary>
    /// true rebuilds quads and colours from Balls, sampling bg through BallManager. false keeps the
    /// already trimmed Vertices and Colors and only rebuilds triangles and UVs before pushing
    /// everything to the Unity mesh.
    /// </summary>
    public void UpdateMesh(bool updateVertices = true)
    {

        if (updateVertices)
        {

            Vertices.Clear();
            Colors.Clear();


            for (var i = 0; i < Balls.Length; i++)
            {
                if (!Balls[i])
                    continue;

                var x = i % ColumnCount;
                var y = i / ColumnCount;


                // Corners go in the order bottom-left, top-left, top-right, bottom-right in local
                // layer space.
                Vertices.Add(new Vector3(x * Size, y * Size));
                Vertices.Add(new Vector3(x * Size, y * Size + Size));
                Vertices.Add(new Vector3(x * Size + Size, y * Size + Size));
                Vertices.Add(new Vector3(x * Size + Size, y * Size));


                // Samples at the cell centre shifted by Offset. The block side uses integer
                // division first: 1080/48 = 22, then × 0.9 = 19.8, so bottom-layer squares average
                // 19×19-pixel blocks.
                var color = BallManager.Instance.GetColor(new Vector3(x * Size + Size / 2 + Offset.x, y * Size + Size / 2 + Offset.y), (Screen.height / RowCount * 0.9f));

                Colors.AddRange(new[] { color, color, color, color });




            }
        }

        Uv.Clear();
        Triangles.Clear();

        // Two triangles per quad, (0,1,2) and (0,2,3), with UVs following the same corner order.
        for (var i = 0; i < Vertices.Count; i = i + 4)
        {

            Triangles.Add(i + 0);
            Triangles.Add(i + 1);
            Triangles.Add(i + 2);

            Triangles.Add(i + 0);
            Triangles.Add(i + 2);
            Triangles.Add(i + 3);


            Uv.AddRange(new[]{new Vector2(0, 0),
                                                      new Vector2(0, 1),
                                                      new Vector2(1, 1),
                                                      new Vector2(1, 0)});



        }

        MeshFilter mf = GameObject.GetComponent<MeshFilter>();
        MeshRenderer r = GameObject.GetComponent<MeshRenderer>();

        if (mf == null)
        {
            mf = GameObject.AddComponent<MeshFilter>();
        }

        if (r == null)
        {
            r = GameObject.AddComponent<MeshRenderer>();
        }



        // Clearing first stops the old triangle list from referencing vertices that the shorter
        // new array no longer has.
        mf.mesh.Clear();
        mf.mesh.vertices = Vertices.ToArray();
        mf.mesh.triangles = Triangles.ToArray();
        mf.mesh.uv = Uv.ToArray();
        mf.mesh.colors = Colors.ToArray();
        mf.mesh.Optimize();
        mf.mesh.RecalculateNormals();

        r.material = material;




    }

    /// <summary>
    /// Removes the cell under a screen point. Returns true only when that cell was filled and is
    /// now removed.
    /// </summary>
    public bool DeleteBall(Vector2 screenPosition)
    {

        //определяем место в матрице
        var worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);

        //смещаем на матрицу
        worldPosition.x -= Offset.x;
        worldPosition.y -= Offset.y;

        // Floor, not truncation, so points just left of or below the grid give −1 instead of 0.
        var y = Mathf.FloorToInt(worldPosition.y / Size);
        var x = Mathf.FloorToInt(worldPosition.x / Size);

        // Row-major cell index: with 5 columns, world point (2.3*Size, 1.7*Size) gives x=2, y=1
        // and cell 1*5+2 = 7. A column outside the grid gives -1, so it can't wrap to another row.
        var targetBall = x < 0 || x >= ColumnCount ? -1 : y * ColumnCount + x;

        //вычисляем индекс цвета 
        var targetColor = (targetBall - Balls.Take(targetBall).Count(b => !b)) * 4;


        // Out-of-grid points fail here. For x = −1, targetBall is −1, so Balls[−1] throws, which
        // is caught and reported as false. A row beyond RowCount overflows Balls the same way.
        try
        {
            if (Balls[targetBall])
            {
                //убираем цвета
                for (var i = 4; i > 0; i--)
                {
                    // Each RemoveAt shifts the rest down, so removing at the same index four times
                    // deletes the cell's four consecutive entries.
                    Vertices.RemoveAt(targetColor);

                    Colors.RemoveAt(targetColor);
                }


                Balls[targetBall] = false;

               
                // Vertices and Colors are already trimmed, so only the triangles and UVs need
                // rebuilding.
                UpdateMesh(false);
            }
            else
            {
                return false;
            }
        }


        catch (Exception)
        {
            
            return false;
        }





        return true;

    }

    /// <summary>
    /// Clears every filled cell whose centre lies within distance of the point on both axes, then
    /// rebuilds the mesh once.
    /// </summary>
    public void Boom(Vector2 screenPosition, float distance)
    {

        //определяем место в матрице
        var worldPosition = Camera.main.ScreenToWorldPoint(screenPosition);
       


        for (var i = 0; i < Balls.Length; i++)
        {



            if (!Balls[i])
                continue;

            var x = i % ColumnCount;
            var y = i / ColumnCount;



            // Same centre formula that UpdateMesh uses for colour sampling: the middle of the cell.
            var ballCenter = new Vector2(x * Size + Size / 2 + Offset.x, y * Size + Size / 2 + Offset.y);



            // The test is square, not circular: with distance 5.2, a cell centred 5 units away on
            // both axes is still hit.
            if (Math.Abs(worldPosition.x - ballCenter.x) <= distance && Math.Abs(worldPosition.y - ballCenter.y) <= distance)
            {

                var targetBall = y * ColumnCount + x;

                // Cells cleared earlier in this loop are already false in Balls, so this count
                // matches the list as already trimmed.
                var targetColor = (targetBall - Balls.Take(targetBall).Count(b => !b)) * 4;

                //убираем цвета
                try
                {
                    for (var k = 4; k > 0; k--)
                    {
                        Vertices.RemoveAt(targetColor);

                        Colors.RemoveAt(targetColor);
                    }


                    Balls[i] = false;
                }
                
                catch (Exception e)
                {
                    Debug.LogError(e.Message);
                }


            }
        }

        // Rebuilds once after all removals, not once per cell.
        UpdateMesh(false);
    }
    
}
