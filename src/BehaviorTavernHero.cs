/*
 * Drives one tavern hero around two floor levels, left and right, which differ in height and draw
 * depth. Heroes wait in numbered slots, idle, sometimes pray, or follow commands to queue, be
 * served or leave. InitializeSlots must create the shared static slot table before any Setup call,
 * because claiming a slot indexes into it. Setup then places the hero, and Update runs a per-frame
 * state machine from there. A move to the other side takes three legs: walk to this side's
 * crossing point, a Moving leg across, then a walk to the stored destination.
 */
using UnityEngine;
using System.Collections;
using Extensions;

public class BehaviorTavernHero : MonoBehaviour {

  public enum Side { Left = 0, Right = 1 };
  public enum Phase { Arrive = 0, Seat = 1, Leave = 2 };
  enum HeroState { Idle = 0, WalkToSlot = 1, WalkBack = 2, Moving = 3, Praying = 4, Done = 5 }

  private CharacterHero m_Stats;
  private BehaviorMove m_Move;
  private tk2dSprite m_Sprite;

  // Behavior state
  private Phase m_BehaviorState;
  /// <summary>
  /// Frame-level movement or animation state, separate from the broader phase in m_BehaviorState.
  /// </summary>
  private HeroState m_eState;

  // Movement targets
  private float m_fWander;
  /// <summary>
  /// Stores the destination of a pending move so it can be resumed after the hero crosses to the
  /// other side.
  /// </summary>
  private float m_fCrossingX;

  // Directionality
  private Side m_FacingStartState;
  private Side m_FacingEndState;

  // Pause timer
  private Timer m_PauseTimer;
  private Timer m_StateTimer;

  /// <summary>
  /// Each hero index adds 3 depth units, so hero 2 sits 6 units behind hero 0 and overlapping
  /// sprites sort consistently.
  /// </summary>
  private float m_fDepthOffset;

  // Depth
  private readonly float k_fMovingDepth = 250f;
  private readonly float k_fRightDepth = 350f;

  // Heights of the two sides
  private readonly float k_fLeftHeight = 83f;
  private readonly float k_fRightHeight = 149f;

  // Slot positioning
  private readonly float k_fLeftPosition = 50f;
  private readonly float k_fSlotSpacing = 42f;

  // Queue positions
  private readonly float k_fQueuePosition2 = 100f;
  private readonly float k_fQueuePosition1 = 120f;
  private readonly float k_fQueuePosition0 = 140f;

  // Crossing points between the sides
  private readonly float k_fRightCrossingX = 224f;
  private readonly float k_fLeftCrossingX = 291f;

  // Walking speeds.
  private readonly float k_fWalkMoveSpeed = 40f;
  private readonly float k_fMoveSpeedAway = 90f;

  // Pause lengths
  private readonly float k_fDefaultPauseDelay = Globals.Quarter;
  private readonly float k_fIdlePauseDelay = Globals.Half;
  private readonly float k_MinimumIdlePauseLength = 3f;
  private readonly float k_MaximumIdlePauseLength = 8f;
  /// <summary>
  /// Three and a half pray toggles of half a beat each, giving the length of one prayer.
  /// </summary>
  private readonly float k_fPrayLength = k_fPrayPauseDelay * 3.5f;

  public static readonly float LeftSeatX = 150f;
  public static readonly float ServiceX = 304f;
  public static readonly float ServeX = 188f;

  private static readonly int TAVERN_HERO_COUNT = 6;
  private static readonly float k_fPrayPauseDelay = Globals.Half;
  /// <summary>
  /// Slot table indexed by [side, slot]. A non-null entry means that hero holds that waiting slot
  /// on that side.
  /// </summary>
  private static BehaviorTavernHero[,] m_arrHeroes = null;

