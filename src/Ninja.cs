/*
 * Drives one ninja in an arena game. It serves both the human player, when a PlayerController sits
 * on the same object, and AI ninjas steered by a Brain component. OnEnable resets state, then
 * picks skin, colour, a seeded starting score and a spawn point. Update copies movement from the
 * controller or brain and ticks the blink recharge, slowdown, multi-kill window and flag scoring.
 * Three polling coroutines, started with a random delay, rewrite the Brain's state every 0.1 s
 * from the nearest ninja, green piece and tree. Sword swing, blink, death and the UI popups run as
 * coroutines that share many scratch fields, and gainScore feeds swordSize, which growSword and
 * updateSword push into the sprite, collider, trail and camera zoom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets._2D;
using Spine;
using Spine.Unity;

public class Ninja : MonoBehaviour {
	public PlayerController pController;

	public Vector2 direction;
	public Vector2 velocity;

	public Vector2 throwPosition;
	public Vector3 throwRotation;

	public Ninja nearestNinja;
	public Transform body;
	public Transform nearestPiece;
	public Transform nearestGreenPiece;
	public Transform nearestTree;
	public Transform handContainer;

	/// <summary>
	/// Written by findClosestNinja while it searches spawn points; the spawn loop itself only reads
	/// dist.
	/// </summary>
	Transform closestNinjaToSpawn;

	public SkeletonAnimation bodyAnimation;
	public BoxCollider2D bodyCollider;
	public BoxCollider2D swordCollider;
	public TextMesh playerName;
	public TrailRenderer swordTrail;

	public int score;
	public int skinId;
	public int ninjaId;
	/// <summary>
	/// Counts spawn-point attempts in the player's OnEnable; the search relaxes after 75 attempts
	/// and stops after 150.
	/// </summary>
	int tryCount;

	public float movementSpeed;
	/// <summary>
	/// Counts up from 0 after a blink until it reaches initialBlinkTimer, which makes canBlink true
	/// again; resetValues sets it full so a fresh spawn can blink at once.
	/// </summary>
	public float blinkCooldown;
	public float swordSize;
	public float initialBlinkTimer;
	public float blinkDistance;
	/// <summary>
	/// Set to GameManager's initialMultiKillTimer on every kill and drained in Update; at zero the
	/// kill streak in tempKillCount restarts. The multi-kill banner, bonus text and sword glow fade
	/// with the ratio multiKillTimer / initialMultiKillTimer.
	/// </summary>
	public float multiKillTimer;
	/// <summary>
	/// Accumulates only while this ninja holds the flag in HOLD_THE_FLAG mode; each time it reaches
	/// flagCooldown it is zeroed and flagScore is paid.
	/// </summary>
	public float flagTimer;

	/// <summary>
	/// Shared output of findClosestNinja and findClosestGreenPiece: the smallest distance from the
	/// candidate spawn point to any ninja or green piece. The ninja search must run first because
	/// it overwrites the value, while the green-piece search can only lower it.
	/// </summary>
	float dist;
	/// <summary>
	/// Additive: each slowdown call adds seconds, and Update drains the timer until the slow ends.
	/// </summary>
	float slowdownTimer;
	float flagTextFadeOutTime;

	public bool playerTargetter;
	public bool canSwingSword;
	public bool isSwingingSword;
	public bool canBlink;
	public bool isBlinking;
	public bool hasFlag;
	bool canSpawn;
	/// <summary>
	/// An AI ninja's first OnEnable, which Unity runs straight after Awake, skips all setup; every
	/// later enable runs it. The player runs setup on every enable.
	/// </summary>
	bool isFirstEnablePassed;
	bool isSlow;
	/// <summary>
	/// Set by ChangedGameMode and cleared at the end of OnEnable, so the TEAM "initial spawn" score
	/// rules apply to exactly one enable after a mode change.
	/// </summary>
	bool changedGameType;

	/// <summary>
	/// Starts true so Update does nothing until resetValues, called from OnEnable, brings the ninja
	/// to life.
	/// </summary>
	public bool isDead = true;

	public Color[] ninjaColorList;
	public Color ninjaColor;
	public Color nameColor;

	/// <summary>
	/// Fully clear colour used to hide the flag pole when no flag is carried.
	/// </summary>
	Color transparent = new Color(0, 0, 0, 0);
	Color slowdownColor = new Color(0.357f, 0.855f, 0.58f, 0.57f);

	public SpriteRenderer swordSprite;
	public SpriteRenderer swordGlowSprite;
	public SpriteRenderer dieEffectSprite;
	public SpriteRenderer handSprite;
	public SpriteRenderer swordTiltSprite;
	public TextMesh bonusScoreText;
	public TextMesh flagText;
	public TextMesh bonusPercentageText;
	public GameObject blinkHeads;
	public GameObject firstRankCursor;
	/// <summary>
	/// Filled in Awake from the blinkHeads children in reverse order; blinkAnim switches entries on
	/// by index to leave a trail of head shadows.
	/// </summary>
	public List<HeadShadow> headShadowList;

	public string ninjaName;
	public int teamId;

	Color tempTrailColor;
	Color tempNameColor;
	Color tempNinjaColor;
	Color tempFlagColor;

	Rigidbody2D rgbd;
	Brain brain;
	Vector2 newPosition;
	Vector3 tempScale;
	Vector3 baseScale;
	Vector3 tempCursorPosition;
	SkinController defaultSkin;
	Slot jazzEar;
	Slot jazzEar2;
	Slot jazzEyebrowSingle;
	Slot jazzBody;
	Slot jazzBodySecondColor;
	Slot jazzLeg2;
	Slot jazzLeg;
	Slot flagSlot;
	Slot flagPoleSlot;
	Slot flag2Slot;
	public Renderer bodyAnimationRenderer;
	public SkinController equippedSkin;
	float angleFactor;
	/// <summary>
	/// Shared by idleSwordAnim, swingSwordAnim, stopSwingSword and resetValues; each one writes z
	/// and then assigns the hand rotation, so whichever runs last sets the pose.
	/// </summary>
	Vector3 tempEulerAngles;
	Vector3 tempPos;
	RectTransform multikillRect;
	Image multiKillImage;
	Text multiKillText;
	Color tempImageColor;
	Color tempTextColor;
	float multiKillDestinationYValue;
	GameObject tempMultiKill;
	Vector3 tempBonusTextPos;
	Color tempBonusTextColor;
	Vector3 tempBonusPercentageTextPos;
	Color tempBonusPercentageTextColor;
	Vector3 tempFlagTextPos;
	Color tempFlagTextColor;
	Color tempGlowColor;
	float multiKillLoopCount;
	float speedFactor;
	Vector3 tempPosition;
	int index;
	float indexFactor;
	float alphaFactor;
	int tempKillCount;
	float tempKillGainedScore;
	float tempGainedScore;
	Coroutine bonusTextCoroutine;
	Coroutine bonusPercentageCoroutine;
	Coroutine multiKillCoroutine;
	Vector2 tempScale2;
	Vector3 tempGameOverPos;
	RectTransform gameOverRect;
	Image gameOverImage;
	Text gameOverText;
	Color tempGameOverImageColor;
	Color tempGameOverTextColor;
	float destinationYValue;
	GameObject tempGameOver;
	float dieEffectAngle;
	Vector3 tempDieEffectDirection;
	Vector3 dieEffectCross;
	Color tempDieEffectColor;
	int numberOfPieces;
	GameObject[] pieceList;
	float baseDegree;
	float degree;
	Vector3 dragPositionVector;


	/// <summary>
	/// Caches components and Spine slots, picks an initial random skin and decides player versus
	/// AI. The slot lookups must finish before OnEnable, which tints those slots directly.
	/// </summary>
	void Awake(){
		score = 0;

		// Raises the name label's sorting order so it draws over renderers with a lower order in
		// its layer.
		playerName.GetComponent<MeshRenderer>().sortingOrder = 10;
		brain = GetComponent<Brain>();
		pController = GetComponent<PlayerController>();
		rgbd = GetComponent<Rigidbody2D>();
		baseScale = transform.localScale;
		swordCollider = swordSprite.transform.GetComponent<BoxCollider2D>();
		bodyAnimationRenderer = bodyAnimation.GetComponent<Renderer>();

		// Walks the children from last to first, so headShadowList[0] is the last child of
		// blinkHeads.
		for(int i = blinkHeads.transform.childCount - 1; i >= 0; i--){
			headShadowList.Add(blinkHeads.transform.GetChild(i).GetComponent<HeadShadow>());
		}

		// Slots are looked up by name in the skeleton; OnEnable, CaptureFlag and LoseFlag later
		// recolour them through these cached references.
		jazzEar = bodyAnimation.Skeleton.FindSlot("ear");
		jazzEar2 = bodyAnimation.Skeleton.FindSlot("ear2");
		jazzEyebrowSingle = bodyAnimation.Skeleton.FindSlot("eyebrow_single");
		jazzBody = bodyAnimation.Skeleton.FindSlot("body");
		jazzBodySecondColor = bodyAnimation.Skeleton.FindSlot("jazz/jazz_body_secondColor");
		jazzLeg = bodyAnimation.Skeleton.FindSlot("leg");
		jazzLeg2 = bodyAnimation.Skeleton.FindSlot("leg2");
		flagSlot = bodyAnimation.Skeleton.FindSlot("flag/flag_walking_f0");
        flag2Slot = bodyAnimation.Skeleton.FindSlot("flag/flag_idle_f0");
        flagPoleSlot = bodyAnimation.Skeleton.FindSlot("flag/flagPole");

		// Runs for the player too, but the player's OnEnable then replaces the skin with the try,
		// team or saved choice, except on a revive.
		SetRandomSkin();

		// The player always gets ninjaId 0. Only AI ninjas subscribe to mode changes, and
		// ChangedGameMode uses their ninjaId parity to pick a team.
		if(pController != null){
			ninjaId = 0;
		}else{
			GameManager.Instance.OnChangeGameMode += ChangedGameMode;
		}

		// The first skin flagged isDefaultSkin; TEAM mode and the player's default-skin branch
		// both use it.
		defaultSkin = GameManager.Instance.skinsList.Find(x => x.isDefaultSkin == true);
	}

	/// <summary>
	/// Setup splits into two paths. An AI ninja gets an occasional new name and skin, a team
	/// colour, a random starting score and a random point away from the player. The player gets the
	/// try, team or saved skin, then searches for a spot away from other ninjas and green pieces
	/// and despawns AI ninjas nearby. Both paths then colour the trail, death effect and flag,
	/// start the animations and place the first-rank cursor.
	/// </summary>
	public void OnEnable(){
		if(isFirstEnablePassed || pController != null){
			resetValues();

			if(pController == null){
				// Randomly set name & skin
				if(UnityEngine.Random.Range(0, 100) < 5){
					SetRandomName();
					if(GameManager.Instance.gameMode != GameManager.GameMode.TEAM){
						SetRandomSkin();
					}
				}

				// In TEAM mode every AI ninja wears the default skin, tinted from its team's
				// colour list at teamModeIndex.
				if(GameManager.Instance.gameMode == GameManager.GameMode.TEAM){
					equippedSkin = defaultSkin;
					if(teamId == 1){
						ninjaColor = GameManager.Instance.team1ColorList[GameManager.Instance.teamModeIndex];
					}else{
						ninjaColor = GameManager.Instance.team2ColorList[GameManager.Instance.teamModeIndex];
					}
				}

				// Resetting slots to the setup pose after the skin change restores their colours
				// and attachments, so the tints below must come after this call.
				bodyAnimation.Skeleton.SetSkin(equippedSkin.skinName);
				bodyAnimation.Skeleton.SetSlotsToSetupPose();
				swordSprite.sprite = equippedSkin.swordSprite;
				swordGlowSprite.sprite = equippedSkin.swordGlowSprite;

				// Only the default skin is tinted per slot and shows the hand and tilt sprites;
				// other skins hide those sprites and supply their own colour, so the trail and
				// effects still match the body.
				if(equippedSkin.isDefaultSkin){
					jazzEar.SetColor(ninjaColor);
					jazzEar2.SetColor(ninjaColor);
					jazzEyebrowSingle.SetColor(ninjaColor);
					jazzBody.SetColor(ninjaColor);
					jazzBodySecondColor.SetColor(ninjaColor);
					jazzLeg.SetColor(ninjaColor);
					jazzLeg2.SetColor(ninjaColor);
					handSprite.gameObject.SetActive(true);
					swordTiltSprite.gameObject.SetActive(true);
					handSprite.color = ninjaColor;
					swordTiltSprite.color = ninjaColor;
					swordGlowSprite.color = ninjaColor;
				}
				else{
					handSprite.gameObject.SetActive(false);
					swordTiltSprite.gameObject.SetActive(false);
					ninjaColor = equippedSkin.skinColor;
				}

				// Seeds a starting score so new ninjas are not all minimal. The integer
				// Range(0,10) yields 0..9, so "<= 4" is a 5-in-10 chance and "<= 3" a 4-in-10
				// chance. A non-kill gainScore of x adds (int)(x * 25) points and 0.025 * x sword
				// size; for example, 100 gives +2500 points and +2.5 size, capped at maxSwordSize.
				switch(GameManager.Instance.gameMode){
					case GameManager.GameMode.HOLD_THE_FLAG:
						if(UnityEngine.Random.Range(0,10) <= 4){
						    gainScore(UnityEngine.Random.Range(10f, 200f), false); // just to beging
						}
					break;
					case GameManager.GameMode.CLASSIC:
					    if(UnityEngine.Random.Range(0,10) <= 3){
						    gainScore(UnityEngine.Random.Range(10f, 100f), false);
						}
					break;
					case GameManager.GameMode.TEAM:
						if(changedGameType){ // Initial Spawn
							if(UnityEngine.Random.Range(0,10) <= 3){
								gainScore(UnityEngine.Random.Range(10f, 100f), false);
							}

							// The team percentages are recalculated only when both are already
							// nonzero. An AI ninja on the player's team gets an extra seed if its
							// team is under 35 percent; an opposing team gets one under 45
							// percent.
							if(GameManager.Instance.team1Percentage != 0 && GameManager.Instance.team2Percentage != 0){
								GameManager.Instance.CalculatePercentages();

								if(teamId == 1){
									if(GameManager.Instance.player.teamId == teamId){
										if(GameManager.Instance.team1Percentage < 35){
											gainScore(UnityEngine.Random.Range(10f, 100f), false);
										}
									}else{
										if(GameManager.Instance.team1Percentage < 45){
											gainScore(UnityEngine.Random.Range(10f, 100f), false);
										}
									}
								}else{
									if(GameManager.Instance.player.teamId == teamId){
										if(GameManager.Instance.team2Percentage < 35){
											gainScore(UnityEngine.Random.Range(10f, 100f), false);
										}
									}else{
										if(GameManager.Instance.team2Percentage < 45){
											gainScore(UnityEngine.Random.Range(10f, 100f), false);
										}
									}
								}
							}
						}
						else{ // Respawned by dying or monetization
							// Once the player has played team mode, a team under 40 percent gives
							// 2-in-10 respawns a small 20–40 seed. Before that, respawns use the
							// larger 30–80 seed with the same 35/45 split between the player's
							// team and the other team.
							if(GameManager.Instance.playerPlayedTeamMode){
								if(teamId == 1){
									if(GameManager.Instance.team1Percentage < 40){
										if(UnityEngine.Random.Range(0,10) < 2){
											gainScore(UnityEngine.Random.Range(20f, 40f), false);
										}
									}
								}else{
									if(GameManager.Instance.team2Percentage < 40){	
										if(UnityEngine.Random.Range(0,10) < 2){
											gainScore(UnityEngine.Random.Range(20f, 40f), false);
										}
									}
								}
							}else{
								if(teamId == GameManager.Instance.playerTeamId){
									if(teamId == 1){
										if(GameManager.Instance.team1Percentage < 35){
											gainScore(UnityEngine.Random.Range(30f, 80f), false);
										}
									}else{
										if(GameManager.Instance.team2Percentage < 35){
											gainScore(UnityEngine.Random.Range(30f, 80f), false);
										}
									}
								}
								else{
									if(teamId == 1){
										if(GameManager.Instance.team1Percentage < 45){
											gainScore(UnityEngine.Random.Range(30f, 80f), false);
										}
									}else{
										if(GameManager.Instance.team2Percentage < 45){
											gainScore(UnityEngine.Random.Range(30f, 80f), false);
										}
									}
								}
							}
						}
					break;
				}

				// Spawn bounds are inset by 10 on each side. Rerolls continue only while the point
				// is within 15 of the player on both axes; with the player at (0, 0), a candidate
				// at (10, 20) is accepted because dy = 20.
				if (GameManager.Instance.player.gameObject.activeSelf) {
					newPosition.x = UnityEngine.Random.Range (GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
					newPosition.y = UnityEngine.Random.Range (GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
					while (Mathf.Abs (GameManager.Instance.player.transform.position.x - newPosition.x) < 15 && Mathf.Abs (GameManager.Instance.player.transform.position.y - newPosition.y) < 15) {
						// Too close to Player
						newPosition.x = UnityEngine.Random.Range (GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
						newPosition.y = UnityEngine.Random.Range (GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
					}
				} else {
					newPosition.x = UnityEngine.Random.Range (GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
					newPosition.y = UnityEngine.Random.Range (GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
				}

				transform.position = newPosition;
			}
			else{
				// A revive keeps the current skin and colour; only a fresh start re-chooses them.
				if (!pController.isStartingFromRevive) {
					// if in try mode use different skin
					if (GameManager.Instance.trySkin != null && GameManager.Instance.isInTryMode) {
						equippedSkin = GameManager.Instance.trySkin;
						bodyAnimation.Skeleton.SetSkin(equippedSkin.skinName);
						bodyAnimation.Skeleton.SetSlotsToSetupPose();
						swordSprite.sprite = equippedSkin.swordSprite;
						swordGlowSprite.sprite = equippedSkin.swordGlowSprite;
						handSprite.gameObject.SetActive(false);
						swordTiltSprite.gameObject.SetActive(false);
						ninjaColor = equippedSkin.skinColor;
					}
					else if(GameManager.Instance.gameMode == GameManager.GameMode.TEAM){
						equippedSkin = defaultSkin;
						bodyAnimation.Skeleton.SetSkin(defaultSkin.skinName);
						bodyAnimation.Skeleton.SetSlotsToSetupPose();
						swordSprite.sprite = defaultSkin.swordSprite;
						swordGlowSprite.sprite = defaultSkin.swordGlowSprite;

						if(GameManager.Instance.playerTeamId == 1){
							teamId = 1;
							ninjaColor = GameManager.Instance.team1ColorList[GameManager.Instance.teamModeIndex];
						}else{
							teamId = 2;
							ninjaColor = GameManager.Instance.team2ColorList[GameManager.Instance.teamModeIndex];
						}

						jazzEar.SetColor(ninjaColor);
						jazzEar2.SetColor(ninjaColor);
						jazzEyebrowSingle.SetColor(ninjaColor);
						jazzBody.SetColor(ninjaColor);
						jazzBodySecondColor.SetColor(ninjaColor);
						jazzLeg.SetColor(ninjaColor);
						jazzLeg2.SetColor(ninjaColor);
						handSprite.gameObject.SetActive(true);
						swordTiltSprite.gameObject.SetActive(true);
						handSprite.color = ninjaColor;
						swordTiltSprite.color = ninjaColor;
						swordGlowSprite.color = ninjaColor;
					}else{
						// Default skin is equipped, choose random color
						if(SaveManager.Instance.state.equippedSkinName == null || SaveManager.Instance.state.equippedSkinName == defaultSkin.skinName){
							// The default skin's colour comes from the saved defaultSkinColorId
							// index into GameManager.colorList.
							equippedSkin = defaultSkin;
							defaultSkin.equipSkin();
							bodyAnimation.Skeleton.SetSkin(defaultSkin.skinName);
							bodyAnimation.Skeleton.SetSlotsToSetupPose();
							swordSprite.sprite = defaultSkin.swordSprite;
							swordGlowSprite.sprite = defaultSkin.swordGlowSprite;
							ninjaColor = GameManager.Instance.colorList[SaveManager.Instance.state.defaultSkinColorId];
							jazzEar.SetColor(ninjaColor);
							jazzEar2.SetColor(ninjaColor);
							jazzEyebrowSingle.SetColor(ninjaColor);
							jazzBody.SetColor(ninjaColor);
							jazzBodySecondColor.SetColor(ninjaColor);
							jazzLeg.SetColor(ninjaColor);
							jazzLeg2.SetColor(ninjaColor);
							handSprite.gameObject.SetActive(true);
							swordTiltSprite.gameObject.SetActive(true);
							handSprite.color = ninjaColor;
							swordTiltSprite.color = ninjaColor;
							swordGlowSprite.color = ninjaColor;
						}
						else{
							// The skin is looked up in skinsList by the saved name, and the
							// skeleton is set with that same saved name.
							equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == SaveManager.Instance.state.equippedSkinName);
							bodyAnimation.Skeleton.SetSkin(SaveManager.Instance.state.equippedSkinName);
							bodyAnimation.Skeleton.SetSlotsToSetupPose();
							swordSprite.sprite = equippedSkin.swordSprite;
							swordGlowSprite.sprite = equippedSkin.swordGlowSprite;
							handSprite.gameObject.SetActive(false);
							swordTiltSprite.gameObject.SetActive(false);
							ninjaColor = equippedSkin.skinColor;
						}
					}
				}

				// The blink cooldown HUD and the flag text reuse the ninja colour chosen above.
				pController.blinkCooldownImage.color = ninjaColor;
				pController.blinkCooldownImage2.color = ninjaColor;
				pController.blinkIcon.color = ninjaColor;
				pController.blinkIcon2.color = ninjaColor;
				flagText.color = ninjaColor;

				newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
				newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);

				// Candidate points must be at least 12 from every ninja and green piece. From
				// attempt 76 onward, a point rerolled by the 12 check is accepted if its new dist
				// is at least 7. After 150 attempts the latest candidate is used whatever its
				// distance.
				tryCount = 0;
				findClosestNinja(newPosition);
				findClosestGreenPiece(newPosition);
				canSpawn = false;

				// get another spot when too close
				while(!canSpawn){
					tryCount++;

					if(dist < 12){
						newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
						newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
						findClosestNinja(newPosition);
						findClosestGreenPiece(newPosition);
					}
					else{
						canSpawn = true;
					}

					if(tryCount > 75){
						if(dist < 7){
							newPosition.x = UnityEngine.Random.Range(GameManager.Instance.min_x_position + 10, GameManager.Instance.max_x_position - 10);
							newPosition.y = UnityEngine.Random.Range(GameManager.Instance.min_y_position + 10, GameManager.Instance.max_y_position - 10);
							findClosestNinja(newPosition);
							findClosestGreenPiece(newPosition);
						}
						else{
							canSpawn = true;
						}
					}

					if(tryCount > 150){ // Break while loop if can't find any alternative
						canSpawn = true;
					}
				}

				transform.position = newPosition;

				// close ninjas despawn
				for(int i = 0; i < GameManager.Instance.ninjas.Count; i++){
					if(pController.gameObject != GameManager.Instance.ninjas[i].gameObject){
						if(GameManager.Instance.ninjas[i].gameObject.activeSelf){
							if(Vector2.Distance(newPosition, GameManager.Instance.ninjas[i].transform.position) < 15){
								PoolManager.Instance.Despawn(GameManager.Instance.ninjas[i].gameObject);
							}
						}
					}
				}
			}

			// Trail color
			tempTrailColor = ninjaColor;
			// Each end of the trail keeps its own configured alpha, so only the hue changes to the
			// ninja colour.
			tempTrailColor.a = swordTrail.startColor.a;
			swordTrail.startColor = tempTrailColor;
			tempTrailColor.a = swordTrail.endColor.a;
			swordTrail.endColor = tempTrailColor;

			// Die effect sprite
			dieEffectSprite.color = ninjaColor;

			// Flag color
			if(hasFlag){
				// A carrier shows the flag in its own colour with a white pole. Otherwise the flag
				// gets alpha 0 and the pole becomes fully clear. hasFlag survives a respawn only
				// in HOLD_THE_FLAG, because resetValues clears it in other modes.
				tempFlagColor = ninjaColor;
				flagSlot.SetColor(tempFlagColor);
				flag2Slot.SetColor(tempFlagColor);
				flagPoleSlot.SetColor(Color.white);
			}else{
				tempFlagColor = ninjaColor;
				tempFlagColor.a = 0;
				flagSlot.SetColor(tempFlagColor);
				flag2Slot.SetColor(tempFlagColor);
				flagPoleSlot.SetColor(transparent);
			}

			bodyAnimation.state.SetAnimation(0, "walk", true);

			// A random 0–2 s delay staggers the polling coroutines across AI ninjas. They also
			// start for the player, but each poll checks that pController is null before doing
			// anything.
			StartCoroutine(courutineStarter(UnityEngine.Random.Range(0f, 2f)));
			StartCoroutine(idleSwordAnim());

			// Adjust firstRankCursor
			tempCursorPosition = Vector3.zero;
			float nameSize = 0;
			// Integer division takes the first Length / 2 characters; a 7-letter name measures 3
			// of them. Font advances are scaled by 0.019, and the cursor sits that far left of
			// centre plus 0.4. If the three advances sum to 60, the cursor lands at x = -1.54; an
			// empty name gives -0.4. Characters the font reports no info for add nothing.
			string firstHalf = ninjaName.Substring(0, ninjaName.Length / 2);  //  first half of name
			foreach (char ch in firstHalf) {
				CharacterInfo info;
				if (playerName.font.GetCharacterInfo (ch, out info, playerName.fontSize, playerName.fontStyle)) {
		    		nameSize += info.advance * 0.019f;
				}
			}
			tempCursorPosition.x = -1*nameSize - 0.4f;
			firstRankCursor.transform.localPosition = tempCursorPosition;
		}

		// Set even when setup was skipped, so an AI ninja's second enable onward runs the full
		// setup.
		isFirstEnablePassed = true;
		changedGameType = false;
	}

	/// <summary>
	/// Acts only while the ninja is alive. Movement itself happens elsewhere; this keeps cooldowns,
	/// animation choice and timed effects current.
	/// </summary>
	void Update () {
		if(!isDead){
			if(pController != null){
				// direction is copied every frame because blinkAnim moves along it.
				direction = pController.lastDirection;
				velocity = pController.velocity;
			}else{
				direction = brain.lastDirection;
				velocity = brain.velocity;
			}

			if(!canBlink){
				blinkCooldown += Time.deltaTime;
				if(blinkCooldown >= initialBlinkTimer){
					blinkCooldown = initialBlinkTimer;
					canBlink = true;
				}
			}

			// Off-screen ninjas stop their SkeletonAnimation and clear its tracks to save work.
			// When the renderer becomes visible again, the name checks below start a track afresh.
			if(bodyAnimationRenderer.isVisible){
				if(!bodyAnimation.enabled){
					bodyAnimation.enabled = true;
				}

				// A swinging ninja is kinematic with zero velocity, so it shows idle, the same as
				// a ninja standing still.
				if(isSwingingSword || rgbd.velocity == Vector2.zero){
					if(bodyAnimation.AnimationName != "idle"){
						bodyAnimation.state.SetAnimation(0, "idle", true);
					}
				}else{
					if(bodyAnimation.AnimationName != "walk"){
						bodyAnimation.state.SetAnimation(0, "walk", true);
					}
				}
			}else{
				bodyAnimation.enabled = false;
				bodyAnimation.state.ClearTracks();
			}

			// When the timer runs out, base speed returns and the slowdown tint is removed.
			if(isSlow){
				if(slowdownTimer <= 0){
					isSlow = false;
					movementSpeed = GameManager.Instance.initialMoveSpeed;
					bodyAnimation.Skeleton.SetColor(Color.white);
				}else{
					slowdownTimer -= Time.deltaTime;
				}
			}

			// The streak count resets only once the window fully expires; any kill before then
			// refills the timer in gainScore.
			if(multiKillTimer > 0){
				multiKillTimer -= Time.deltaTime;
				if(multiKillTimer <= 0){
					multiKillTimer = 0;
					tempKillCount = 0;
				}
			}

			// Pays flagScore every flagCooldown seconds through the non-kill path, so holding the
			// flag also grows the sword; a flagScore of 4 would add 100 points and 0.1 size each
			// time.
			if(GameManager.Instance.gameMode == GameManager.GameMode.HOLD_THE_FLAG && hasFlag){
				flagTimer += Time.deltaTime;
				if(flagTimer >= GameManager.Instance.flagCooldown){
					flagTimer = 0;
					gainScore(GameManager.Instance.flagScore, false);
				}
			}
		}
	}

	/// <summary>
	/// Seeds dist with the first list entry, then keeps the smaller distance. Every entry is
	/// measured whether or not it is active. With an empty list, dist keeps its previous value.
	/// </summary>
	void findClosestNinja(Vector2 tempPosition){
		if(GameManager.Instance.ninjas.Count > 0){
			dist = Vector2.Distance(GameManager.Instance.ninjas[0].transform.position, tempPosition);

			for(int i = 1; i < GameManager.Instance.ninjas.Count; i++){
				if(Vector2.Distance(GameManager.Instance.ninjas[i].transform.position, tempPosition) < dist){
					dist = Vector2.Distance(GameManager.Instance.ninjas[i].transform.position, tempPosition);
					closestNinjaToSpawn = GameManager.Instance.ninjas[i].transform;
				}
			}

			if(closestNinjaToSpawn == null){
				closestNinjaToSpawn = GameManager.Instance.ninjas[0].transform;
			}
		}
	}

	/// <summary>
	/// Can only lower dist, never raise it, so it must follow findClosestNinja for the same
	/// candidate point.
	/// </summary>
	void findClosestGreenPiece(Vector2 tempPosition){
		if(GameManager.Instance.greenPieces.Count > 0){
			for(int i = 0; i < GameManager.Instance.greenPieces.Count; i++){
				if(Vector2.Distance(GameManager.Instance.greenPieces[i].transform.position, tempPosition) < dist){
					dist = Vector2.Distance(GameManager.Instance.greenPieces[i].transform.position, tempPosition);
				}
			}
		}
	}

	/// <summary>
	/// Starts the three polls 0.1 s apart so their writes to brain.state fall on different frames
	/// in a fixed order: ninja, green piece, tree.
	/// </summary>
	IEnumerator courutineStarter(float time){
		yield return new WaitForSeconds(time);
		StartCoroutine(getNearestNinja());
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(getNearestGreenPiece());
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(getNearestTree());
	}

	/// <summary>
	/// Every 0.1 s an AI ninja picks a target and sets brain.state. A living, active player within
	/// 10 is targeted first. Otherwise a playerTargetter chases the player, and anyone else asks
	/// AIManager. Target distance under 10 means Targetting; anything else drops to Idle unless the
	/// ninja is Farming. In HOLD_THE_FLAG the block below recomputes the state afterwards.
	/// </summary>
	IEnumerator getNearestNinja() {
		while(true){
			yield return new WaitForSeconds(0.1f);

		    if(pController == null){
		    	bool playerInRange = false;
		    	bool playerTargetted = false;

		    	// Check closest target
			    if(PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf && !PlayerController.Instance.playerNinja.isDead && Vector2.Distance(PlayerController.Instance.transform.position, transform.position) <= 10){
			    	// In TEAM mode, ninjas on the player's team never take the player as a target
			    	// through either player branch.
			    	if(!(GameManager.Instance.gameMode == GameManager.GameMode.TEAM && (teamId == PlayerController.Instance.playerNinja.teamId))){
				    	nearestNinja = PlayerController.Instance.playerNinja;
				    	brain.state = Brain.AIState.Targetting;
				    	playerInRange = true;
				    }
			    }

			    if(!playerInRange){
			    	// The target is set at any range here, but the state still comes from the
			    	// distance check below.
			    	if(playerTargetter && PlayerController.Instance != null && PlayerController.Instance.gameObject.activeSelf){
			    		if(!(GameManager.Instance.gameMode == GameManager.GameMode.TEAM && (teamId == PlayerController.Instance.playerNinja.teamId))){
			    			nearestNinja = PlayerController.Instance.playerNinja;
			    			playerTargetted = true;
			    		}
			    	}

			    	if(!playerTargetted){
			    		nearestNinja = AIManager.Instance.requestClosestNinja(transform.position, ninjaName, true, teamId);
			    	}

			    	// Check state
			    	if(nearestNinja != null){
				    	if(nearestNinja.gameObject.activeSelf){
					    	if(Vector2.Distance(nearestNinja.transform.position, transform.position) < 10){
					        	brain.state = Brain.AIState.Targetting;
					        }
					        else{
					        	if(brain.state != Brain.AIState.Farming){
					        		brain.state = Brain.AIState.Idle;
					        	}
					        }
					    }else{
					    	if(brain.state != Brain.AIState.Farming){
					    		brain.state = Brain.AIState.Idle;
					    	}
					    }
					}else{
				    	if(brain.state != Brain.AIState.Farming){
				    		brain.state = Brain.AIState.Idle;
				    	}
				    }
			    }

			    // Hold the flag
			    if(GameManager.Instance.gameMode == GameManager.GameMode.HOLD_THE_FLAG){
			    	// Runs after the general check and overrides it. Hunter always targets. Hard,
			    	// Normal and other difficulties target when the flag holder, or failing that
			    	// the nearest ninja, is within 25, 18 or 10 respectively; otherwise they fall
			    	// to Idle unless Farming.
			    	if(brain.difficulty == Brain.AIDifficulty.Hunter){
			    		brain.state = Brain.AIState.Targetting;
			    	}else if(brain.difficulty == Brain.AIDifficulty.Hard){
			    		if(Vector2.Distance(GameManager.Instance.ninjaWithFlag.transform.position, transform.position) <= 25){
				    		brain.state = Brain.AIState.Targetting;
				    	}else{
							if(nearestNinja != null){
						    	if(nearestNinja.gameObject.activeSelf){
							    	if(Vector2.Distance(nearestNinja.transform.position, transform.position) < 25){
							        	brain.state = Brain.AIState.Targetting;
							        }
							        else{
							        	if(brain.state != Brain.AIState.Farming){
							        		brain.state = Brain.AIState.Idle;
							        	}
							        }
							    }else{
							    	if(brain.state != Brain.AIState.Farming){
							    		brain.state = Brain.AIState.Idle;
							    	}
							    }
							}else{
						    	if(brain.state != Brain.AIState.Farming){
						    		brain.state = Brain.AIState.Idle;
						    	}
						    }
				    	}
			    	}else if(brain.difficulty == Brain.AIDifficulty.Normal){
			    		if(Vector2.Distance(GameManager.Instance.ninjaWithFlag.transform.position, transform.position) <= 18){
				    		brain.state = Brain.AIState.Targetting;
				    	}else{
							if(nearestNinja != null){
						    	if(nearestNinja.gameObject.activeSelf){
							    	if(Vector2.Distance(nearestNinja.transform.position, transform.position) < 18){
							        	brain.state = Brain.AIState.Targetting;
							        }
							        else{
							        	if(brain.state != Brain.AIState.Farming){
							        		brain.state = Brain.AIState.Idle;
							        	}
							        }
							    }else{
							    	if(brain.state != Brain.AIState.Farming){
							    		brain.state = Brain.AIState.Idle;
							    	}
							    }
							}else{
						    	if(brain.state != Brain.AIState.Farming){
						    		brain.state = Brain.AIState.Idle;
						    	}
						    }
				    	}
			    	}else{
			    		if(Vector2.Distance(GameManager.Instance.ninjaWithFlag.transform.position, transform.position) <= 10){
				    		brain.state = Brain.AIState.Targetting;
				    	}else{
							if(nearestNinja != null){
						    	if(nearestNinja.gameObject.activeSelf){
							    	if(Vector2.Distance(nearestNinja.transform.position, transform.position) < 10){
							        	brain.state = Brain.AIState.Targetting;
							        }
							        else{
							        	if(brain.state != Brain.AIState.Farming){
							        		brain.state = Brain.AIState.Idle;
							        	}
							        }
							    }else{
							    	if(brain.state != Brain.AIState.Farming){
							    		brain.state = Brain.AIState.Idle;
							    	}
							    }
							}else{
						    	if(brain.state != Brain.AIState.Farming){
						    		brain.state = Brain.AIState.Idle;
						    	}
						    }
				    	}
			    	}
			    }
			}
		}
	}

	/// <summary>
	/// Every 0.1 s an AI ninja compares itself with the nearest green piece. Within 5 it always
	/// switches to Defending. Within 8 it switches only if not already Targetting. Beyond that it
	/// goes Idle unless it is Farming or Targetting.
	/// </summary>
	IEnumerator getNearestGreenPiece() {
		while(true){
			yield return new WaitForSeconds(0.1f);
		    if(pController == null){
			    nearestGreenPiece = AIManager.Instance.requestClosestGreenPiece(transform.position);
		        if(nearestGreenPiece != null && nearestGreenPiece.gameObject.activeSelf){
			        if (Vector2.Distance(nearestGreenPiece.position, transform.position) < 5) {
			            brain.state = Brain.AIState.Defending;
			        } else if(Vector2.Distance(nearestGreenPiece.position, transform.position) < 8 && brain.state != Brain.AIState.Targetting){
			            brain.state = Brain.AIState.Defending;
			        }
			        else{
			        	if(brain.state != Brain.AIState.Farming && brain.state != Brain.AIState.Targetting){
			        		brain.state = Brain.AIState.Idle;
			        	}
			        }
			    }
		    }
		}
	}

	/// <summary>
	/// Farming is entered only from Idle with a tree within 6. Any state other than Defending or
	/// Targetting that does not meet that test is set to Idle.
	/// </summary>
	IEnumerator getNearestTree() {
		while(true){
			yield return new WaitForSeconds(0.1f);
		    if(pController == null){
			    nearestTree = AIManager.Instance.requestClosestTree(transform.position);
		        if(nearestTree != null && nearestTree.gameObject.activeSelf){
		            if (Vector2.Distance(nearestTree.position, transform.position) < 6 && brain.state == Brain.AIState.Idle) {
		            	brain.state = Brain.AIState.Farming;
		            }
		            else{
		            	if(brain.state != Brain.AIState.Defending && brain.state != Brain.AIState.Targetting){
		            		brain.state = Brain.AIState.Idle;
		            	}
		            }
		        }
		    }
		}
	}

    /// <summary>
    /// Keeps the GameObject name, ninjaName and the label in step; ninjaName is also what the
    /// first-rank cursor measures and what is passed to AIManager.
    /// </summary>
    public void SetName(string newName) {
		name = newName;
        ninjaName = newName;
        playerName.text = newName;
    }

	/// <summary>
	/// Removes the picked name from pNames, so the same name is not handed out again while it is
	/// out of the list.
	/// </summary>
	void SetRandomName() {
		SetName(GameManager.Instance.pNames[UnityEngine.Random.Range(0, GameManager.Instance.pNames.Count)]);
		GameManager.Instance.pNames.Remove(ninjaName);
	}

	/// <summary>
	/// Integer Range(0, 293) yields 0..292, split into cumulative bands checked in order; for
	/// example, skinId 60 fails "&lt;= 50" and matches "&lt;= 62". Only the 21 values 0..20 pick
	/// the default skin with a random colour. Other skins leave ninjaColor untouched here; OnEnable
	/// then takes it from skinColor.
	/// </summary>
	void SetRandomSkin(){
		skinId = UnityEngine.Random.Range(0,293);
		if(skinId <= 20){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.isDefaultSkin == true);
			ninjaColor = GameManager.Instance.getRandomColor();
		}
		else if(skinId <= 35){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "curl");
		}else if(skinId <= 50){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "spike");
		}else if(skinId <= 62){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "amon");
		}else if(skinId <= 72){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "vamp");
		}else if(skinId <= 82){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "boo");
		}else if(skinId <= 97){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "zomb");
		}else if(skinId <= 112){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "bud");
		}else if(skinId <= 124){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "punk");
		}else if(skinId <= 135){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "maddoc");
		}else if(skinId <= 145){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "hanzo");
		}else if(skinId <= 157){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "oneeye");
		}else if(skinId <= 167){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "calif");
		}else if(skinId <= 175){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "squint");
		}else if(skinId <= 185){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "washer");
		}else if(skinId <= 197){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "frank");
		}else if(skinId <= 209){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "mummy");
		}else if(skinId <= 221){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "witch");
		}else if(skinId <= 232){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "ginger");
		}else if(skinId <= 243){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "santa");
		}else if(skinId <= 253){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "moose");
		}else if(skinId <= 263){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "devil");
		}else if(skinId <= 273){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "native");
		}else if(skinId <= 283){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "sheriff");
		}else if(skinId <= 293){
			equippedSkin = GameManager.Instance.skinsList.Find(x => x.skinName == "tribal");
		}
	}

	/// <summary>
	/// Brings the ninja back to a living, idle state with the sword at its 100-degree rest angle. A
	/// player revive skips resetSword, so the earned sword size is kept. For the player it also
	/// resets the multi-kill and game-over UI, hides the bonus texts and zeroes camera damping.
	/// </summary>
	void resetValues(){
		score = 0;
		isDead = false;
		isSwingingSword = false;
		canSwingSword = true;
		isBlinking = false;
		canBlink = true;
		swordTrail.gameObject.SetActive(false);
		swordCollider.enabled = false;
		tempEulerAngles = Vector3.zero;
		tempEulerAngles.z = 100f;
		handContainer.localEulerAngles = tempEulerAngles;
		playerName.color = Color.black;
		rgbd.velocity = Vector2.zero;

		if(pController != null){
			if(!pController.isStartingFromRevive){
				resetSword();
			}
		}else{
			resetSword();
		}

		dieEffectSprite.gameObject.SetActive(false);
		dieEffectSprite.transform.localPosition = Vector3.zero;
		blinkHeads.SetActive(false);
		transform.localScale = baseScale;
		// A full cooldown means canBlink, set just above, matches the HUD state.
		blinkCooldown = initialBlinkTimer;
		movementSpeed = GameManager.Instance.initialMoveSpeed;
		bodyAnimation.Skeleton.SetColor(Color.white);
		bodyCollider.gameObject.SetActive(true);
		bodyCollider.enabled = true;
		rgbd.isKinematic = false;
		tempKillCount = 0;
		swordGlowSprite.color = Color.white;
		swordGlowSprite.gameObject.SetActive(false);

		if(GameManager.Instance.gameMode != GameManager.GameMode.HOLD_THE_FLAG){
			hasFlag = false;
		}

		if(pController != null) {
			tempPos = GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition;
			tempPos.y = 120;
			GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition = tempPos;
			GameManager.Instance.multiKill2.GetComponent<RectTransform>().anchoredPosition = tempPos;
			GameManager.Instance.gameOverText.SetActive(false);
			GameManager.Instance.gameOverText2.SetActive(false);
			bonusScoreText.gameObject.SetActive(false);
			bonusPercentageText.gameObject.SetActive(false);
			pController.gameCamera.GetComponent<Follow2DCamera>().damping = 0;
		}
	}

	/// <summary>
	/// Registers this ninja as GameManager.ninjaWithFlag, which the HOLD_THE_FLAG targeting radii
	/// measure against.
	/// </summary>
	public void CaptureFlag(){
		hasFlag = true;
		GameManager.Instance.ninjaWithFlag = this;
		tempFlagColor = ninjaColor;
		flagSlot.SetColor(tempFlagColor);
		flag2Slot.SetColor(tempFlagColor);
		flagPoleSlot.SetColor(Color.white);
		if(pController != null){
			pController.flagBonusScoreParticle.Play();
		}
	}

	/// <summary>
	/// Hides the flag with alpha 0, makes the pole clear, and deactivates the player's flag
	/// particle object.
	/// </summary>
	public void LoseFlag(){
		hasFlag = false;
		tempFlagColor = ninjaColor;
		tempFlagColor.a = 0;
		flagSlot.SetColor(tempFlagColor);
		flag2Slot.SetColor(tempFlagColor);
		flagPoleSlot.SetColor(transparent);
		if(pController != null){
			pController.flagBonusScoreParticle.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ignored while dead, blinking or already swinging. Making the body kinematic with zero
	/// velocity pins it in place for the swing. tempKillGainedScore restarts so it collects only
	/// this swing's kills.
	/// </summary>
	public void swingSword(){
		if(canSwingSword && !isDead && !isBlinking){
			tempKillGainedScore = 0;
			canSwingSword = false;
			isSwingingSword = true;
			rgbd.isKinematic = true;
			rgbd.velocity = Vector2.zero;

			StartCoroutine(swingSwordAnim());
		}
	}

	/// <summary>
	/// The hand turns from 130 degrees in steps of angleFactor every 0.01 s until it passes 270.
	/// With a swordSwingTime of 0.45, that is 140 / 30 ≈ 4.67 degrees per step, about 31 steps.
	/// Each 0.01 s wait resumes on a frame, so at 60 fps a step lasts about one frame. After
	/// another (swingTime - 0.15) s the collider turns off; after 0.15 s more the trail hides,
	/// kills grow the sword and the swing ends.
	/// </summary>
	IEnumerator swingSwordAnim(){
		if(isSwingingSword){
			swordCollider.enabled = true;
			tempEulerAngles.z = 130f;
			handContainer.localEulerAngles = tempEulerAngles;
			swordTrail.gameObject.SetActive(true);
			angleFactor = 140f / ((GameManager.Instance.swordSwingTime - 0.15f)/0.01f);

			while(tempEulerAngles.z <= 270){
				// A blink clears isSwingingSword through stopSwingSword; the loop breaks, but the
				// waits and the final growSword and stopSwingSword calls below still run.
				if(!isSwingingSword){
					break;
				}

				tempEulerAngles.z += angleFactor;
				handContainer.localRotation = Quaternion.Euler(tempEulerAngles);
				yield return new WaitForSeconds(0.01f);
			}

			yield return new WaitForSeconds(GameManager.Instance.swordSwingTime - 0.15f);

			swordCollider.enabled = false;

			if(pController != null){
				GameManager.Instance.playerScore = score;
			}

			yield return new WaitForSeconds(0.15f);

			swordTrail.gameObject.SetActive(false);
			// Kills grow the sword only when the swing ends, using the score collected during this
			// swing.
			growSword(tempKillGainedScore);
			stopSwingSword();
		}
	}

	/// <summary>
	/// Slides the orientation's multi-kill banner from y = 120 down to its target in steps of 20
	/// every 0.01 s. It then holds for 1 s, fades with the remaining streak window, and finally
	/// parks the banner back at 120 fully clear.
	/// </summary>
	IEnumerator multiKillAnim(){
		if(GameManager.Instance.orientationType == GameManager.OrientationType.LANDSCAPE){
			multiKillDestinationYValue = -320;
			tempMultiKill = GameManager.Instance.multiKill;
		}
		else if(GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT){
			multiKillDestinationYValue = -520;
			tempMultiKill = GameManager.Instance.multiKill2;
		}

		multikillRect = tempMultiKill.GetComponent<RectTransform>();
		multiKillImage = tempMultiKill.transform.GetChild(0).GetComponent<Image>();
		multiKillText = tempMultiKill.transform.GetChild(1).GetComponent<Text>();

		tempPos = multikillRect.anchoredPosition;
		tempPos.y = 120;
		multikillRect.anchoredPosition = tempPos;

		tempImageColor = multiKillImage.color;
		tempImageColor.a = 1;
		multiKillImage.color = tempImageColor;

		tempTextColor = multiKillText.color;
		tempTextColor.a = 1;
		multiKillText.color = tempTextColor;


		// Counts above ten show the ten-kill text, with the bonus fixed at 200.
		if(tempKillCount == 2){
			SaveManager.Instance.SetTwoKill(true);
			multiKillText.text = GameManager.Instance.twoKillText;
		}
		else if(tempKillCount == 3){
			SaveManager.Instance.SetThreeKill(true);
			multiKillText.text = GameManager.Instance.threeKillText;
		}
		else if(tempKillCount == 4){
			SaveManager.Instance.SetFourKill(true);
			multiKillText.text = GameManager.Instance.fourKillText;
		}
		else if(tempKillCount == 5){
			SaveManager.Instance.SetFiveKill(true);
			multiKillText.text = GameManager.Instance.fiveKillText;
		}
		else if(tempKillCount == 6){
			SaveManager.Instance.SetSixKill(true);
			multiKillText.text = GameManager.Instance.sixKillText;
		}
		else if(tempKillCount == 7){
			SaveManager.Instance.SetSevenKill(true);
			multiKillText.text = GameManager.Instance.sevenKillText;
		}
		else if(tempKillCount == 8){
			SaveManager.Instance.SetEightKill(true);
			multiKillText.text = GameManager.Instance.eightKillText;
		}
		else if(tempKillCount == 9){
			SaveManager.Instance.SetNineKill(true);
			multiKillText.text = GameManager.Instance.nineKillText;
		}
		else if(tempKillCount >= 10){
			SaveManager.Instance.SetTenKill(true);
			multiKillText.text = GameManager.Instance.tenKillText;
		}
		// Mirrors the score bonus in gainScore: 3 kills show " +40", 10 kills " +180", and 11 or
		// more " +200".
		multiKillText.text += " +" + (tempKillCount > 10 ? 200 : (tempKillCount - 1) * 20);

		// 440 units at 20 per step is 22 steps in landscape; portrait's -520 needs 32.
		while(multikillRect.anchoredPosition.y > multiKillDestinationYValue){
			tempPos.y -= 20f;
			multikillRect.anchoredPosition = tempPos;
			yield return new WaitForSeconds(0.01f);
		}
		
		tempPos.y = multiKillDestinationYValue;
		multikillRect.anchoredPosition = tempPos;

		yield return new WaitForSeconds(1f);

		// Update drains multiKillTimer, so the fade tracks the remaining streak window. A new kill
		// refills the timer, and gainScore restarts this coroutine.
		while(multiKillTimer > 0){
			tempTextColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
			tempImageColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
			multiKillText.color = tempTextColor;
			multiKillImage.color = tempImageColor;
			yield return null;
		}

		tempPos.y = 120;
		multikillRect.anchoredPosition = tempPos;

		tempTextColor.a = 0;
		tempImageColor.a = 0;
		multiKillText.color = tempTextColor;
		multiKillImage.color = tempImageColor;
	}

	/// <summary>
	/// Shows the bonus text one unit up, then rises 0.04 per frame while fading in step with the
	/// multi-kill window. It resets to hidden at y = 0.
	/// </summary>
	IEnumerator bonusScoreTextAnim(){
		tempBonusTextPos = bonusScoreText.transform.localPosition;
		tempBonusTextPos.y = 1f;
		bonusScoreText.transform.localPosition = tempBonusTextPos;

		tempBonusTextColor = bonusScoreText.color;
		tempBonusTextColor.a = 1;
		bonusScoreText.color = tempBonusTextColor;

		bonusScoreText.gameObject.SetActive(true);

		while(multiKillTimer > 0){
			tempBonusTextColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
			bonusScoreText.color = tempBonusTextColor;
			
			tempBonusTextPos.y += 0.04f;
			bonusScoreText.transform.localPosition = tempBonusTextPos;
			yield return null;
		}
		bonusScoreText.gameObject.SetActive(false);

		tempBonusTextColor.a = 0;
		bonusScoreText.color = tempBonusTextColor;

		tempBonusTextPos.y = 0;
		bonusScoreText.transform.localPosition = tempBonusTextPos;
	}

	/// <summary>
	/// Re-tints the text in the ninja colour, waits 0.3 s, then fades alpha by 0.2 per second,
	/// about 5 s from full, while rising 0.03 per frame.
	/// </summary>
	IEnumerator BonusPercentageTextAnim(){
		bonusPercentageText.gameObject.SetActive(false);
		bonusPercentageText.color = ninjaColor;

		tempBonusPercentageTextPos = bonusPercentageText.transform.localPosition;
		tempBonusPercentageTextPos.y = 1f;
		bonusPercentageText.transform.localPosition = tempBonusPercentageTextPos;

		tempBonusPercentageTextColor = bonusPercentageText.color;
		tempBonusPercentageTextColor.a = 1;
		bonusPercentageText.color = tempBonusPercentageTextColor;

		yield return new WaitForSeconds(0.3f);

		bonusPercentageText.gameObject.SetActive(true);

		while(tempBonusPercentageTextColor.a > 0){
			tempBonusPercentageTextColor.a -= 0.2f * Time.deltaTime;
			bonusPercentageText.color = tempBonusPercentageTextColor;
			
			tempBonusPercentageTextPos.y += 0.03f;
			bonusPercentageText.transform.localPosition = tempBonusPercentageTextPos;
			yield return null;
		}
		bonusPercentageText.gameObject.SetActive(false);

		tempBonusPercentageTextColor.a = 0;
		bonusPercentageText.color = tempBonusPercentageTextColor;

		tempBonusPercentageTextPos.y = 0;
		bonusPercentageText.transform.localPosition = tempBonusPercentageTextPos;
	}

	/// <summary>
	/// Counts a local copy of GameManager.flagTextFadeOutTime down to zero, with alpha as its
	/// fraction. With a 2 s fade, alpha is 0.75 after 0.5 s. The text rises 0.05 per frame from 2.3
	/// and then resets to hidden at 0.
	/// </summary>
	public IEnumerator FlagTextAnim(){
		flagTextFadeOutTime = GameManager.Instance.flagTextFadeOutTime;

		tempFlagTextPos = flagText.transform.localPosition;
		tempFlagTextPos.y = 2.3f;
		flagText.transform.localPosition = tempFlagTextPos;

		tempFlagTextColor = flagText.color;
		tempFlagTextColor.a = 1;
		flagText.color = tempFlagTextColor;

		flagText.gameObject.SetActive(true);

		while(flagTextFadeOutTime > 0){
			tempFlagTextColor.a = flagTextFadeOutTime / GameManager.Instance.flagTextFadeOutTime;
			flagText.color = tempFlagTextColor;
			
			tempFlagTextPos.y += 0.05f;
			flagText.transform.localPosition = tempFlagTextPos;

			flagTextFadeOutTime -= Time.deltaTime;
			yield return null;
		}
		flagText.gameObject.SetActive(false);

		tempFlagTextColor.a = 0;
		flagText.color = tempFlagTextColor;

		tempFlagTextPos.y = 0;
		flagText.transform.localPosition = tempFlagTextPos;
	}

	/// <summary>
	/// Sword glow alpha follows the same multiKillTimer ratio as the banner, so the glow dies out
	/// when the kill window closes.
	/// </summary>
	IEnumerator glowSwordAnim(){
		tempGlowColor = swordGlowSprite.color;
		swordGlowSprite.gameObject.SetActive(true);
		
		while(multiKillTimer > 0){
			tempGlowColor.a = multiKillTimer / GameManager.Instance.initialMultiKillTimer;
			swordGlowSprite.color = tempGlowColor;
			yield return null;
		}

		swordGlowSprite.gameObject.SetActive(false);
		tempGlowColor.a = 0;
		swordGlowSprite.color = tempGlowColor;
	}

	/// <summary>
	/// Bobs the hand between 100 and about 105 degrees and leaves it alone while a swing runs.
	/// Steps are 1 degree when the body moves and 0.3 when still; standing still takes 17 steps of
	/// 0.01 s each way.
	/// </summary>
	IEnumerator idleSwordAnim(){
		while(true){
		if(!isSwingingSword){
			tempEulerAngles = Vector3.zero;
			tempEulerAngles.z = 100f;
			handContainer.localEulerAngles = tempEulerAngles;
			while(tempEulerAngles.z <= 105f){
				if(isSwingingSword){
					break;
				}

				if(rgbd.velocity != Vector2.zero){
					speedFactor = 1f;
				}else{
					speedFactor = 0.3f;
				}

				tempEulerAngles.z += 1f * speedFactor;
				handContainer.localEulerAngles = tempEulerAngles;
				yield return new WaitForSeconds(0.01f);
			}

			yield return new WaitForSeconds(0.01f);

			while(tempEulerAngles.z > 100){
				if(isSwingingSword){
					break;
				}

				if(rgbd.velocity != Vector2.zero){
					speedFactor = 1f;
				}else{
					speedFactor = 0.3f;
				}

				tempEulerAngles.z -= 1f * speedFactor;
				handContainer.localEulerAngles = tempEulerAngles;
				yield return new WaitForSeconds(0.01f);
			}
		}
		// Keeps the outer loop from spinning within a single frame while a swing holds the inner
		// loops off.
		yield return new WaitForSeconds(0.01f);
		}
	}

	/// <summary>
	/// Returns the hand to the rest angle, unfreezes the body and re-arms swinging. updateSword
	/// then applies any size gained during the swing, since growSword skips visuals while swinging.
	/// </summary>
	public void stopSwingSword(){
		if(!isDead){
			// Reset tiltSwordPos
			tempEulerAngles = Vector3.zero;
			tempEulerAngles.z = 100f;
			handContainer.localEulerAngles = tempEulerAngles;

			isSwingingSword = false;
			rgbd.isKinematic = false;
			canSwingSword = true;
			updateSword();
		}
	}

	/// <summary>
	/// Puts the sword back to minSwordSize. The collider is centred at (size + offset) / 2 with
	/// height size - offset, so it spans from offset to the tip. With size 2 and offset 0.4, the
	/// centre is 1.2 and the height 1.6, covering 0.4..2.0; the trail sits at 1.2 with width 1.55.
	/// </summary>
	void resetSword(){
		swordCollider.enabled = false;
		swordSize = GameManager.Instance.minSwordSize;
		tempScale = swordSprite.size;
		tempScale.y = swordSize;
		swordSprite.size = tempScale;
		swordGlowSprite.size = tempScale;

		tempScale2 = swordCollider.offset;
		tempScale2.y = (swordSize + GameManager.Instance.swordColliderOffset)/2;
		swordCollider.offset = tempScale2;

		tempScale2 = swordCollider.size;
		tempScale2.y = swordSize - GameManager.Instance.swordColliderOffset;
		swordCollider.size = tempScale2;

		tempScale = swordTrail.transform.localPosition;
		tempScale.y = (swordSize + GameManager.Instance.swordColliderOffset)/2;
		swordTrail.transform.localPosition = tempScale;

		swordTrail.startWidth = swordSize - GameManager.Instance.swordColliderOffset - 0.05f;
	}

	/// <summary>
	/// Blinking cancels a running swing and hides its trail. It turns off the body collider so the
	/// ninja cannot be hit mid-blink and sets the player's camera damping for the jump.
	/// </summary>
	public void blink(){
		if(canBlink && !isDead){
			if(isSwingingSword){
				swordTrail.gameObject.SetActive(false);
				stopSwingSword();
			}

			if(pController != null){
				pController.gameCamera.GetComponent<Follow2DCamera>().damping = GameManager.Instance.blinkCameraDamping;
			}
			canBlink = false;
			isBlinking = true;
			blinkCooldown = 0;
			bodyCollider.enabled = false;
			blinkHeads.SetActive(true);
			bodyAnimation.state.SetAnimation(0, "idle", true);
			StartCoroutine(blinkAnim());
		}
	}

    /// <summary>
    /// Splits the jump into blinkAnimTime * 100 steps of 0.01 s, each moving 1/steps of direction *
    /// blinkDistance. With 20 steps, head shadows appear at the step fractions in indexFactor: step
    /// 0, then 6 (≥ 5.2), then 10 (≥ 9.2), and so on. Only indices up to Count - 3 are used during
    /// the move; two more shadows follow afterwards.
    /// </summary>
    IEnumerator blinkAnim()
    {
        tempPosition = Vector3.zero;
        tempPosition.x = direction.x;
        tempPosition.y = direction.y;
		tempPosition *= blinkDistance;
        index = 0;
        indexFactor = 0;
        alphaFactor = 0.5f;

        for (int i = 0; i < GameManager.Instance.blinkAnimTime * 100; i++)
        {
            if (index <= headShadowList.Count - 3 && !headShadowList[index].gameObject.activeSelf && i >= GameManager.Instance.blinkAnimTime * 100 * indexFactor)
            {
                headShadowList[index].gameObject.SetActive(true);
                headShadowList[index].setShadowActive(alphaFactor, blinkHeads.transform.position, body.transform.rotation);
                index++;
                if (index > headShadowList.Count - 1)
                {
                    index = headShadowList.Count - 1;
                }

                alphaFactor += 0.03f;

                if (index == 0)
                {
                    indexFactor = 0;
                }
                else if (index == 1)
                {
                    indexFactor = 0.26f;
                }
                else if (index == 2)
                {
                    indexFactor = 0.46f;
                }
                else if (index == 3)
                {
                    indexFactor = 0.6f;
                }
                else if (index == 4)
                {
                    indexFactor = 0.74f;
                }
                else if (index == 5)
                {
                    indexFactor = 0.8f;
                }
                else if (index == 6)
                {
                    indexFactor = 0.86f;
                }
                else if (index == 7)
                {
                    indexFactor = 0.93f;
                }
            }

            // If the next step would leave the arena square, the blink stops at the last in-bounds
            // step.
            if (isHitBorder(transform.position + tempPosition / (GameManager.Instance.blinkAnimTime * 100)))
            {
                break;
            }
            else
            {
                transform.position += tempPosition / (GameManager.Instance.blinkAnimTime * 100);
            }

            yield return new WaitForSeconds(0.01f);
        }

		blinkHeads.SetActive(false);
		bodyCollider.enabled = true;
		isBlinking = false;

		// The last two shadows appear half a blink-time apart after the move, each with higher
		// alpha.
		yield return new WaitForSeconds(GameManager.Instance.blinkAnimTime*0.5f - 0.05f);
		headShadowList[index].gameObject.SetActive(true);
		headShadowList[index].setShadowActive(alphaFactor, blinkHeads.transform.position, body.transform.rotation);
		index++;
		if(index > headShadowList.Count - 1){
			index = headShadowList.Count - 1;
		}
		alphaFactor += 0.05f;

		yield return new WaitForSeconds(GameManager.Instance.blinkAnimTime*0.5f);
		headShadowList[index].gameObject.SetActive(true);
		headShadowList[index].setShadowActive(alphaFactor, blinkHeads.transform.position, body.transform.rotation);
		
		if (pController != null) {
			// Damping drops linearly over dampingReverseTime * 100 steps and is then set to
			// exactly 0, clearing any float remainder.
			for (int i = 0; i < GameManager.Instance.dampingReverseTime*100; i++) {
				pController.gameCamera.GetComponent<Follow2DCamera>().damping -= GameManager.Instance.blinkCameraDamping / (GameManager.Instance.dampingReverseTime * 100);
				yield return new WaitForSeconds(0.01f);
			}
			pController.gameCamera.GetComponent<Follow2DCamera>().damping = 0;
		}
	}

	/// <summary>
	/// The arena is the square from -46.4 to 46.4 on both axes; a point exactly on the edge is not
	/// a hit.
	/// </summary>
	bool isHitBorder(Vector3 position) {
		if (position.x < -46.4f) {
			return true;
		} else if (position.x > 46.4f) {
			return true;
		} else if (position.y < -46.4f) {
			return true;
		} else if (position.y > 46.4f) {
			return true;
		}
		return false;

	}

	/// <summary>
	/// A kill adds to the streak, refills the multi-kill window and adds enemySize * 0.5 to the
	/// running swing total. Score then gains the whole running total times 50 plus a streak bonus.
	/// Two kills of size-4 enemies in one swing give +100 (total 2, bonus 0), then +220 (total 4,
	/// bonus 20). Non-kill gains add size * 25 and grow the sword at once.
	/// </summary>
	public void gainScore(float enemySize, bool killScore, int enemyScore = 0){
		if(killScore){
			tempKillCount++;
			multiKillTimer =  GameManager.Instance.initialMultiKillTimer;

			tempKillGainedScore += enemySize * 0.5f;

			if(tempKillCount > 10){
				score += (int)(tempKillGainedScore*50 + 200);
			}else{
				score += (int)(tempKillGainedScore*50 + (tempKillCount - 1)*20);
			}

			if(pController != null){
				if(tempKillCount > 1){
					if(multiKillCoroutine != null){
						StopCoroutine(multiKillCoroutine);
					}
					multiKillCoroutine = StartCoroutine(multiKillAnim());
				}

				if(tempKillCount > 10){
					bonusScoreText.text = "+" + (int)(tempKillGainedScore*50 + 200);
				}else{
					bonusScoreText.text = "+" + (int)(tempKillGainedScore*50 + (tempKillCount - 1)*20);
				}

				if(bonusTextCoroutine != null){
					StopCoroutine(bonusTextCoroutine);
				}

				bonusTextCoroutine = StartCoroutine(bonusScoreTextAnim());

				// Team Mode
				if(GameManager.Instance.gameMode == GameManager.GameMode.TEAM){
					if(tempKillCount > 10){
						// The bonus is shown as a share of teamModeTotalScore minus the victim's
						// score, truncated to one decimal place. A bonus of 220 with a total of
						// 5000 and an enemyScore of 600 gives 220 / 4400 → 50 → "+5%".
						bonusPercentageText.text = "+" + (int)(((tempKillGainedScore*50 + 200)/(GameManager.Instance.teamModeTotalScore - enemyScore))*1000)/10f + "%";
					}else{
						bonusPercentageText.text = "+" + (int)(((tempKillGainedScore*50 + (tempKillCount - 1)*20)/(GameManager.Instance.teamModeTotalScore - enemyScore))*1000)/10f + "%";
					}

					if(bonusPercentageCoroutine != null){
						StopCoroutine(bonusPercentageCoroutine);
					}

					bonusPercentageCoroutine = StartCoroutine(BonusPercentageTextAnim());
				}
			}

			StopCoroutine(glowSwordAnim());
			StartCoroutine(glowSwordAnim());
		}else{
			// With a non-kill gain, the sword grows immediately instead of waiting for a swing to
			// end.
			tempGainedScore = enemySize * 0.5f;
			score += (int)(tempGainedScore*50);
			growSword(tempGainedScore);
		}

		// Only the player's kills and score are reported to GameManager and SaveManager.
		if(pController != null){
			if(killScore){
				GameManager.Instance.playerKillCount++;
				SaveManager.Instance.AddTotalKillCount(1);
			}
			GameManager.Instance.playerScore = score;
		}
	}

	/// <summary>
	/// Each point adds 0.05 size up to maxSwordSize, so 50 points adds 2.5. While swinging, the new
	/// size is applied to visuals later by stopSwingSword.
	/// </summary>
	public void growSword(float gainedScorePoint){
		swordSize += gainedScorePoint*.05f;
		if (swordSize > GameManager.Instance.maxSwordSize) {
			swordSize = GameManager.Instance.maxSwordSize;
		}

		if(!isSwingingSword){
			updateSword();
		}

		if(pController != null){
			GameManager.Instance.playerSwordSize = swordSize;
		}
	}

	/// <summary>
	/// Applies swordSize with the same geometry as resetSword. For the player it also widens both
	/// camera sizes by the growth above minimum: a sword of 3.5 with a minimum of 2 adds 1.5.
	/// </summary>
	public void updateSword(){
		tempScale = swordSprite.size;
		tempScale.y = swordSize;
		swordSprite.size = tempScale;
		swordGlowSprite.size = tempScale;

		tempScale2 = swordCollider.offset;
		tempScale2.y = (swordSize + GameManager.Instance.swordColliderOffset)/2;
		swordCollider.offset = tempScale2;

		tempScale2 = swordCollider.size;
		tempScale2.y = swordSize - GameManager.Instance.swordColliderOffset;
		swordCollider.size = tempScale2;

		tempScale = swordTrail.transform.localPosition;
		tempScale.y = (swordSize + GameManager.Instance.swordColliderOffset)/2;
		swordTrail.transform.localPosition = tempScale;

		swordTrail.startWidth = swordSize - GameManager.Instance.swordColliderOffset - 0.05f;

		if(pController != null){
			pController.cameraSizeLandscape = pController.initialZoomFactorLandscape + (swordSize - GameManager.Instance.minSwordSize);
			pController.cameraSizePortrait = pController.initialZoomFactorPortrait + (swordSize - GameManager.Instance.minSwordSize);
		}
	}

	/// <summary>
	/// Ends the ninja without the death effect: it marks it dead, removes its body collider, stops
	/// and parks the multi-kill banner, and deactivates the object.
	/// </summary>
	public void ConnectionLost(){
		if(!isDead){
			isDead = true;
			movementSpeed = 0;
			rgbd.velocity = Vector3.zero;
			bodyCollider.enabled = false;
			bodyCollider.gameObject.SetActive(false);

			if(multiKillCoroutine != null){
				StopCoroutine(multiKillCoroutine);
			}
			tempPos = GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition;
			tempPos.y = 120;
			GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition = tempPos;
			GameManager.Instance.multiKill2.GetComponent<RectTransform>().anchoredPosition = tempPos;
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Marks the ninja dead, removes its body collider and starts the death effect and name fade.
	/// For the player it also parks the multi-kill banner and shows the game-over text. The death
	/// effect later either hands the player to GameManager's dead scene or despawns an AI ninja.
	/// </summary>
	public void die(Vector3 killerPosition){
		isDead = true;
		movementSpeed = 0;
		rgbd.velocity = Vector3.zero;
		bodyCollider.enabled = false;
		bodyCollider.gameObject.SetActive(false);

		StartCoroutine(dieEffectCourutine(killerPosition));
		fadePlayerName(true, 1f);
		if(pController != null){
			if(multiKillCoroutine != null){
				StopCoroutine(multiKillCoroutine);
			}

			// Set multikill height
			tempPos = GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition;
			tempPos.y = 120;
			GameManager.Instance.multiKill.GetComponent<RectTransform>().anchoredPosition = tempPos;
			GameManager.Instance.multiKill2.GetComponent<RectTransform>().anchoredPosition = tempPos;

			StartCoroutine(gameOverTextAnim());
		}
	}

	/// <summary>
	/// Picks the orientation's game-over banner and raises it from y = -150 in steps of 20: 41
	/// steps to 660 in landscape, 75 to 1350 in portrait. After 1 s it fades 0.01 per step, about
	/// 100 steps, then hides.
	/// </summary>
	IEnumerator gameOverTextAnim(){
		if(GameManager.Instance.orientationType == GameManager.OrientationType.LANDSCAPE){
			tempGameOver = GameManager.Instance.gameOverText;
			destinationYValue = 660;
		}
		else if(GameManager.Instance.orientationType == GameManager.OrientationType.PORTRAIT){
			tempGameOver = GameManager.Instance.gameOverText2;
			destinationYValue = 1350;
		}

		gameOverRect = tempGameOver.GetComponent<RectTransform>();
		gameOverImage = tempGameOver.transform.GetChild(0).GetComponent<Image>();
		gameOverText = tempGameOver.transform.GetChild(1).GetComponent<Text>();

		tempGameOverPos = gameOverRect.anchoredPosition;
		tempGameOverPos.y = -150;
		gameOverRect.anchoredPosition = tempGameOverPos;

		tempGameOverImageColor = gameOverImage.color;
		tempGameOverImageColor.a = 1f;
		gameOverImage.color = tempGameOverImageColor;

		tempGameOverTextColor = gameOverText.color;
		tempGameOverTextColor.a = 1f;
		gameOverText.color = tempGameOverTextColor;

		tempGameOver.SetActive(true);

		while(gameOverRect.anchoredPosition.y < destinationYValue){
			tempGameOverPos.y += 20f;
			gameOverRect.anchoredPosition = tempGameOverPos;
			yield return new WaitForSeconds(0.01f);
		}
		
		tempGameOverPos.y = destinationYValue;
		gameOverRect.anchoredPosition = tempGameOverPos;

		yield return new WaitForSeconds(1f);

		while(tempGameOverTextColor.a > 0){
			tempGameOverTextColor.a -= 0.01f;
			tempGameOverImageColor.a -= 0.01f;
			gameOverText.color = tempGameOverTextColor;
			gameOverImage.color = tempGameOverImageColor;
			yield return new WaitForSeconds(0.01f);
		}
		
		tempGameOver.SetActive(false);
	}

	/// <summary>
	/// Repeated hits add their times together; speed stays at half of initialMoveSpeed until Update
	/// drains the total.
	/// </summary>
	public void slowdown(float time){
		slowdownTimer += time;
		movementSpeed = GameManager.Instance.initialMoveSpeed/2;
		isSlow = true;
		bodyAnimation.Skeleton.SetColor(slowdownColor);
	}

	/// <summary>
	/// Points the effect sprite along the direction from the killer. Angle measures
	/// counter-clockwise from +x; a cross product with a negative z means the direction points
	/// down, giving 360 - angle. Adding 270 and wrapping turns (1, 0) into 270 and (0, -1) into
	/// 180.
	/// </summary>
	IEnumerator dieEffectCourutine(Vector3 killerPosition){
		tempDieEffectDirection = transform.position - killerPosition;

		// Angle Calculation
		dieEffectCross = Vector3.Cross(new Vector2(1, 0), tempDieEffectDirection);
		dieEffectAngle = Vector2.Angle(new Vector2(1, 0), tempDieEffectDirection);
		if(dieEffectCross.z < 0){
			dieEffectAngle = 360 - dieEffectAngle;
		}
		dieEffectAngle += 270;
		if(dieEffectAngle > 360){
			dieEffectAngle -= 360;
		}
		if(dieEffectSprite.transform.rotation.z != dieEffectAngle){
			dieEffectSprite.transform.rotation = Quaternion.Euler(0, 0, dieEffectAngle);
		}

		// The sprite is moved 2 units further along the killer-to-victim direction.
		dieEffectSprite.transform.position += tempDieEffectDirection.normalized * 2f;

		tempDieEffectColor = dieEffectSprite.color;
		tempDieEffectColor.a = 1f;
		dieEffectSprite.color = tempDieEffectColor;
		dieEffectSprite.gameObject.SetActive(true);

		// The player sees the effect for 1 s before it fades; AI effects fade at once, 0.05 every
		// 0.03 s, about 20 steps.
		if(pController != null){
			yield return new WaitForSeconds(1f);
		}

		while(tempDieEffectColor.a > 0){
			tempDieEffectColor.a -= 0.05f;
			yield return new WaitForSeconds(0.03f);
			dieEffectSprite.color = tempDieEffectColor;
		}
		dieEffectSprite.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.1f);

		if(pController != null){
			StartCoroutine(GameManager.Instance.getDeadSceneCourutine());
		}else{
			PoolManager.Instance.Despawn(gameObject);
		}
	}

	/// <summary>
	/// Fading out runs a coroutine. Otherwise the saved nameColor is restored at once.
	/// </summary>
	void fadePlayerName(bool fadeOut, float time){
		if(fadeOut){
			StartCoroutine(fadeOutCourutine(time));
		}
		else{
			playerName.color = nameColor;
		}
	}

	/// <summary>
	/// Starts from opaque black and lowers alpha by the frame time each pass, so alpha nears zero
	/// as time runs out; with time = 1, that is after about one second.
	/// </summary>
	IEnumerator fadeOutCourutine(float time){
		tempNameColor = Color.black;
		while(time > 0){
			time -= Time.deltaTime;
			tempNameColor.a -= Time.deltaTime;
			playerName.color = tempNameColor;
			yield return new WaitForSeconds(Time.deltaTime);
		}
	}

	/// <summary>
	/// Spawns 1 + score / 200 pieces (integer), or 8 above 1200; a score of 450 gives 3. baseDegree
	/// is integer division, so 3 pieces give 100 / 4 = 25. Piece i turns divideDirection by 25 * i
	/// with alternating sign: 0, -25, +50 degrees. Each piece is pushed with a force 400 times
	/// 1.5–2 along its turned direction.
	/// </summary>
	public void divideIntoPieces(Vector3 divideDirection){
		if(score > 1200){
			numberOfPieces = 8;
		}else{
			numberOfPieces = 1 + score/200;
		}
		pieceList = null;
		pieceList = new GameObject[numberOfPieces];

		baseDegree = 100/(numberOfPieces + 1);
		for (int i = 0; i < numberOfPieces; i++){
			pieceList[i] = PoolManager.Instance.Spawn("Piece", new Vector2(transform.position.x, transform.position.y), Quaternion.identity);
			degree = baseDegree * i;
			pieceList[i].transform.GetComponent<SpriteRenderer>().color = ninjaColor;
			dragPositionVector = divideDirection;
			dragPositionVector = Quaternion.Euler(0, 0, degree * Mathf.Pow(-1, i)) * dragPositionVector;
			pieceList[i].GetComponent<Rigidbody2D>().AddForce(dragPositionVector * 400 * UnityEngine.Random.Range(1.5f, 2.0f));
		}
	}

	/// <summary>
	/// Handles the mode-change event for AI ninjas. It flags the next enable as an initial spawn
	/// and picks a new name. In TEAM mode an odd ninjaId goes to team 1 and an even one to team 2;
	/// other modes get a new random skin. It then despawns itself so the next OnEnable applies the
	/// new mode.
	/// </summary>
	void ChangedGameMode(){
		changedGameType = true;
		SetRandomName();
		if(GameManager.Instance.gameMode == GameManager.GameMode.TEAM){
			if(ninjaId % 2 == 1){
				teamId = 1;
			}else{
				teamId = 2;
			}
		}else{
			SetRandomSkin();
		}
		PoolManager.Instance.Despawn(gameObject);
	}
}
