/*
 * Drives the player's ninja each frame while it is alive. MovementInput turns raw CnInputManager
 * axes into a normalized direction and a velocity, and Update turns the body to face the last
 * nonzero direction and hands the velocity to the Rigidbody2D. Blink cooldown images are refilled
 * from the ninja's timers, and survival and flag-holding times accumulate in GameManager. In
 * hold-the-flag mode it also keeps an edge-of-screen indicator pointing at the target set through
 * SetEnemyTarget, while OnEnable clears movement and UI state on each activation.
 */
using UnityEngine;
using UnityEngine.UI;
using CnControls;

public class PlayerController : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake becomes the shared one; a later duplicate destroys only this
    /// component, not its GameObject.
    /// </summary>
    public static PlayerController Instance;

    public Camera gameCamera;

    public Ninja playerNinja;

    [SerializeField]
    public float minZoomValueLandscape, initialZoomFactorLandscape;
    [SerializeField]
    public float minZoomValuePortrait, initialZoomFactorPortrait;

    public float cameraSizeLandscape, cameraSizePortrait;

    public float maxDirectionMagnitude;
    public float directionMagnitude;

    public float currentSpeed;

    private float angle;
    private float horizontalMovement, verticalMovement;

    public bool isStartingFromRevive;

    public Vector3 mouseToWorldPosition;
    public Vector2 velocity;
    public Vector2 direction;
    /// <summary>
    /// Last nonzero input direction; it keeps the body's facing while idle or while input is
    /// ignored, and starts as down on each enable.
    /// </summary>
    public Vector2 lastDirection;
    private Vector3 cross;

    // UI
    public Image blinkCooldownImage;
    public Image blinkCooldownImage2;
    public Image blinkIcon;
    public Image blinkIcon2;

    public Button shootButton;

    /// <summary>
    /// The icon and arrow suffixed 2 are used in portrait orientation, the unsuffixed ones
    /// otherwise.
    /// </summary>
    public RectTransform targetEnemyIcon;
    public RectTransform targetEnemyIcon2;
    public RectTransform targetEnemyArrow;
    public RectTransform targetEnemyArrow2;
    public Color lowAlphaWhite;

    private Rigidbody2D rb2D;

    public Transform targetEnemy;
    private GameObject targetEnemyIconObject;
    private GameObject targetEnemyIconObject2;

    public ParticleSystem flagBonusScoreParticle;

    private bool isTargettingAnEnemy;
    private Vector3 tempPosition;
    private Vector3 positionDifference;
    private float rotationDifferenceZ;

    private void Awake()
    {
        rb2D = GetComponent<Rigidbody2D>();
        if (Instance == null)
            Instance = this;
        else
            Destroy(this);

        targetEnemyIconObject = targetEnemyIcon.gameObject;
        targetEnemyIconObject2 = targetEnemyIcon2.gameObject;
    }

    private void OnEnable()
    {
        horizontalMovement = verticalMovement = 0;
        lastDirection = Vector2.down;
        cross = Vector3.zero;
        velocity = Vector2.zero;
        angle = 0;

        blinkCooldownImage.fillAmount = 1;
        blinkCooldownImage2.fillAmount = 1;
        shootButton.enabled = true;

        cameraSizeLandscape = initialZoomFactorLandscape;
        cameraSizePortrait = initialZoomFactorPortrait;

        flagBonusScoreParticle.gameObject.SetActive(true);
        flagBonusScoreParticle.Stop();

        if (GameManager.Instance.gameMode == GameManager.GameMode.HOLD_THE_FLAG)
        {
            // Targets the current flag holder on enable so the indicator is placed at once, not
            // only from the next Update.
            SetEnemyTarget(GameManager.Instance.ninjaWithFlag.transform);
            if (isTargettingAnEnemy)
            {
                UpdateEnemyTargetIcon();
            }
        }
    }

    void Update()
    {
        if(!playerNinja.isDead)
        {
            GameManager.Instance.playerDieTime += Time.deltaTime;
            if (playerNinja.hasFlag)
                GameManager.Instance.playerFlagTime += Time.deltaTime;

            this.MovementInput();

            // The cross product's z equals lastDirection.y, so it is negative when the direction
            // points below the x axis; Vector2.Angle is unsigned (0 to 180), so those cases become
            // 360 minus it. The +90 maps a downward facing to 360, e.g. (0,-1): 90, then 270, then
            // 360, i.e. no rotation.
            cross = Vector3.Cross(new Vector2(1, 0), lastDirection);
            angle = Vector2.Angle(new Vector2(1, 0), lastDirection);
            if (cross.z < 0)
                angle = 360 - angle;
            angle += 90;

            if(playerNinja.body.rotation.z != angle)
                playerNinja.body.rotation = Quaternion.Euler(0, 0, angle);

            rb2D.velocity = velocity;

            // Fill is the ratio blinkCooldown / initialBlinkTimer, e.g. 1.5 of 3 gives a
            // half-filled image; both orientations' images get the same value.
            blinkCooldownImage.fillAmount = playerNinja.blinkCooldown / playerNinja.initialBlinkTimer;
            blinkCooldownImage2.fillAmount = playerNinja.blinkCooldown / playerNinja.initialBlinkTimer;

            if (GameManager.Instance.gameMode == GameManager.GameMode.HOLD_THE_FLAG && isTargettingAnEnemy)
            {
                UpdateEnemyTargetIcon();
            }
        }
        else
        {
            if (targetEnemyIconObject.activeSelf)
            {
                targetEnemyIconObject.SetActive(false);
            }

            if (targetEnemyIconObject2.activeSelf)
            {
                targetEnemyIconObject2.SetActive(false);
            }
        }

    }

    void MovementInput()
    {
        // While swinging or blinking, input is not read and direction is zeroed, which stops
        // movement but leaves lastDirection, and so the facing, unchanged.
        if (!playerNinja.isSwingingSword && !playerNinja.isBlinking)
        {
            horizontalMovement = CnInputManager.GetAxisRaw("Horizontal");
            verticalMovement = CnInputManager.GetAxisRaw("Vertical");

            direction = new Vector2(horizontalMovement, verticalMovement);
            // Normalizing keeps diagonals from moving faster: (1,1) becomes about (0.71,0.71);
            // zero input stays zero, which is why lastDirection is only updated on nonzero input.
            direction.Normalize();

            if (direction != Vector2.zero)
                lastDirection = direction;
        }
        else
            direction = Vector2.zero;

        velocity = direction * playerNinja.movementSpeed;
    }

    public void getPreviousLevel(int score)
    {
        playerNinja.score = score;
        playerNinja.updateSword();
    }

    /// <summary>
    /// Only records the target; the indicator moves when UpdateEnemyTargetIcon runs from OnEnable
    /// or Update in hold-the-flag mode.
    /// </summary>
    public void SetEnemyTarget(Transform target)
    {
        targetEnemy = target;
        isTargettingAnEnemy = true;
    }

    public void RemoveEnemyTarget()
    {
        targetEnemy = null;
        isTargettingAnEnemy = false;
    }

    private void UpdateEnemyTargetIcon()
    {
        // A null or inactive target leaves both indicators as they are.
        if (targetEnemy != null && targetEnemy.gameObject.activeSelf)
        {
            tempPosition = Camera.main.WorldToScreenPoint(targetEnemy.position);

            // The indicator appears only once the target lies beyond a margin past the screen
            // edge, 7% of width or 11% of height; on a 1000-pixel-wide screen that means x below
            // -70 or above 1070.
            if (tempPosition.x < -Screen.width * 0.07f ||
                tempPosition.x > Screen.width * 1.07f ||
                tempPosition.y < -Screen.height * 0.11f ||
                tempPosition.y > Screen.height * 1.11f)
            {
                if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT)
                {
                    if (!targetEnemyIconObject2.activeSelf)
                    {
                        targetEnemyIconObject2.SetActive(true);
                    }

                    // The arrow angle runs from the icon's current position toward the target's
                    // screen point and is taken before the icon is clamped, using Atan2 converted
                    // to degrees.
                    positionDifference = tempPosition - targetEnemyIcon2.position;
                    rotationDifferenceZ = Mathf.Atan2(positionDifference.y, positionDifference.x) * Mathf.Rad2Deg;
                    targetEnemyArrow2.rotation = Quaternion.Euler(0, 0, rotationDifferenceZ);

                    // Clamps the icon into an inset rectangle so it stays on screen; z is zeroed
                    // because WorldToScreenPoint puts camera depth there.
                    tempPosition.x = Mathf.Clamp(tempPosition.x, Screen.width * 0.11f, Screen.width * 0.89f);
                    tempPosition.y = Mathf.Clamp(tempPosition.y, Screen.height * 0.08f, Screen.height * 0.91f);
                    tempPosition.z = 0;

                    targetEnemyIcon2.position = tempPosition;
                }
                else
                {
                    if (!targetEnemyIconObject.activeSelf)
                    {
                        targetEnemyIconObject.SetActive(true);
                    }

                    positionDifference = tempPosition - targetEnemyIcon.position;
                    rotationDifferenceZ = Mathf.Atan2(positionDifference.y, positionDifference.x) * Mathf.Rad2Deg;
                    targetEnemyArrow.rotation = Quaternion.Euler(0, 0, rotationDifferenceZ);

                    tempPosition.x = Mathf.Clamp(tempPosition.x, Screen.width * 0.07f, Screen.width * 0.93f);
                    tempPosition.y = Mathf.Clamp(tempPosition.y, Screen.height * 0.11f, Screen.height * 0.89f);
                    tempPosition.z = 0;

                    targetEnemyIcon.position = tempPosition;
                }
            }
            else
            {
                if (GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT)
                {
                    if (targetEnemyIconObject2.activeSelf)
                    {
                        targetEnemyIconObject2.SetActive(false);
                    }
                }
                else
                {
                    if (targetEnemyIconObject.activeSelf)
                    {
                        targetEnemyIconObject.SetActive(false);
                    }
                }
            }
        }

    }

}