  /// <summary>
  /// Called by tavern object when hero should enter tavern. Sets up components, timers and position.
  /// </summary>
  /// <param name='heroIndex'>
  /// Hero index.
  /// </param>
  /// <param name='startState'>
  /// Start phase.
  /// </param>
  /// <param name='leftSide'>
  /// Whether the hero starts on the left side.
  /// </param>
  public void Setup(int heroIndex, BehaviorTavernHero.Phase startState, bool leftSide = true) {
    m_Stats = GetComponent<CharacterHero>();
    m_Sprite = GetComponent<tk2dSprite>();
    m_Move = GetComponent<BehaviorMove>();

    // Behavior timers
    m_PauseTimer = new Timer(Timer.eTimerModes.Toggle, k_fDefaultPauseDelay, false);
    m_StateTimer = new Timer(Timer.eTimerModes.Once, 1f, false);

    // The offset is applied to z here and again on every frame in Update.
    m_fDepthOffset = 3f * heroIndex;

    // Starting side
    m_FacingStartState = leftSide ? BehaviorTavernHero.Side.Left : BehaviorTavernHero.Side.Right;
    m_BehaviorState = startState;

    if (m_BehaviorState == BehaviorTavernHero.Phase.Arrive) {
      // The slot must be claimed first because GetWaitingPosition derives x from the claimed slot
      // index.
      ClaimRandomSlot();
      GeneralExtensions.SetLocalPosition(this, GetWaitingPosition(),
        m_FacingStartState == BehaviorTavernHero.Side.Left ? k_fLeftHeight : k_fRightHeight,
        m_FacingStartState == BehaviorTavernHero.Side.Left ? LeftSeatX + m_fDepthOffset : k_fRightDepth + m_fDepthOffset);
      if (RandomUtil.RollChance(0.5f)) {
        // ClaimRandomSlot never picks the current slot, so this always walks the hero to a
        // different slot.
        WalkToRandomSlot();
      } else {
        EnterIdleState();
      }
    } else {
      // Heroes not in the Arrive phase start at the service x with no slot claimed.
      GeneralExtensions.SetLocalPosition(this, ServiceX,
        m_FacingStartState == BehaviorTavernHero.Side.Left ? k_fLeftHeight : k_fRightHeight,
        m_FacingStartState == BehaviorTavernHero.Side.Left ? LeftSeatX + m_fDepthOffset : k_fRightDepth + m_fDepthOffset);
      EnterIdleState();
    }
  }

