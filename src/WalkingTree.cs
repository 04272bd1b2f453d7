using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

/// <summary>
/// Target dummy that heads toward random points inside the play area and bursts into pooled pieces
/// when hit.
/// </summary>
public class WalkingTree : MonoBehaviour
{
	public SkeletonAnimation headAnimation;	//Reference for the animation controller of the ninja's head

	public float idleMovementSpeed;	//Speed of the ninja at idle state
	public float runMovementSpeed;	//Speed of the ninja if it is attacked by a player
	public float speedChangeCooldown;	//The duration which is used to remain on same speed
	public float damageColorCooldown;	//Duration of the duration color effect

	private Rigidbody2D rgbd;	//Reference for the rigidbody component of this ninja

	private Vector2 direction;  //Direction of the ninja's movement
	private Vector2 newDirection;   //New direction of the ninja which is lerp to 
	private Vector2 velocity;   //velocity of the ninja rigidbody

	private float movementSpeed;	//Current speed of the ninja
	private float movementDecisionTimer;    //Duration of remain at idle state
	private float movementSpeedTimer;   //Duration of remain at hurry state

	private float angle;	//Angle of the new direction
	private Vector3 cross;  //Cross of up and direction vectors
	
	private Renderer bodyRenderer;	//Body renderer of this ninja
	private Vector2 tempDirection;  //Temporary random direction

	private int numberOfPieces; //Number of piece that ninja can be divided
	private GameObject[] pieceList; //List of pieces
	private float baseDegree;   //Unit degree between each piece
	private float degree;   //Current degree
	private Vector3 dragPositionVector; //Temporary vector

	private Coroutine damageColorRoutine;


	private void Awake()
	{
		rgbd = GetComponent<Rigidbody2D> ();

		direction = Vector2.zero;

		bodyRenderer = headAnimation.GetComponent<Renderer>();
	}

	private void OnEnable()
	{
		// Speed and tint are reset on every enable, because disabling stops the flash coroutine
		// and could leave the dummy red.
		movementSpeed = idleMovementSpeed;

		headAnimation.Skeleton.SetColor (Color.white);
	}

	private void Update()
	{
		// Animates only while visible. Clearing the tracks off-screen makes "walk" start again
		// when the dummy comes back into view.
		if (bodyRenderer.isVisible)
		{			
			if(!headAnimation.enabled)
			{
				headAnimation.enabled = true;
			}
			
			if (headAnimation.AnimationName != "walk") 
			{
				headAnimation.state.SetAnimation (0, "walk", true);
			}

		}
		else 
		{
			headAnimation.enabled = false;
			headAnimation.state.ClearTracks ();
		}

		cross = Vector3.Cross (new Vector2 (1, 0), direction);	//1- Get cross product of the ninja's direction and vector of right position.
																//We need angle of ninja from right-horizontal vector
		angle = Vector2.Angle (new Vector2 (1, 0), direction);  //2- Calculate the angle between these vectors
		
		if (cross.z < 0)    //3- If the direction points below the horizontal, we need get the angle
		{					//in counter-clockwise way.
			angle = 360 - angle; 
		}

		// Examples: direction (1,0) gives 90, (0,1) gives 180, and (0,-1) gives 270+90=360, which
		// is the same as 0.
		angle += 90;    //4- All settings are about right horizontal vector. So, we need to add 90 degree to angle for up vector.
		
		if (angle > 360)    //5- If angle goes beyond 360 degree, set it between 0-360.
		{
			angle -= 360;
		}

		if (transform.rotation.z != angle) 
		{
			transform.rotation = Quaternion.Euler (0, 0, angle);
		}

		// Applies the velocity worked out in the previous frame. On the first frame it is still
		// zero.
		rgbd.velocity = velocity;   //Set rigidbody velocity


		movementDecisionTimer -= Time.deltaTime;    //Decrease movement decision timer for idle state

		if (movementDecisionTimer <= 0)
		{
			movementDecisionTimer = Random.Range (2.0f, 4.0f);
			getRandomDirection ();	//Get random direction periodically
		}


		movementSpeedTimer -= Time.deltaTime;   //Decrease speed timer

		if (movementSpeedTimer <= 0) 
		{
			// After a hit, the dummy moves at run speed for speedChangeCooldown seconds and then
			// goes back to idle speed.
			movementSpeed = idleMovementSpeed;  //If the speed time is out, set movement speed to idle state
		}

		checkBoundries ();	//Check if ninja goes out of the boundries

		// At 60 fps this steers about 8% of the way per frame. Normalizing keeps the speed equal
		// to movementSpeed.
		direction = Vector2.Lerp (direction, newDirection, Time.deltaTime * 5); //Lerp current direction and new direction by delta time
		direction.Normalize (); 

		velocity = direction * movementSpeed;   //Set velocity
	}

