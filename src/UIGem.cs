/*
 * Drives one gem's view on the board: it listens for game events through EventController, turns
 * drags or two taps into TrySwapGemEvent requests, and plays the tweens for falling, refused
 * swaps, twinkles, hints and its own break. A touch runs through onTouchBegin, onTouchMove and
 * onTouchEnd in that order. inTransition and m_IgnoreRestOfTouch gate each step, so a move tween
 * and a gesture never drive the gem at once. A match or single-break event naming this gem's row
 * and column calls handleMatch, which fires doAction, plays the break animation, then sends
 * AnimationCompletedEvent and destroys the object. MainGameScreen.Instance.lastTouchedGem is the
 * selection that all gems share for tap-to-swap.
 */
using System;
using UnityEngine;

public class UIGem : MonoBehaviour, ITouchable, Listener, AwaitingNextPowerPhaseEventListener, FailSwapEventListener, MatchEventListener, MatchLGemRotatedEventListener, PowerCancelledEventListener, PowerFinishedEventListener, PowerProgressChangedEventListener, SingleGemBreakEventListener
{
    /// <summary>
    /// Colour pair that Start applies to the child named polySurface6 when this gem's type passes
    /// isMatch4Gem; the first entry whose type equals the gem's type wins.
    /// </summary>
    [Serializable]
    public class Match4Colors
    {
        public GemType type;
        public Color colorSpec;
        public Color colorRefl;

        public Match4Colors() :
            base() { }
    }

    public enum Trigger
    {
        Match = 0,
        Swap = 1
    }

    public float m_TouchScale = 1.5f;
    /// <summary>
    /// Drag length along the major axis, in world units after the conversion in onTouchMove, past
    /// which a drag stops being a preview.
    /// </summary>
    public float m_DistanceToMove = 80;
    /// <summary>
    /// Largest off-axis/on-axis ratio that still counts as a straight drag; a drag of 100 right and
    /// 50 up gives 0.5, under 0.8, so it may swap.
    /// </summary>
    public float m_MaxRatioErrorToSwap = 0.8f;

    public Trigger trigger;
    /// <summary>
    /// Selects which board effect doAction fires when this gem breaks.
    /// </summary>
    public Gem.Action action;

    [HideInInspector] public UITile assignedTile;
    [HideInInspector] public Material m_OriginalMaterial;
    public GameObject m_BombFXPrefab;
    [HideInInspector] public GameObject selectedEffect;

    public GemType type;

    /// <summary>
    /// Set on the first doAction call, so the special effect fires at most once per gem.
    /// </summary>
    protected bool m_ActionTaken;
    /// <summary>
    /// True from handleMatch onward; it blocks touches, twinkles, hints, refused-swap bounces and a
    /// second handleMatch.
    /// </summary>
    public bool isMatching = false;

    public Match4Colors[] handDefinedColors;


    /// <summary>
    /// Screen position where the accepted touch began; onTouchMove measures the drag from it.
    /// </summary>
    Vector2 m_StartTouch;
    /// <summary>
    /// Local rest position that drag previews offset from; neighbours keep their own copy while
    /// pulled by moveGem.
    /// </summary>
    Vector3 m_StartPostion;
    /// <summary>
    /// Local position restored when the touch ends.
    /// </summary>
    Vector3 m_OriginalPosition;
    int m_LastCount = -1;
    /// <summary>
    /// True while the hint scale tween runs; onTouchBegin refuses touches meanwhile.
    /// </summary>
    bool showingHint = false;

    /// <summary>
    /// Starts true, so move and end calls do nothing until onTouchBegin accepts a touch. It is set
    /// again when a touch ends, when transitionTo interrupts a drag, and when the gem starts
    /// matching.
    /// </summary>
    private bool m_IgnoreRestOfTouch = true;

    bool _selected = false;

    private static int s_Count = 0;

    /// <summary>
    /// Neighbour currently slid toward this gem during a drag; moveGem and onTouchEnd put it back
    /// at its m_StartPostion.
    /// </summary>
    UIGem other;

    public GemType Type
    {
        get { return type; }
    }

    /// <summary>
    /// The setter acts only on a real change, so onSelectChange sees each transition once.
    /// </summary>
    public bool selected
    {
        get { return _selected; }
        set
        {
            if (_selected != value)
            {
                _selected = value;
                onSelectChange(value);
            }
        }
    }

    private bool continiousBigTwinkle = false;

    MeshRenderer _myRenderer = null;
    /// <summary>
    /// Looks up the first MeshRenderer on this object or its children on first use and caches it.
    /// </summary>
    public MeshRenderer myRenderer 
    {
        get
        {
            if (_myRenderer == null)
            {
                _myRenderer = GetComponentInChildren<MeshRenderer>();
            }
            return _myRenderer;
        } 
    }