  void Update() {

    float fZPosition = 0f;
    // The crossing leg uses a fixed middle depth between the left (150) and right (350) depths.
    if (m_eState == HeroState.Moving) {
      fZPosition = k_fMovingDepth;
    } else {
      switch (m_FacingStartState) {
      case BehaviorTavernHero.Side.Left:
        fZPosition = LeftSeatX;
        break;
      case BehaviorTavernHero.Side.Right:
        fZPosition = k_fRightDepth;
        break;
      }
    }

    GeneralExtensions.SetLocalZ(this, fZPosition + m_fDepthOffset);
    // 100 - imposes a reverse sorting for the speech bubbles.
    GeneralExtensions.SetLocalZ(m_Stats.v_SpeechBubble, 100f - GeneralExtensions.GetLocalPosition(this).z);

    switch (m_eState) {
    case HeroState.Idle:
      // The pause timer runs in toggle mode, so IsForward alternates and the two frames flip back
      // and forth as a simple animation.
      if (m_PauseTimer.IsForward()) {
        m_Stats.PlayFrame(Character.eAnimationFrames.Idle2, false);
      } else {
        m_Stats.PlayFrame(Character.eAnimationFrames.Idle1, false);
      }

      // After idling, wander to another slot
      if (m_StateTimer.IsComplete()) {
        WalkToRandomSlot();
      }
      break;

    case HeroState.Praying:
      if (m_PauseTimer.IsForward()) {
        m_Stats.PlayFrame(Character.eAnimationFrames.Pray, false);
      } else {
        m_Stats.PlayFrame(Character.eAnimationFrames.Idle1, false);
      }
      // After praying, go back to idling
      if (m_StateTimer.IsComplete()) {
        EnterIdleState();
      }
      break;

    case HeroState.WalkToSlot:
      if (m_PauseTimer.IsForward()) {
        m_Stats.PlayFrame(Character.eAnimationFrames.Walking, false);
      } else {
        m_Stats.PlayFrame(Character.eAnimationFrames.Idle1, false);
      }

      // Finishing walking
      if (!m_Move.IsMoving()) {
        switch (m_BehaviorState) {
        case BehaviorTavernHero.Phase.Arrive:
          if (RandomUtil.RollChance(0.3f)) {
            EnterPrayState();
          } else {
            EnterIdleState();
          }
          break;
        case BehaviorTavernHero.Phase.Seat:
          m_Stats.PlayFrame(Character.eAnimationFrames.Idle1, false);
          m_eState = HeroState.Done;
          break;
        case BehaviorTavernHero.Phase.Leave:
          EnterIdleState();
          break;
        }
      }
      break;

    case HeroState.WalkBack:
      if (m_PauseTimer.IsForward()) {
        m_Stats.PlayFrame(Character.eAnimationFrames.Walking, false);
      } else {
        m_Stats.PlayFrame(Character.eAnimationFrames.Idle1, false);
      }
      // The hero has reached its own side's crossing point and now walks to the other side's
      // crossing point. From the left side that means 291 then 224; from the right side, 224 then
      // 291.
      if (!m_Move.IsMoving()) {
        m_eState = HeroState.Moving;
        switch (m_FacingStartState) {
        case BehaviorTavernHero.Side.Left:
          m_Move.MoveAtSpeed(k_fRightCrossingX, GetMoveSpeed());
          break;
        case BehaviorTavernHero.Side.Right:
          m_Move.MoveAtSpeed(k_fLeftCrossingX, GetMoveSpeed());
          break;
        }
      }
      break;
    case HeroState.Moving:
      if (m_PauseTimer.IsForward()) {
        m_Stats.PlayFrame(Character.eAnimationFrames.Walking, false);
      } else {
        m_Stats.PlayFrame(Character.eAnimationFrames.Idle1, false);
      }

      switch (m_FacingStartState) {
      case BehaviorTavernHero.Side.Left:
        // Height is interpolated by move progress, for example from 83 to 149 when crossing from
        // the left. At progress 0.5 that gives 116.
        GeneralExtensions.SetLocalY(this, Mathf.Lerp(k_fLeftHeight, k_fRightHeight, m_Move.GetProgress()));
        break;
      case BehaviorTavernHero.Side.Right:
        GeneralExtensions.SetLocalY(this, Mathf.Lerp(k_fRightHeight, k_fLeftHeight, m_Move.GetProgress()));
        break;
      }

      // Crossed over - continue to the destination on the new side
      if (!m_Move.IsMoving()) {
        // Switching sides before calling MoveTo makes the start and end sides equal, so MoveTo
        // takes the direct WalkToSlot path to m_fWander.
        m_FacingStartState = m_FacingEndState;
        MoveTo(m_fWander, m_FacingStartState);
      }
      break;
    }
  }

  private void EnterIdleState() {
    m_eState = HeroState.Idle;
    // Idle toggles every half beat, more slowly than the quarter-beat walking toggle.
    m_PauseTimer.Play(k_fIdlePauseDelay, 0f);

    if (m_BehaviorState == Phase.Arrive) {
      // Picks a random idle length between 3 and 8 before the next wander.
      m_StateTimer.Play(RandomUtil.Range(k_MinimumIdlePauseLength, k_MaximumIdlePauseLength), 0f);
    } else {
      m_StateTimer.Stop();
    }

  }

  private void EnterPrayState() {
    m_eState = HeroState.Praying;
    m_PauseTimer.Play(k_fPrayPauseDelay, 0f);
    m_StateTimer.Play(k_fPrayLength, 0f);
  }

  private void WalkToRandomSlot() {
    ClaimRandomSlot();
    MoveTo(GetWaitingPosition(), m_FacingStartState);
  }

  /// <summary>
  /// Queue slot 0 is the farthest right (140) and slot 2 the farthest left (100). Any other
  /// position leaves the hero where it is but still switches the phase to Seat.
  /// </summary>
  public void SetQueuePosition(int position) {
    switch (position) {
    case 0:
      MoveTo(k_fQueuePosition0, BehaviorTavernHero.Side.Left);
      break;
    case 1:
      MoveTo(k_fQueuePosition1, BehaviorTavernHero.Side.Left);
      break;
    case 2:
      MoveTo(k_fQueuePosition2, BehaviorTavernHero.Side.Left);
      break;
    }
    // The Seat phase makes the hero enter Done when the walk ends, which IsDone reports to the
    // caller.
    m_BehaviorState = BehaviorTavernHero.Phase.Seat;
  }