	private void getRandomDirection()	//Get random direction
	{
		// The target point lies at least 7 units inside the bounds and is turned into a unit
		// direction from the current position.
		tempDirection = new Vector2(Random.Range(GameManager.Instance.min_x_position + 7.0f, GameManager.Instance.max_x_position - 7.0f),Random.Range(GameManager.Instance.min_y_position + 7.0f, GameManager.Instance.max_y_position - 7.0f));
		tempDirection.x -= transform.position.x;
		tempDirection.y -= transform.position.y;
		tempDirection.Normalize();
		newDirection = tempDirection;
	}

	private void checkBoundries()	//Check if ninja goes out of the boundries
	{
		// A 3-unit margin sets a new target. Targets sit 7 units in, so the new heading always
		// points back inward.
		if (transform.position.x > GameManager.Instance.max_x_position - 3.0f || transform.position.x < GameManager.Instance.min_x_position + 3.0f || transform.position.y > GameManager.Instance.max_y_position - 3.0f || transform.position.y < GameManager.Instance.min_y_position + 3.0f)
		{
			movementDecisionTimer = Random.Range (2.0f, 4.0f);
			getRandomDirection ();
		}
	}

	public void TakeDamage(Vector3 divideDirection, Ninja offensiveNinja)	//Call this method if ninja is attacked
	{
		if (damageColorRoutine != null)
		{
			StopCoroutine (damageColorRoutine);	//Stop the damage color effect routine
		}

		numberOfPieces = Random.Range (4, 11);  //Random number of piece between 4-10

		pieceList = null;   //Clear piece list if it has a value
			
		pieceList = new GameObject[numberOfPieces]; //Assign piece list with random number of piece

		// Integer division: 4 pieces give 16 and 10 pieces give 7.
		baseDegree = 80/(numberOfPieces+1);

		for (int i = 0; i < numberOfPieces; ++i)	//Spawn pieces in the list
		{
			pieceList [i] = PoolManager.Instance.Spawn ("Piece", (Vector2)transform.position, Quaternion.identity);	//Get piece from pool

			degree = baseDegree * i;   //Get desired degree for each piece
			pieceList [i].transform.GetComponent<SpriteRenderer> ().color = GameManager.Instance.getRandomColor (); //Set color of piece

			dragPositionVector = divideDirection;

			// The sign alternates with i, so pieces fan out on both sides of the hit direction: 0,
			// -16, +32, -48 for four pieces.
			dragPositionVector = Quaternion.Euler (0, 0, degree * Mathf.Pow (-1f, i)) * dragPositionVector;	//Set direction angle for each piece

			// The force is 720 to 900 times the length of divideDirection.
			pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 600.0f * Random.Range(1.2f, 1.5f));	//Add forces to pieces
		}

		if (offensiveNinja == GameManager.Instance.player) 	//Check if dummy is hit by player. If yes, increase hitted dummy count
		{
			GameManager.Instance.playerHitDummyCount++;
			SaveManager.Instance.AddHitDummyProgressCount (1);
		}

		newDirection = divideDirection;

		movementSpeed = runMovementSpeed;
		movementSpeedTimer = speedChangeCooldown;
		// The wander timer is also reset, so the dummy keeps fleeing along the hit direction for
		// the whole cooldown.
		movementDecisionTimer = speedChangeCooldown;

		// The earlier routine was stopped above, so its reset to white can't cut this flash short.
		damageColorRoutine = StartCoroutine (setDamageColor ());
	}

	private IEnumerator setDamageColor()	//Damage color change effect
	{
		
		headAnimation.Skeleton.SetColor (Color.red);

		yield return new WaitForSeconds (damageColorCooldown);

		headAnimation.Skeleton.SetColor (Color.white);
	}
}