    /// <summary>
    /// Filled by onMatch or onSingleGemBreak just before handleMatch runs.
    /// </summary>
    [HideInInspector] public Match matchThatDestroyedThisGem;
    /// <summary>
    /// Passed to doMatchAnimation to pick the break animation.
    /// </summary>
    [HideInInspector] public GemBreakCause causeOfGemBreak;

    void Start()
    {
        EventController.register<MatchEvent>(this);
        EventController.register<AwaitingNextPowerPhaseEvent>(this);
        EventController.register<PowerFinishedEvent>(this);
        EventController.register<PowerCancelledEvent>(this);
        EventController.register<SingleGemBreakEvent>(this);
        EventController.register<PowerProgressChangedEvent>(this);
        EventController.register<MatchLGemRotatedEvent>(this);
        EventController.register<FailSwapEvent>(this);
        // For match-4 gems, tints the polySurface6 mesh; ren.material gives that renderer its own
        // material instance, so other gems keep their colours.
        if (type.isMatch4Gem() && handDefinedColors != null)
        {
            for (int i = 0; i < handDefinedColors.Length; i++)
            {
                if (handDefinedColors[i].type == type)
                {
                    Renderer ren = gameObject.FindChildByName("polySurface6").GetComponent<MeshRenderer>();
                    ren.material.SetColor("_SpecColor", handDefinedColors[i].colorSpec);
                    ren.material.SetColor("_ReflectColor", handDefinedColors[i].colorRefl);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Unregisters from every event. If this gem is the pending tap selection, the selection is
    /// cleared so lastTouchedGem is not left holding a destroyed gem.
    /// </summary>
    void OnDestroy()
    {
        EventController.unregisterAll(this);
        if (MainGameScreen.Instance != null && MainGameScreen.Instance.lastTouchedGem == this)
        {
            MainGameScreen.Instance.ClearBoardSelect();
        }
    }

    [HideInInspector] public bool inTransition = false;
    /// <summary>
    /// Target of the latest move tween; PlayRejectedMoveAnimationPart2 reads it as its return
    /// point.
    /// </summary>
    Vector3 m_TransitioningTo = new Vector3(-99999, -99999, -99999);
    /// <summary>
    /// Tweens the gem to a world position. If a move or drag is already running, the drag is ended,
    /// later touch input is ignored and the new tween starts from the current spot. Otherwise a
    /// target under one unit away in x/y is skipped, with no tween and no completion event.
    /// </summary>
    public void transitionTo(Vector3 targetPos, bool wasTappedSwap = false)
    {
        Vector3 currentlyAt = transform.position;

        if (inTransition)
        {
            onTouchEnd();
            m_IgnoreRestOfTouch = true;
        }
        else
        {
            Vector3 dr = currentlyAt - targetPos;
            dr.z = 0;
            if (dr.sqrMagnitude < 1)
            {
                return;
            }
        }

        // Duration grows with distance: 200 units at TransitionSpeed 0.5 gives 200/100*0.5 = 1 s.
        // Up to 0.25 s of random time is added below, which staggers gems moving together.
        float duration = (targetPos - currentlyAt).magnitude / 100 * MainGameScreen.Instance.frontendProperties.TransitionSpeed;
        inTransition = true;
        m_TransitioningTo = targetPos;


        // On completion TransitionComplete sends AnimationCompletedEvent and clears inTransition.
        LeanTween.move(gameObject, targetPos, duration + UnityEngine.Random.value * 0.25f).setEase(MainGameScreen.Instance.frontendProperties.gemFallingAnimation)
            .setOnComplete(() => { TransitionComplete(); })
            .setFrom(transform.position);
    }

    BoardPosition prevPosition = new BoardPosition();
    /// <summary>
    /// Starts at (-1, -1) until setNewHome assigns a cell.
    /// </summary>
    protected BoardPosition boardPosition = new BoardPosition(-1, -1);
    /// <summary>
    /// Each setter copies the old value into prevPosition before assigning.
    /// </summary>
    [HideInInspector] public int row { get { return boardPosition.row; } set { prevPosition.row = boardPosition.row; boardPosition.row = value; } }
    [HideInInspector] public int column { get { return boardPosition.column; } set { prevPosition.column = boardPosition.column; boardPosition.column = value; } }

    protected MainGameScreen Game
    {
        get
        {
            return MainGameScreen.Instance;
        }
    }

    /// <summary>
    /// Returns false while the game is inactive, while a power without allowSwap is running, when a
    /// required match would not form, while a hint shows, or while this gem is moving.
    /// </summary>
    bool canBeSwapped(Direction dir)
    {
        if (!Game.currentlyGameIsActive)
            return false;
        if (Game.currentlyPowerIsActive && !Game.currentlyActivePower.allowSwap)
            return false;
        if (Game.requiresMatch)
        {
            if (!Game.currentBoard.wouldCreateMatches(row, column, dir))
                return false;
        }
        if (Game.isShowingHint)
        {
            return false;
        }
        if (inTransition)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Orientation used by the RowOrColumn action: true explodes along Direction.Left, false along
    /// Direction.Up; onMatchLGemRotated updates it.
    /// </summary>
    bool isHorizontal = true;

    /// <summary>
    /// Set once a drag has sent its swap request, so onTouchEnd skips the tap-selection logic.
    /// </summary>
    bool alreadyApprovedOrRejected = false;

    public virtual void Update()
    {
        if (continiousBigTwinkle)
        {
            doContiniousBigTwinkle();
        }
    }

    /// <summary>
    /// Only the gem at the event's cell reacts. It turns by -90 degrees about z over 0.3 s, with
    /// the end angle snapped to a multiple of 90; for example 87.6 - 90 = -2.4 rounds to 0.
    /// </summary>
    public void onMatchLGemRotated(MatchLGemRotatedEvent e)
    {
        if (e.position.row != row || e.position.column != column)
        {
            return;
        }

        isHorizontal = e.isHorizontal;

        float finalAngle = gameObject.transform.localEulerAngles.z - 90;
        finalAngle = correctAngle(finalAngle);
        LeanTween.rotateLocal(gameObject, new Vector3(0, 0, finalAngle), 0.3f).setOnComplete(() =>
        {
            // Reapplies the exact snapped angle at the end, so tween rounding cannot leave a
            // fractional rotation.
            gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, finalAngle));
        });
    }

    float correctAngle(float angle)
    {
        return Mathf.Round(angle / 90f) * 90;
    }

    /// <summary>
    /// Static and shared by all gems. It is cleared at every touch begin and set when onTouchEnd
    /// sends a two-tap swap; PlayRejectedMoveAnimationPart1 reads it to pick the full or shortened
    /// bounce.
    /// </summary>
    private static bool wasClickSwap = false;

    /// <summary>
    /// Returns true only when the gem takes the drag. The earlier exits skip clearing
    /// m_IgnoreRestOfTouch, so the later move and end calls stay ignored.
    /// </summary>
    public bool onTouchBegin(Vector2 pos)
    {
        wasClickSwap = false;

        if (inTransition)
            return false;

        // A gem on a tile that blocks matching can't be touched, unless a power is waiting for a
        // click.
        if (assignedTile.state.BlockMatch() && !shallBeClicked)
            return false;

        if (isMatching || showingHint)
        {
            return false;
        }

        // While a restricted interaction is active, only a SwapGem interaction lets the touch
        // through.
        if (MainGameScreen.gameController.currentRestrictedInteraction != null &&
            MainGameScreen.gameController.currentRestrictedInteraction.interactionType != InteractionType.SwapGem)
        {
            return false;
        }

        // A power phase that awaits a click consumes the touch: the hammer animation plays, then
        // NextPowerPhaseEvent is sent with this gem's cell.
        if (shallBeClicked)
        {
            MainGameScreen.Instance.doHammerAnimation(new BoardPosition(row, column), () => {
                EventController.submitEvent(new NextPowerPhaseEvent("click", row, column));
            });

            return false;
        }

        // If the two-tap swap helper takes this tap, no drag starts; the value tween here only
        // serves as a 0.75 s timer before a big twinkle.
        if (UITile.tryTwoTapSwapTile(this))
        {
            LeanTween.value(gameObject, 0, 1, 0.75f).setOnComplete(() =>
                {
                    BigTwinkle(1f);
                });
            return false;
        }

        continiousBigTwinkle = true;

        selected = true;

        m_StartTouch = pos;
        m_OriginalPosition = transform.localPosition;
        m_StartPostion = m_OriginalPosition;
        m_IgnoreRestOfTouch = false;
        alreadyApprovedOrRejected = false;
        // Marks the gem busy until onTouchEnd, so it can't take hints, twinkles or a role as
        // another drag's swap partner.
        inTransition = true;
        return true;
    }

    public void onTouchMove(Vector2 pos)
    {
        if (m_IgnoreRestOfTouch)
            return;

        // The finger delta is converted to world units: the gem is projected to screen, the delta
        // is added, and the result is projected back. m_DistanceToMove therefore compares against
        // world distance.
        Vector2 delta = pos - m_StartTouch;

        Vector3 origin = Camera.main.WorldToScreenPoint(this.transform.position);
        Vector3 hit = Camera.main.ScreenToWorldPoint(origin + (Vector3)delta);
        delta = hit - this.transform.position;

        Direction dir = delta.Classify();

        float a;
        float b;

        // a is movement along the classified direction and b is the sideways drift.
        switch (dir)
        {
            case Direction.Left:
            case Direction.Right:
                a = Mathf.Abs(delta.x);
                b = Mathf.Abs(delta.y);
                break;
            default:
                a = Mathf.Abs(delta.y);
                b = Mathf.Abs(delta.x);
                break;
        }

        // Almost no on-axis movement yields a huge ratio, so the drag counts as off-axis.
        float ratio = a > 0.01f ? b / a : 9999;
        float distance = m_DistanceToMove;

        // Off-axis drag: past the distance it ends the touch as a release would, otherwise the gem
        // snaps back to its start.
        if (ratio > m_MaxRatioErrorToSwap)
        {
            if (a > distance)
                onTouchEnd();
            else
                transform.localPosition = m_StartPostion;
        }
        else
        {
            // Straight drag past the distance: the touch is flagged as decided, ended (which
            // restores positions), and then the swap is requested with the tap flag false.
            if (a > distance)
            {
                MainGameScreen.Instance.ClearBoardSelect();
                alreadyApprovedOrRejected = true;
                onTouchEnd();
                EventController.submitEvent(new TrySwapGemEvent(row, column, dir, false));
            }
            else
            {
                MainGameScreen.Instance.ClearBoardSelect();
                moveGem(dir, a);
            }
        }
    }

    /// <summary>
    /// Slides this gem majorAxis units along dir from m_StartPostion, and slides the neighbour in
    /// that direction by the same amount the opposite way, so the pair previews the swap.
    /// </summary>
    void moveGem(Direction dir, float majorAxis)
    {
        Vector2 V = DirectionExtensions.UnitVector(dir);
        Vector3 totarget = m_StartPostion;
        totarget.x += V.x * majorAxis;
        totarget.y += -V.y * majorAxis;
        // The z offset is sin(majorAxis/160*π)*100 toward negative z. An 80-unit drag gives
        // sin(π/2)*100 = 100, the largest offset, and it falls back to 0 at 160.
        totarget.z += Mathf.Sin(majorAxis / distanceConstant * Mathf.PI) * -zMulAmount;
        transform.localPosition = totarget;

        int width = MainGameScreen.Instance.currentBoard.width;
        int x = column;
        int y = row;

        switch (dir)
        {
            case Direction.Left: x--;
                break;
            case Direction.Right: x++;
                break;
            case Direction.Up: y--;
                break;
            case Direction.Down: y++;
                break;
        }

        selected = true;
        UIGem otherOne = null;
        // The neighbour comes from the row-major gems array at index x + y*width. It is dropped if
        // it is matching, moving or on a blocking tile.
        if (x >= 0 && x < MainGameScreen.Instance.currentBoard.width)
        {
            if (y >= 0 && y < MainGameScreen.Instance.currentBoard.height)
            {
                otherOne = MainGameScreen.Instance.board.gems[x + y * width];
                if (otherOne != null)
                {
                    if (otherOne.isMatching || otherOne.inTransition || otherOne.assignedTile.state.BlockMatch())
                        otherOne = null;
                }
            }
        }

        // When the drag swings toward a different neighbour, the previous one is deselected and
        // put back.
        if (otherOne != other &&
            other != null)
        {
            other.selected = false;
            other.transform.localPosition = other.m_StartPostion;
            other = null;
        }

        if (otherOne != null)
        {
            // Records the neighbour's rest position only on its first selection, so later frames
            // all offset from the same base.
            if (otherOne.selected == false)
            {
                otherOne.selected = true;
                otherOne.m_StartPostion = otherOne.transform.localPosition;
            }

            Vector3 x0 = otherOne.m_StartPostion;
            x0.x += -V.x * majorAxis;
            x0.y += V.y * majorAxis;
            otherOne.transform.localPosition = x0;
        }

        other = otherOne;
    }

    const float distanceConstant = 160;
    const float zMulAmount = 100;

    /// <summary>
    /// Restores the gem, stops the held twinkle and, unless a drag already sent a swap, treats the
    /// touch as a tap. A tap next to the previously tapped gem sends a TrySwapGemEvent from that
    /// gem toward this one with the tap flag true and clears the selection. Any other tap makes
    /// this gem the selection, with an effect that removes itself after 3 s.
    /// </summary>
    public void onTouchEnd()
    {
        if (m_IgnoreRestOfTouch)
            return;


        transform.localPosition = m_OriginalPosition;
        m_IgnoreRestOfTouch = true;
        selected = false;
        continiousBigTwinkle = false;

        if (!alreadyApprovedOrRejected)
        {
            if (MainGameScreen.Instance.lastTouchedGem != null)
            {
                UIGem neighbour = MainGameScreen.Instance.lastTouchedGem;

                if (neighbour.isNeighbour(this))
                {
                    // The direction is classified from the previously tapped gem toward this one,
                    // since that gem is the swap's origin.
                    Direction dir = DirectionExtensions.Classify(neighbour.boardPosition, this.boardPosition);
                    wasClickSwap = true;
                    EventController.submitEvent(new TrySwapGemEvent(neighbour.row, neighbour.column, dir, true));

                    GameObjectExtensions.Destroy(MainGameScreen.Instance.lastTouchedGem.selectedEffect);
                    MainGameScreen.Instance.lastTouchedGem = null;
                }
                else
                {
                    GameObjectExtensions.Destroy(MainGameScreen.Instance.lastTouchedGem.selectedEffect);
                    MainGameScreen.Instance.lastTouchedGem = this;
                    selectedEffect = GameObjectExtensions.Instantiate(MainGameScreen.Instance.frontendProperties.gemSelectedPrefab, transform.position, transform);
                    PromisedLeanTween.waitForSeconds(3).Then(() =>
                    {
                        if (selectedEffect != null)
                        {
                            GameObjectExtensions.Destroy(selectedEffect);
                        }
                    });
                }
            }
            else
            {
                MainGameScreen.Instance.lastTouchedGem = this;
                selectedEffect = GameObjectExtensions.Instantiate(MainGameScreen.Instance.frontendProperties.gemSelectedPrefab, transform.position, transform);
                PromisedLeanTween.waitForSeconds(3).Then(() =>
                {
                    if (selectedEffect != null)
                    {
                        GameObjectExtensions.Destroy(selectedEffect);
                    }
                });
            }
        }

        if (other != null)
        {
            other.selected = false;
            other.transform.localPosition = other.m_StartPostion;
            other = null;
        }
        // Clears the busy flag set in onTouchBegin.
        inTransition = false;
    }

    /// <summary>
    /// Orthogonal adjacency only: exactly one step in row or in column. Diagonal cells and the same
    /// cell give false.
    /// </summary>
    public bool isNeighbour(UIGem other)
    {
        int dx = Mathf.Abs(other.column - column);
        int dy = Mathf.Abs(other.row - row);

        return dx == 0 && dy == 1 || dx == 1 && dy == 0;
    }


    void onSelectChange(bool newValue)
    {
    }


    /// <summary>
    /// The first affected cell equal to this gem's cell starts the break with the match recorded as
    /// its cause.
    /// </summary>
    public void onMatch(MatchEvent e)
    {
        foreach (var tile in e.affectedGems)
        {
            if (tile.column == this.column && tile.row == this.row)
            {
                this.matchThatDestroyedThisGem = e.match;
                this.causeOfGemBreak = GemBreakCause.NormalMatch;
                this.handleMatch();
                break;
            }
        }
    }

    /// <summary>
    /// Skipped for special, matching or moving gems. It parents a twinkle effect to the gem, pulses
    /// _Magic over 1.6 s, then restores the shared material.
    /// </summary>
    public void twinkle()
    {
        if (!(type.isSpecialGem() || isMatching || inTransition))
        {
            GameObject twinkleEffect = VFXSystem.createEffect(VFXEffects.TwinkleEffect, transform.position);
            twinkleEffect.transform.parent = transform;

            // Captures the shared material before any per-renderer instance exists, so base values
            // come from the unmodified copy and RestoreMaterial can put it back.
            if (m_OriginalMaterial == null)
                m_OriginalMaterial = myRenderer.sharedMaterial;

            LeanTween.value(this.gameObject, 0f, 1f, 1.6f).setOnUpdate(IntensifyGem).setOnComplete(RestoreMaterial);
        }
    }

    float contBigTwinkleCooldown = 0;

    /// <summary>
    /// Runs each frame while the gem is held and starts a 0.5 s BigTwinkle every 0.5 s.
    /// </summary>
    void doContiniousBigTwinkle()
    {
        contBigTwinkleCooldown -= Time.deltaTime;
        if (contBigTwinkleCooldown <= 0)
        {
            this.BigTwinkle(0.5f);
            contBigTwinkleCooldown = 0.5f;
        }
    }

    int bigTwinkleTweenId = -1;
    public void BigTwinkle(float time)
    {
        if (!type.isSpecialGem())
        {
            GameObject twinkleEffect = VFXSystem.createEffect(VFXEffects.TwinkleEffect, transform.position);
            twinkleEffect.transform.parent = transform;

            if (m_OriginalMaterial == null)
                m_OriginalMaterial = myRenderer.sharedMaterial;
            
            // Cancels the previous big twinkle tween, so only one tween drives the material at a
            // time.
            if (bigTwinkleTweenId != -1)
            {
                LeanTween.cancel(this.gameObject, bigTwinkleTweenId);
            }
            
            bigTwinkleTweenId = LeanTween.value(this.gameObject, 0f, 1f, time).setOnUpdate(IntensifyGemHigh).setOnComplete(RestoreMaterial).id;
        }
    }

    /// <summary>
    /// Turns tween progress 0..1 into a rise-then-fall envelope that peaks at 0.3 (0.15 gives 0.5,
    /// 0.3 gives 1, 0.65 gives 0.5, 1 gives 0), applies a cubic ease-in, then adds up to 0.4 to
    /// _Magic and 0.2 to _Magic2 above the original values.
    /// </summary>
    public void IntensifyGem(float amount)
    {
        if (amount < 0.3f)
            amount /= 0.3f;
        else
            amount = (1f - amount) / 0.7f;

        amount = Easing.Cubic.easeIn(amount);

        
        // Only materials that have _Magic are pulsed.
        if (!m_OriginalMaterial.HasProperty("_Magic"))
            return;
        
        
        float mag = m_OriginalMaterial.GetFloat("_Magic");
        float mag2 = m_OriginalMaterial.GetFloat("_Magic2");
        myRenderer.material.SetFloat("_Magic", mag + amount * 0.4f);
        myRenderer.material.SetFloat("_Magic2", mag2 + amount * 0.2f);
        
    }

    /// <summary>
    /// Uses the same envelope as IntensifyGem with larger gains of 0.6 and 0.3, checking each
    /// property separately.
    /// </summary>
    public void IntensifyGemHigh(float amount)
    {
        if (amount < 0.3f)
            amount /= 0.3f;
        else
            amount = (1f - amount) / 0.7f;

        amount = Easing.Cubic.easeIn(amount);


        if (m_OriginalMaterial.HasProperty("_Magic"))
        {
            float mag = m_OriginalMaterial.GetFloat("_Magic");
            myRenderer.material.SetFloat("_Magic", mag + amount * 0.6f);
        }

        if (m_OriginalMaterial.HasProperty("_Magic2"))
        {
            float mag2 = m_OriginalMaterial.GetFloat("_Magic2");
            myRenderer.material.SetFloat("_Magic2", mag2 + amount * 0.3f);
        }
    }

    /// <summary>
    /// Puts the shared material back on the renderer in place of the per-renderer instance that the
    /// material setters used.
    /// </summary>
    public void RestoreMaterial()
    {
        myRenderer.sharedMaterial = m_OriginalMaterial;
    }


    /// <summary>
    /// Bounce for a refused swap: the gem moves a GemRejectDist fraction of the way toward the
    /// neighbouring cell in dir, then part 2 returns it home. With GemRejectDist 0.3 the bounce
    /// point is 30% of the way. For a drag (wasClickSwap false), the bounce starts halfway to the
    /// target and the first leg takes half of GemReject1.
    /// </summary>
    void PlayRejectedMoveAnimationPart1(Direction dir)
    {
        int oirginalRow = row;
        int originalColumn = column;

        int targetRow;
        int targetColumn;
        Game.board.MoveByOne(oirginalRow, originalColumn, dir, out targetRow, out targetColumn);

        // Stops a running move without reporting it, so only part 2's TransitionComplete sends
        // AnimationCompletedEvent.
        if (inTransition)
        {
            CancelCurrentMove(false);
        }

        inTransition = true;
        Vector3 originalPosition = transform.position;
        Vector3 targetPosition = UIBoard.instance.GetPositionFor(targetRow, targetColumn);
        Vector3 returnToPosition = UIBoard.instance.GetPositionFor(oirginalRow, originalColumn);


        Vector3 bounceToPosition = (targetPosition - originalPosition) * Game.frontendProperties.GemRejectDist + originalPosition;
        float firstPartTime = Game.frontendProperties.GemReject1;

        if (!UIGem.wasClickSwap)
        {
            firstPartTime *= 0.5f;
            originalPosition = (targetPosition - originalPosition) * 0.5f + originalPosition;
        }

        m_TransitioningTo = returnToPosition;
        LeanTween.move(gameObject, bounceToPosition, firstPartTime).setEase(LeanTweenType.easeOutQuad)
                 .setOnComplete(() => { PlayRejectedMoveAnimationPart2(); })
                 .setFrom(originalPosition);
    }

    /// <summary>
    /// Returns from the bounce point to the stored home cell, then reports completion.
    /// </summary>
    void PlayRejectedMoveAnimationPart2()
    {
        float secondPartTime = Game.frontendProperties.GemReject2;
        LeanTween.move(gameObject, m_TransitioningTo, secondPartTime).setEase(LeanTweenType.easeInQuad)
                 .setOnComplete(() => { TransitionComplete(); })
                 .setFrom(transform.position);
    }

    public void TransitionComplete()
    {
        EventController.submitEvent(new AnimationCompletedEvent(new BoardPosition(row, column)));
        inTransition = false;
    }

    /// <summary>
    /// Cancels the first active move tween, so that tween's completion callback never runs. When
    /// asked, it sends AnimationCompletedEvent in its place.
    /// </summary>
    public void CancelCurrentMove(bool sendAnimationFinishedEvent = true)
    {
        LTDescr currentlyActiveTween = LeanTween.GetFirstActiveTween(gameObject, TweenAction.MOVE);
        if (currentlyActiveTween != null)
        {
            currentlyActiveTween.cancel();
        }

        if (sendAnimationFinishedEvent)
        {
            EventController.submitEvent(new AnimationCompletedEvent(new BoardPosition(row, column)));
        }

        inTransition = false;
    }

    public Direction GetDirectionTo(UIGem other)
    {
        // Without a partner a random direction is used, for example for the Snake action.
        if (other == null)
            return DirectionExtensions.RandomDir();
        return MainGameScreen.Instance.board.DirectionFor(other.row - row, other.column - column);
    }

    /// <summary>
    /// Fires this gem's special effect once, centred on the partner's cell when one is given and on
    /// its own cell otherwise; handleMatch passes null.
    /// </summary>
    public virtual void doAction(UIGem other, GemType matchedType)
    {
        if (m_ActionTaken)
            return;

        m_ActionTaken = true;
        int r = other != null ? other.row : row;
        int c = other != null ? other.column : column;
        switch(action)
        {
            case Gem.Action.Exploding3x3:
                AudioManager.PlaySfx(AudioClips.SpecialGemMatch4Used);
                MainGameScreen.Instance.board.Explode3x3(r, c);
                break;
            case Gem.Action.RowOrColumn:
                Direction explodeDir = isHorizontal ? Direction.Left : Direction.Up;
                AudioManager.PlaySfx(AudioClips.SpecialGemMatchLUsed);
                MainGameScreen.Instance.board.ExplodeLine(r, c, explodeDir);
                break;
            case Gem.Action.Cross:
                AudioManager.PlaySfx(AudioClips.SpecialGemMatchTUsed);
                MainGameScreen.Instance.board.ExplodeCross(r, c);
                break;
            case Gem.Action.Snake:
                Direction snakeDir = GetDirectionTo(other);
                AudioManager.PlaySfx(AudioClips.SpecialGemMatchXUsed);
                MainGameScreen.Instance.board.explodeSnake(r, c, snakeDir);
                break;
            case Gem.Action.Bomb:
                break;

        }
    }


    /// <summary>
    /// Ignored while already matching. A tile that blocks matching absorbs the hit: its state
    /// demotes through onTileStateChanged and the gem survives. Otherwise the gem stops taking
    /// touches, fires its action, plays the break animation (which ends in AnimationCompletedEvent
    /// and destruction) and sends fairy dust.
    /// </summary>
    public void handleMatch(MatchStyle matchStyle = MatchStyle.Generic, GemType matchedType = GemType.NotSet)
    {
        if (isMatching)
        {
            return;
        }

        if (assignedTile.state.BlockMatch())
        {
            assignedTile.onTileStateChanged(new TileStateChangedEvent(row, column, assignedTile.state.DemotesTo(), assignedTile.state));
            return;
        }

        isMatching = true;
        m_IgnoreRestOfTouch = true;

        doAction(null, matchedType);

        this.doMatchAnimation(causeOfGemBreak, () =>
        {
            onFinalAnimationComplete();
        });

        doFairyEffect();
    }

    /// <summary>
    /// For each power fed by this gem's type, spawns dust that flies to that power in the type's
    /// colour, starting 200 units toward negative z. A full power is skipped unless its progress
    /// changed within the last second, so the gem that fills it still shows dust.
    /// </summary>
    void doFairyEffect()
    {
        // A type whose asInt is -1 has no colour slot and gets no dust.
        if (type.asInt() == -1)
        {
            return;
        }

        Color[] colors = MainGameScreen.Instance.frontendProperties.TypeColours;
        Color myColor = colors[type.asInt()];

       PowerType[] types = MainGameScreen.Instance.currentBoard.getPowerByGemType(this.type);
        if (types.Length == 0)
        {
            return;
        }

        types.forEach((power => 
        {
                if (MainGameScreen.gameController.currentBoard.getPowers()[power].progress == 1 && (Time.time) > progressChangedAtTime + 1)
                {
                    return;
                }
                UIFairyDustToPower uifairydusttopower = VFXSystem.createEffect(VFXEffects.FairyDustToPowerEffect, transform.position + new Vector3(0,0,-200)).GetComponent<UIFairyDustToPower>();
                uifairydusttopower.goTo(power, myColor);
        }));

    }

    /// <summary>
    /// Time of the last progress change on a power tied to this gem's type; special gems never
    /// update it.
    /// </summary>
    float progressChangedAtTime = 0;

    public void onPowerProgressChanged(PowerProgressChangedEvent e)
    {
        if (type.isSpecialGem())
        {
            return;
        }
        PowerType[] types = MainGameScreen.Instance.currentBoard.getPowerByGemType(this.type);
        if (types.contains(e.type))
        {
            progressChangedAtTime = Time.time;
        }
    }

    /// <summary>
    /// Cancels every tween on the gem, resets its scale, then pulses it to 1.5 times size and back;
    /// showingHint blocks touches until the pulse ends.
    /// </summary>
    public void startHintAnimation()
    {
        if (isMatching || inTransition)
        {
            return;
        }

        LeanTween.cancel(this.gameObject);
        gameObject.transform.localScale = Vector3.one;
        
        float timeSpeed = 0.35f;
        int loopCount = 2;
        float scaleValue = 1.5f;

        Vector3 to = new Vector3(scaleValue, scaleValue, scaleValue);
        LeanTween.scale(gameObject, to, timeSpeed).setEase(LeanTweenType.easeOutSine).setLoopCount(loopCount).setLoopPingPong().setOnComplete(() =>
        {
            showingHint = false;
        });
        showingHint = true;
    }

    /// <summary>
    /// Adds the same amount to both glow properties on top of the original material's values.
    /// </summary>
    public void glowHotEffect(float value)
    {
        if (!m_OriginalMaterial.HasProperty("_Magic"))
            return;
        
        float mag = m_OriginalMaterial.GetFloat("_Magic");
        float mag2 = m_OriginalMaterial.GetFloat("_Magic2");
        myRenderer.material.SetFloat("_Magic", mag + value);
        myRenderer.material.SetFloat("_Magic2", mag2 + value);
    }

    /// <summary>
    /// Reports the break animation as finished for this cell, then removes the gem.
    /// </summary>
    private void onFinalAnimationComplete()
    {
        EventController.submitEvent(new AnimationCompletedEvent(new BoardPosition(row, column)));
        Destroy(gameObject);
    }

    /// <summary>
    /// Set when the power flow awaits a space-click; onTouchBegin then turns a touch into a hammer
    /// strike. Finishing or cancelling the power clears it.
    /// </summary>
    private bool shallBeClicked;
    public void onAwaitingNextPowerPhase(AwaitingNextPowerPhaseEvent e)
    {
        if (e.action.Equals("space-click"))
        {
            shallBeClicked = true;
        }
    }

    public void onPowerFinished(PowerFinishedEvent e)
    {
        // Ends a drag in progress, so the gem isn't left selected when the power stops.
        if (selected)
        {
            onTouchEnd();
        }
        shallBeClicked = false;
    }

    public void onPowerCancelled(PowerCancelledEvent e)
    {
        if (selected)
        {
            onTouchEnd();
        }
        shallBeClicked = false;
    }

    /// <summary>
    /// Builds a Match from the event's other gems, so the break keeps a record of what caused it.
    /// </summary>
    public void onSingleGemBreak(SingleGemBreakEvent e)
    {
        if (e.row != row || e.column != column)
        {
            return;
        }

        this.matchThatDestroyedThisGem = new Match();
        this.matchThatDestroyedThisGem.gems = e.othersGems.asList<Gem>();
        this.causeOfGemBreak = e.breakCause;
        this.handleMatch(matchedType: e.targetType);
    }

    public void onFailSwap(FailSwapEvent e)
    {
        // Only the gem at the event's cell bounces back, and not once it has started matching.
        if (e.row != row || e.column != column)
            return;
        if (isMatching)
        {
            return;
        }
        PlayRejectedMoveAnimationPart1(e.dir);
    }

    public Vector3 HomePosition
    {
        get
        {
            // World position of the cell this gem belongs to, wherever the gem currently is.
            return UIBoard.instance.GetPositionFor(this.row, this.column);
        }
    }

    /// <summary>
    /// Updates only the board cell; each setter saves the old value, and the transform is left for
    /// a later transitionTo.
    /// </summary>
    public void setNewHome(int row, int column, Vector3 realPosition)
    {
        this.row = row;
        this.column = column;

    }
}
