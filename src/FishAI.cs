/*
 * Abstract base behaviour for a fish: once InitAI has set isStart, each Update drains hunger and
 * happiness on hour-based timers, shows a feeder bubble while hunger is at or below half of max,
 * and calls the subclass's SearchForFood after a short delay following a meal. A nested AI object
 * chooses and runs actions, and ChangePosition, CheckBirdHouse and the food and tween listeners
 * hand control back to it. The fish house hides the fish and starts timerFishHouse, whose
 * completion handler calls OutFromFishHouse, which reactivates the fish and sends it swimming
 * again.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
using manager;
using data;
using System;
using animation;

public abstract class FishAI : MonoBehaviour
{
	public static readonly float EAT_TIMER_SECONDS = 1.5f;
	public static readonly float EAT_VALUE = 15.0f;
	
	public static readonly float FLIP_TWEEN_TIME = 0.05f;
	public static readonly float FLIP_TWEEN_TIME_BACK = 0.3f;

	/// <summary>
	/// Minimum seconds after a meal before SearchForFood runs again; eatDelayCounter starts at this
	/// value but must exceed it, so the first search waits one frame of accumulation.
	/// </summary>
	public static readonly float EAT_DELAY_SECONDS = 0.3f;

	public static readonly float HUNGER_DECREASE_COUNT = 1.0f;
	/// <summary>
	/// hungerSpeed is in hours and becomes seconds per point lost, e.g. 2 gives 7200; it is read
	/// only once, when the static fields of FishAI are initialised, so later config changes have no
	/// effect.
	/// </summary>
	public static readonly float HUNGER_DECREASE_SECONDS = DataManager.GetInstanse().userData.configData.hungerSpeed * 60 * 60;

	public static readonly float HAPPY_DECREASE_COUNT = 1.0f;
	/// <summary>
	/// Same conversion for happiness: happySpeed hours times 3600 gives the seconds between
	/// one-point drops.
	/// </summary>
	public static readonly float HAPPY_DECREASE_DECONDS = DataManager.GetInstanse().userData.configData.happySpeed * 60 * 60;

	public static readonly int FINGER_TIMER_SECONDS = 4;

    //some of the properties must be accessed globally.
    //the rest are mutual behaviors. they'll be defined in this base class
	public GameScene gameScene = null;
	/// <summary>
	/// Strategy object that runs actions; it is called from ChangePosition, CheckBirdHouse,
	/// OnMouseDown and the fish-house listener.
	/// </summary>
	public AI ai { get; set; }

	public creature.SpineBird spineBird { get; set; }
    protected Collider birdCollider { get; set; }

	public bool canDoAction { get; set; }
    public bool inFishHouse { get; set; }
    public float playerAnimTimeScale { get; set; }
    public GameObject hungerBubble { get; set; }

    public ParticleSystem bubbleParticles { get; set; }

    /// <summary>
    /// Makes sure an exception caught in Update is sent to the server only once per fish, while
    /// every exception still reaches the Unity log.
    /// </summary>
    protected bool isLogSent = false;
    
    /// <summary>
    /// Set by InitAI; until then, Update and ShowHungerBuble return at once.
    /// </summary>
    protected bool isStart = false;
    /// <summary>
    /// While true, OnMouseUp skips the happiness refill; the two free-complete listeners clear it.
    /// </summary>
    protected bool blockTouch = false;
    
	public float halfSizeY;
    /// <summary>
    /// Both step counters add up deltaTime and reset to zero at their threshold, discarding any
    /// overshoot.
    /// </summary>
    protected float hungerDecreaseTimeStep = 0;
    protected float happyDecreaseTimeStep = 0;

    /// <summary>
    /// Offset above the fish's position where the bubble sits; it stays zero until a bubble exists
    /// and UpdateHungerBubbleHeight runs.
    /// </summary>
    protected float height = 0;
    protected float eatDelayCounter = EAT_DELAY_SECONDS;

    protected float specieSpeed = 0;
    protected util.Timer timerFishHouse;

    /// <summary>
    /// Food the fish is heading for; OnSwimToFoodComplete reads it and always clears it.
    /// </summary>
    protected FoodItem toHuntedFood;
	/// <summary>
	/// Per-fish action logic: subclasses decide which action comes next and how it is carried out,
	/// and InitFish must be called before Start or the listener can reach fishAI.
	/// </summary>
	public abstract class AI
	{
		public enum Action { 
			ACTION_FREE = 0, 
			ACTION_SWIM = 1, 
			ACTION_GOINTO_FISHHOUSE = 2, 
			ACTION_FINGER = 3}

		public Action currentAction;

		protected FishAI fishAI = null;

		public Vector2 newPos = new Vector2();
		protected Vector2 newSwimCoords = new Vector2();

		public abstract Action GetRandomAction();
		public abstract void DoAction(Action newAction);

		public void InitFish(FishAI fishAI)
		{
			this.fishAI = fishAI;
		}

		public void Start()
		{
			fishAI.canDoAction = true;
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// Used as a key-frame listener at the end of the stand animation: it clears the
		/// interacting item, then picks and runs a random action, so actions follow one another.
		/// </summary>
		public void AnimStandEndListaner(AnimationController pActor, AnimationController.KeyFrame listenerKeyFrame)
		{
			fishAI.spineBird.interactingItem = null;

			Action newAction = GetRandomAction();

			DoAction(newAction);				
		}
	}

	/// <summary>
	/// Reusable tables filled by Hash; each call clears its table, so a returned table holds only
	/// the latest arguments.
	/// </summary>
	protected System.Collections.Hashtable ScaleToHash = new System.Collections.Hashtable(4);
	protected System.Collections.Hashtable MoveToHash = new System.Collections.Hashtable(6);
	protected System.Collections.Hashtable RotateToHash = new System.Collections.Hashtable(3);
	
    /// <summary>
    /// Hash the specified hashTable and args.
    /// </summary>
    /// <param name="hashTable">Hash table.</param>
    /// <param name="args">Arguments.</param>
    /// 
	public System.Collections.Hashtable Hash(System.Collections.Hashtable hashTable, params object[] args)
 	{
	    // An odd argument count logs an error and returns null without touching the table.
	    if(args.Length%2 != 0)
	    {
	       UnityEngine.Debug.LogError("Tween Error in BirdAI: Hash requires an even number of arguments!");
	       return null;
	   }
	   else
	   {
	                // Keys are lower-cased and added with Add, so repeated keys, or keys differing
	                // only in case such as "Time" and "time", throw ArgumentException.
	                hashTable.Clear();
	       for(int i = 0; i <args.Length - 1; i = i + 2)
	       {
	           // Boxed int and double values are stored as float, e.g. ("time", 2) stores 2f and
	           // ("x", 0.5) stores 0.5f; any other type, including float, is stored as given.
	           if(args[i + 1].GetType() == typeof(int))
	           {
	               int iArg = (int)args[i + 1];
	               float f = iArg;
	               hashTable.Add(args[i].ToString().ToLower(), f);
	               
	           }
	           else if(args[i + 1].GetType() == typeof(double))
   	           {
	               double dArg = (double)args[i + 1];
	               float f = (float)dArg;
	               hashTable.Add(args[i].ToString().ToLower(), f);
	               
	           }
               else
	           {
	               hashTable.Add(args[i].ToString().ToLower(), args[i + 1]);
	           }
	       }
	   }
	    return hashTable;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    /// 
    public virtual void Start()
    {
		
    }

    /// <summary>
    /// Inits the AI from data
    /// </summary>
    /// 

    public virtual void InitAI()
    {
        // Int Random.Range excludes the maximum, so the first stay lasts 4 to 7 seconds.
        timerFishHouse = new util.Timer(UnityEngine.Random.Range(4, 8), false, false);
        timerFishHouse.completeTimerHandler += OutFromFishHouse;

        inFishHouse = false;

        isStart = true;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    /// 
    /// 
    public virtual void Update()
    {
        if (!isStart)
            return;

        try
        {
            // With maxValue 100, hunger 50 shows the bubble and 50.5 hides it; the goal is
            // reported only when an active bubble is hidden.
            if (spineBird.birdData.hunger <= spineBird.birdData.maxValue * 0.5f)
            {
                ShowHungerBuble();
            }
            else if (spineBird.birdData.hunger > spineBird.birdData.maxValue * 0.5f
            && hungerBubble != null && hungerBubble.activeSelf == true)
            {
                hungerBubble.SetActive(false);
                GoalManager.getInstance().HandleGoal(15);
            }
            
            // Only one point is removed per frame, even if deltaTime covers several intervals, and
            // hunger is clamped at 0.
            if ((hungerDecreaseTimeStep += Time.deltaTime) >= FishAI.HUNGER_DECREASE_SECONDS)
            {
                hungerDecreaseTimeStep = 0;

                spineBird.birdData.hunger -= FishAI.HUNGER_DECREASE_COUNT;
                if (spineBird.birdData.hunger < 0)
                    spineBird.birdData.hunger = 0;
            }

            if ((happyDecreaseTimeStep += Time.deltaTime) >= FishAI.HAPPY_DECREASE_DECONDS)
            {
                happyDecreaseTimeStep = 0;
                spineBird.birdData.happy -= FishAI.HAPPY_DECREASE_COUNT;
                if (spineBird.birdData.happy < 0)
                    spineBird.birdData.happy = 0;
            }

            // Searches only when the post-meal delay has passed, the fish is not full and it is
            // outside the house; in every other case the delay counter keeps growing.
            if ((eatDelayCounter > EAT_DELAY_SECONDS) && spineBird.birdData.hunger < spineBird.birdData.maxValue && !inFishHouse)
                SearchForFood();
            else
                eatDelayCounter += Time.deltaTime;
        }
        catch (Exception ex)
        {
            if (!isLogSent)
            {
                HttpClientManager.getInstance().SendLog(ex);
                isLogSent = true;
            }
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// The bubble is instantiated with no parent, so it must be destroyed separately from the fish.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (hungerBubble != null)
        {
            Destroy(hungerBubble);
        }

        Dispose();
    }

    /// <summary>
    /// Destroy this instance.
    /// </summary>
    public void Dispose()
    {
        // The timer is taken off the scene's update list only when gameScene is set, because
        // adding and removing both go through it.
        if (gameScene != null)
        {
            ai.Dispose();

            if (timerFishHouse != null)
            {
                gameScene.RemoveUpdateable(timerFishHouse);
            }
        }
    }

    public void ShowHungerBuble()
    {
        // No bubble is shown for a fish whose own renderer is disabled.
        if (!isStart || !gameObject.GetComponent<Renderer>().enabled)
            return;

        if (hungerBubble == null)
        {
            // The bubble is created lazily, only once, and its height is computed right after
            // creation; in item-edit mode it starts invisible.
            hungerBubble = Instantiate(Resources.Load("Prefabs/fishFeeder")) as GameObject;
            UpdateHungerBubbleHeight();
            hungerBubble.GetComponent<Renderer>().sortingOrder = 5;

            if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
                hungerBubble.GetComponent<Renderer>().enabled = false;
        }
        else if (!hungerBubble.activeSelf)
        {
            hungerBubble.SetActive(true);
        }

        // Repositioned on every call, i.e. every frame while hungry, so it follows the fish.
        hungerBubble.transform.position = new Vector3(transform.position.x, transform.position.y + height, transform.position.z);
    }

    public virtual void ChangeFishAge()
    {
        UpdateHungerBubbleHeight();
    }

    public void UpdateHungerBubbleHeight()
    {
        if (hungerBubble != null)
            height = GetComponent<Collider>().bounds.size.y / 2 + hungerBubble.GetComponent<Renderer>().bounds.size.y; ;
    }
		
	public void ChangePosition(){
		
		if (inFishHouse)
			CheckBirdHouse();
		else
		{
			ai.DoAction(AI.Action.ACTION_SWIM);
        }
	}

	public void OutFromFishHouse()
	{
		CheckBirdHouse();
	}
	
	/// <summary>
	/// Does nothing unless the fish is in the house; spineBird.interactingItem must still be set
	/// because it releases the fish. The timer is removed before swimming resumes so it stops
	/// ticking.
	/// </summary>
	public void CheckBirdHouse()
    {
        if (inFishHouse)
        {
            gameObject.SetActive(true);

            if (hungerBubble != null)
                hungerBubble.SetActive(true);
            
            gameScene.RemoveUpdateable(timerFishHouse);

            spineBird.interactingItem.ReleaseBird(this.gameObject);
            inFishHouse = false;
            ai.DoAction(AI.Action.ACTION_SWIM);
        }
	}
	
	/// <summary>
	/// Hides the fish and its bubble, then re-registers the timer, resets it, picks a new
	/// 4-to-7-second stay and starts it before handing the fish to the item.
	/// </summary>
	public void ScaleToFishHouse()
    {
		if (spineBird.interactingItem != null)
        {
            gameObject.SetActive(false);

            if (hungerBubble != null)
                hungerBubble.SetActive(false);

			gameScene.AddUpdateable(timerFishHouse);
			timerFishHouse.reset();
			timerFishHouse.seconds = UnityEngine.Random.Range(4, 8);
			timerFishHouse.start();

			spineBird.interactingItem.AcceptBird(this.gameObject);
        }
	}

	/// <summary>
	/// Kills the transform's tweens without completing them, then either enters the house or goes
	/// back to swimming if no item is set.
	/// </summary>
	private void SetPositionCompleteListenerFishHouse()
	{
		DOTween.Kill(transform, false);
		
		if (spineBird.interactingItem != null){
			inFishHouse = true;
			ScaleToFishHouse();
		}
		else {
			inFishHouse = false;
			ai.DoAction(AI.Action.ACTION_SWIM);
		}
	}

	/// <summary>
	/// The fish eats only if the food is still dropped or resting; marking it EATING makes this
	/// check fail for any later arrival. Hunger rises by 50 and is capped, e.g. max 100 and hunger
	/// 70 gives 100; the delay counter restarts; the food fades over 0.2 s and is then sent
	/// OnFadeToComplete.
	/// </summary>
	public void OnSwimToFoodComplete()
	{
		if (toHuntedFood != null)
		{
			//if food item still on map
			if (toHuntedFood.state == FoodItem.STATE_DROP || toHuntedFood.state == FoodItem.STATE_REST) {
				toHuntedFood.state = FoodItem.STATE_EATING;
				
				spineBird.birdData.hunger += 50f;
				if (spineBird.birdData.hunger > spineBird.birdData.maxValue){
					spineBird.birdData.hunger = spineBird.birdData.maxValue;
				}

				eatDelayCounter = 0;

                // The food is kept for the fade's end: toHuntedFood is cleared below.
                FoodItem eaten = toHuntedFood;
                eaten.GetComponent<Renderer>().material.DOFade(0, 0.2f).OnComplete(() =>
                {
                    eaten.gameObject.SendMessage("OnFadeToComplete");
                });
			}
		}
		// Runs even when the food was null or already taken, so the fish always moves on.
		ChangePosition();
		toHuntedFood = null;
	}
		
	/// <summary>
	/// Kills the transform's tweens and Invoke-scheduled calls, stops the bubble particles
	/// (AddBubbleParticles must have run), restores animation speed and re-enables touch and
	/// actions.
	/// </summary>
	protected virtual void PanicCompleteListenerFree()
	{
		DOTween.Kill(transform, false);
		CancelInvoke();
		
		bubbleParticles.Stop();
		spineBird.playerAnim.timeScale = 1;

		blockTouch = false;
		canDoAction = true;
	}
	
	/// <summary>
	/// Same reset as the panic listener, except that the bubble particles are left running.
	/// </summary>
	protected virtual void PositionCompleteListenerFree()
	{
		DOTween.Kill(transform, false);
		CancelInvoke();
		
		spineBird.playerAnim.timeScale = 1;
		
		blockTouch = false;
		canDoAction = true;
	}
		
	public void SetInteractingItem(item.ItemController interactingItem){
		spineBird.interactingItem = interactingItem;
	}

	public abstract void MakePanic(Vector2 fromPos);

    public abstract void SetPositionSwim(Vector2 newPosition, string actionCompleted, bool sweemFast);

    protected abstract void SearchForFood();

    public abstract void SwimToFood(FoodItem toHunted);

    public abstract float GetYForHatch();

    protected abstract float refreshTimeScale(float newX, float newY, float time);

    public void AddBubbleParticles()
    {
        GameObject fishBubblePs = Instantiate(Resources.Load("Prefabs/FishParticleSystem")) as GameObject;
        bubbleParticles = fishBubblePs.GetComponent<ParticleSystem>();
        bubbleParticles.playOnAwake = false;
        bubbleParticles.transform.parent = transform;
        // Collider bounds are in world space, so dividing by local scale puts the emitter half the
        // collider width from the origin along x whatever the fish's scale; birdCollider must be
        // set beforehand.
        bubbleParticles.transform.localPosition = new Vector3(-birdCollider.bounds.size.x / 2 / transform.localScale.x, 0, 0.01f / transform.localScale.z);
        bubbleParticles.GetComponent<Renderer>().sortingOrder = 4;

        if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_item)
            bubbleParticles.gameObject.SetActive(false);
    }

    public void FlyBirdsOffScreenCompleted()
    {
        this.stop();
    }
		
	public void stop()
	{
		spineBird.stop();
	}

	public void pauseAI()
	{
	}
		
    /// <summary>
    /// In bird-edit mode any open bird dialog is closed before this fish's dialog opens; in free
    /// mode a press starts the finger action.
    /// </summary>
    public virtual void OnMouseDown()
    {
        if (!InputController.GetInstance().AllowWorldTouch())
            return;

        if (GameScene.gameMode == GameScene.GameMode.game_mode_edit_bird)
        {
            if (this.gameScene.birdDialogScript.IsOpen == true || this.gameScene.friendsBirdDialogScript.IsOpen == true)
                DialogManager.GetInstance().HideBirdDialog();

			DialogManager.GetInstance().ShowBirdDialog(this);
        }
		else if (GameScene.gameMode == GameScene.GameMode.game_mode_free)
		{
			ai.DoAction(AI.Action.ACTION_FINGER);
		}
    }

    public virtual void OnMouseUp()
    {
        if (!InputController.GetInstance().AllowWorldTouch())
            return;

		if ((GameScene.gameMode == GameScene.GameMode.game_mode_free) && !blockTouch)
        {
			// Happiness is refilled only below 90 percent, e.g. max 100 and happy 89 refills,
			// while 90 does nothing.
			if (spineBird.birdData.happy < spineBird.birdData.maxValue * 0.9f){
				ActionManager.getInstanse().DoAction(ActionManager.Actions.ACTION_LOVE, spineBird.birdObject, true);
				spineBird.birdData.happy = spineBird.birdData.maxValue;
			}
            return;
        }
    }
}