  public void StartServing() {
    MoveTo(ServeX, BehaviorTavernHero.Side.Right);
    m_BehaviorState = BehaviorTavernHero.Phase.Seat;
  }

  /// <summary>
  /// This is the common entry for every walk. When the side changes, the hero first heads for its
  /// own side's crossing point and enters WalkBack; Update then chains the remaining legs.
  /// </summary>
  public void MoveTo(float destinationX, BehaviorTavernHero.Side newSide) {
    m_fWander = destinationX;
    m_FacingEndState = newSide;

    // Restarts the walking animation toggle at the quarter-beat rate.
    m_PauseTimer.Play(k_fDefaultPauseDelay, 0f);

    if (m_FacingStartState != m_FacingEndState) {
      switch (m_FacingStartState) {
      case BehaviorTavernHero.Side.Left:
        m_fCrossingX = k_fLeftCrossingX;
        break;
      case BehaviorTavernHero.Side.Right:
        m_fCrossingX = k_fRightCrossingX;
        break;
      }
      m_eState = HeroState.WalkBack;
      m_Move.MoveAtSpeed(m_fCrossingX, GetMoveSpeed());
    } else {
      m_eState = HeroState.WalkToSlot;
      m_Move.MoveAtSpeed(m_fWander, GetMoveSpeed());
    }
  }

  public void FaceRight() {
    m_Sprite.FlipX(false);
  }

  public void ShowSpeechBubble() {
    m_Stats.v_SpeechBubble.PlayTavernIdle();
  }

  public void HideSpeechBubble() {
    m_Stats.v_SpeechBubble.StartHiding();
  }

  public void AdvanceSpeechBubble() {
    m_Stats.v_SpeechBubble.PlayTavernRejected();
  }

  public void ResetSpeechBubble() {
    m_Stats.v_SpeechBubble.StartHiding();
  }

  public bool IsBubbleVisible() {
    return m_Stats.v_SpeechBubble.IsVisible();
  }

  public bool IsDone() {
    return m_eState == HeroState.Done;
  }

  public bool IsWalking() {
    // Covers all three legs of a move, so the result stays true until the final walk ends.
    return m_eState == HeroState.WalkToSlot || m_eState == HeroState.Moving || m_eState == HeroState.WalkBack;
  }

  private float GetMoveSpeed() {
    // Leaving heroes move at 90 instead of 40.
    if (m_BehaviorState == BehaviorTavernHero.Phase.Leave) {
      return k_fMoveSpeedAway;
    }
    return k_fWalkMoveSpeed;
  }

  public static void InitializeSlots() {
    m_arrHeroes = new BehaviorTavernHero[2, TAVERN_HERO_COUNT];
  }

  public static void ResetSlots() {
    m_arrHeroes = null;
  }

  /// <summary>
  /// Searches only the row of the current side, returning -1 if this hero holds no slot there.
  /// </summary>
  private int GetHeroIndex() {
    for (int i = 0; i < TAVERN_HERO_COUNT; i++) {
      if (this == m_arrHeroes[(int)m_FacingStartState, i]) {
        return i;
      }
    }
    return -1;
  }

  private void ClaimRandomSlot() {
    int currentIndex = GetHeroIndex();

    // The old slot is freed before the draw, but the loop below still rejects the old index so the
    // hero always moves.
    if (currentIndex >= 0) {
      m_arrHeroes[(int)m_FacingStartState, currentIndex] = null;
    }

    int newIndex = -1;
    do {
      newIndex = RandomUtil.RandomIntInRange(0, TAVERN_HERO_COUNT);
    } while (newIndex == currentIndex || m_arrHeroes[(int)m_FacingStartState, newIndex] != null);

    // The claim is recorded in the current side's row.
    m_arrHeroes[(int)m_FacingStartState, newIndex] = this;
  }

  private float GetWaitingPosition() {
    float fHeroIndex = GetHeroIndex();
    // Slot index times 42 plus 50; for example, slot 3 gives 50 + 126 = 176.
    return k_fLeftPosition + (fHeroIndex * k_fSlotSpacing);
  }
}
